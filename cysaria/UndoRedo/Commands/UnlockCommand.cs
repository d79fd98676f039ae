/*
 * Undoable command that sets an ILockable's IsLocked to false on Execute and to true on UnExecute.
 */
using TELVAREN.WPF.Controls.Interfaces;

namespace TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands
{
    public class UnlockCommand : INCommand
    {
        public CommandTypes Type { get { return CommandTypes.Unlock; } }

        public ILockable LockedItem { get; set; }

        public UnlockCommand(ILockable lockedItem)
        {
            this.LockedItem = lockedItem;
        }

        public void Execute()
        {
            this.LockedItem.IsLocked = false;
        }

        /// <summary>
        /// UnExecute always writes true rather than the earlier value, so undoing an unlock on an
        /// item that was already unlocked leaves it locked.
        /// </summary>
        public void UnExecute()
        {
            this.LockedItem.IsLocked = true;
        }
        public string getCommandObjCodeString()
        {
            return null;
        }
        public INCommand getINCommadFromObjCodeString(string objCode)
        {
            return null;
        }
    }
}
