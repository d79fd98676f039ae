/*
 * Event data carrying the brush chosen in a picker, set at construction.
 */
using System;
using System.Windows.Media;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker.EventArguments
{
    public class BrushSelectedEventArgs : EventArgs
    {
        public Brush SelectedBrush { get; set; }

        public BrushSelectedEventArgs(Brush selectedBrush)
        {
            SelectedBrush = selectedBrush;
        }
    }
}
