/*
 * Undoable command that sets an ILockable's IsLocked to true on Execute and to false on UnExecute.
 */
using TELVAREN.WPF.Controls.Interfaces;

namespace TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands
{
    public class LockCommand : INCommand
    {
        public CommandTypes Type { get { return CommandTypes.Lock; } }

        public ILockable LockedItem { get; set; }

        public LockCommand(ILockable lockedItem)
        {
            this.LockedItem = lockedItem;
        }

        public void Execute()
        {
            this.LockedItem.IsLocked = true;
        }

        /// <summary>
        /// UnExecute always writes false rather than the earlier value, so undoing a lock on an
        /// item that was already locked leaves it unlocked.
        /// </summary>
        public void UnExecute()
        {
            this.LockedItem.IsLocked = false;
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
