/*
 * Undoable text edit on a TextBlock. The constructor copies the old text, new text and target from
 * the event args. Execute writes the new text and UnExecute restores the old one. A null target
 * makes both calls do nothing.
 */
using System;
using TELVAREN.WPF.Controls.Images;
using System.Windows.Controls;
using TELVAREN.QUATELOR.ScratchPad.DropLayer;

namespace TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands
{
    public class TextChangeCommand : INCommand
    {
        private string OldText;
        private string NewText;
        private TextBlock Target;

        public CommandTypes Type
        {
            get
            {
                return CommandTypes.TexChange;
            }
        }

        /// <summary>
        /// The three values are read once here, so the command no longer depends on the args object
        /// afterwards.
        /// </summary>
        public TextChangeCommand(TELVAREN.QUATELOR.ScratchPad.DropLayer.TextChangedEventArgs args) {
            this.OldText = args.OldText;
            this.NewText = args.NewText;
            this.Target = args.Target;
        }

        public void Execute()
        {
            if (this.Target != null)
            {
                this.Target.Text = this.NewText;
            }
        }

        public void UnExecute()
        {
            if (this.Target != null)
            {
                this.Target.Text = this.OldText;
            }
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
