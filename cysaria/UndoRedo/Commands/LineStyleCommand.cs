/*
 * Undoable line-style change on a Shape. It keeps both the new and the previous
 * LineStyleSelectedEventArgs, and GeometryHelper.SetLineStyle applies one or the other.
 */
using TELVAREN.WPF.Controls.Dialogs;
using TELVAREN.WPF.Controls.Helpers;
using System.Windows.Shapes;

namespace TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands
{
    public class LineStyleCommand : INCommand
    {
        public LineStyleSelectedEventArgs LineStyle { get; set; }

        public LineStyleSelectedEventArgs PrevLineStyle { get; set; }

        public Shape Element { get; set; }

        /// <summary>
        /// The arguments are ordered new style, previous style, then the shape; passing the first
        /// two the other way round makes Execute and UnExecute trade effects.
        /// </summary>
        public LineStyleCommand(LineStyleSelectedEventArgs args, LineStyleSelectedEventArgs prevargs, Shape element)
        {
            this.PrevLineStyle = prevargs;
            this.LineStyle = args;
            this.Element = element;
        }

        public CommandTypes Type { get { return CommandTypes.LineStyle; } }

        public void Execute()
        {
            GeometryHelper.SetLineStyle(this.LineStyle, this.Element);
        }

        public void UnExecute()
        {
            GeometryHelper.SetLineStyle(this.PrevLineStyle, this.Element);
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
