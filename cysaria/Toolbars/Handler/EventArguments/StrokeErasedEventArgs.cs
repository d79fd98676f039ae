/*
 * Event data for a stroke erase: the removed path, plus a list of drop-layer event arguments for
 * added paths; the constructor stores both references as given.
 */
using TELVAREN.WPF.Controls.DropLayer;

using System.Collections.Generic;

using System.Windows.Shapes;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Handler.EventArguments
{
    public class StrokeErasedEventArgs : System.EventArgs
    {
        public Path ErasedPath { get; set; }
        public IList<DropLayerEventArgs> AddedPaths { get; set; }

        public StrokeErasedEventArgs(Path erased, IList<DropLayerEventArgs> added)
        {
            ErasedPath = erased;
            AddedPaths = added;
        }
    }
}
