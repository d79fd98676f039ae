using System;
using System.Collections.Generic;
using System.Windows;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Menu.EventArguments
{
    /// <summary>
    /// Event argument for z-position event
    /// </summary>
    public class ZPositionEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the target element
        /// </summary>
        public FrameworkElement Target { get; set; }


        /// <summary>
        /// Gets or sets the previous z-index
        /// </summary>
        public int PrevZIndex { get; set; }

        /// <summary>
        /// Gets or sets the new z-index
        /// </summary>
        public int NewZIndex { get; set; }

        /// <summary>
        /// Gets or sets the list of z-index
        /// for each element being promoted or demoted
        /// </summary>
        public IList<int> ZIndexList { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="prevZIndex">Previous z-index</param>
        /// <param name="target">Target element</param>
        public ZPositionEventArgs(int prevZIndex, FrameworkElement target)
        {
            // This constructor leaves ZIndexList null. NewZIndex is set by neither constructor and
            // stays 0 until assigned.
            PrevZIndex = prevZIndex;
            Target = target;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="zlist">List of z-index being promoted or demoted</param>
        /// <param name="target">Target element</param>
        public ZPositionEventArgs(IList<int> zlist, FrameworkElement target)
        {
            // Used when several z-indices move. PrevZIndex stays 0 here, so readers tell the two
            // cases apart by whether ZIndexList is non-null.
            ZIndexList = zlist;
            Target = target;
        }
    }
}
