/*
 * Event data for a drop: the dropped element, where it landed and a list of path points; the
 * constructor sets only the element, so position and points stay default or null until assigned.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace TELVAREN.WPF.Controls.DropLayer
{
    public delegate void DropLayerEventHandler(object sender, DropLayerEventArgs args);

    public class DropLayerEventArgs : EventArgs
    {
        public FrameworkElement DroppedElement { get; set; }

        public Point DropPosition { get; set; }

        public IList<Point> PathPoints { get; set; }

        public DropLayerEventArgs(FrameworkElement droppedElement)
        {
            DroppedElement = droppedElement;
        }
    }
}
