/*
 * Event data carrying the arrow ends chosen in a picker.
 */
using System;
using TELVAREN.WPF.Controls.Arrow;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker.EventArguments
{
    public class ArrowSelectedEventArgs : EventArgs
    {
        public ArrowEnds Ends { get; set; }

        public ArrowSelectedEventArgs(ArrowEnds ends)
        {
            Ends = ends;
        }
    }
}
