/*
 * Carries the list of commands performed by a completed handler action, set through the
 * constructor and still publicly writable.
 */
using TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Handler.EventArguments
{
    public class HandleActionCompletedEventArgs
    {
        public CommandList CommandsPerformed { get; set; }

        public HandleActionCompletedEventArgs(CommandList cmd)
        {
            CommandsPerformed = cmd;
        }
    }
}
