/*
 * Undoable edit of an ItemAction that copies values onto the existing target instead of replacing
 * the object.
 */
using TELVAREN.WPF.Controls.Helpers;
using System;
using System.Windows;

namespace TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands
{
    public class EditItemActionCommand : INCommand
    {
        public CommandTypes Type { get { return CommandTypes.EditItemCommand; } }

        public ItemAction OldAction { get; set; }

        public ItemAction NewAction { get; set; }

        public ItemAction TargetAction { get; set; }

        /// <summary>
        /// The clone is taken at construction, so the target must already hold the edited values
        /// here, and oldAction must hold the values from before the edit.
        /// </summary>
        public EditItemActionCommand(ItemAction target, ItemAction oldAction)
        {
            this.OldAction = oldAction;
            this.TargetAction = target;
            this.NewAction = target.Clone();
        }

        public void Execute()
        {
            this.NewAction.ApplyValuesTo(TargetAction);
        }

        public void UnExecute()
        {
            this.OldAction.ApplyValuesTo(TargetAction);
        }
        public String getCommandObjCodeString()
        {
            return null;
        }
        public INCommand getINCommadFromObjCodeString(String objCode)
        {
            return null;
        }
    }
}
