/*
 * Carries a bucket fill's new brush, the brush it replaced and the target element. OldBrush or
 * TargetElement can be null.
 */
using System;
using System.Windows.Media;
using System.Windows;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Handler.EventArguments
{
    public class BrushAppliedEventArgs : EventArgs
    {
        public Brush NewBrush { get; set; }

        public Brush OldBrush { get; set; }

        public FrameworkElement TargetElement { get; set; }

        public BrushAppliedEventArgs(Brush newBrush, Brush oldBrush, FrameworkElement targetElement)
        {
            NewBrush = newBrush;
            OldBrush = oldBrush;
            TargetElement = targetElement;
        }
    }
}
