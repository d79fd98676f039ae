/*
 * Event data carrying the element built from a screen selection, as SnapshotBackground raises it.
 */
using System;
using System.Windows;

namespace TELVAREN.QUATELOR.ScratchPad
{
    public class ScreenShotMadeEventArgs : EventArgs
    {
        public FrameworkElement ScreenShotImage { get; set; }

        public ScreenShotMadeEventArgs(FrameworkElement screenShotImage)
        {
            ScreenShotImage = screenShotImage;
        }
    }
}
