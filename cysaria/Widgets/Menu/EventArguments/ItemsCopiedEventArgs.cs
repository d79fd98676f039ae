using System;
using System.Collections.Generic;
using System.Windows;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Menu.EventArguments
{
    /// <summary>
    /// Raises copied event arguments
    /// </summary>
    public class ItemsCopiedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the copied items
        /// </summary>
        public IList<FrameworkElement> Items { get; set; }
        /// <summary>
        /// Gets or sets flag to check whether to place
        /// items on new page
        /// </summary>
        public bool MakeNewPage { get; set; }
        /// <summary>
        /// Gets or sets the page index where the items has
        /// to be placed
        /// </summary>
        public int PageIndex { get; set; }


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="items">Items to be copied</param>
        /// <param name="pageIndex">Index of the page where the items has to be placed </param>
        public ItemsCopiedEventArgs(IList<FrameworkElement> items, int pageIndex)
        {
            // -1 is the value the single-argument constructor passes when no page index is given.
            // MakeNewPage is set by neither constructor and stays false.
            PageIndex = pageIndex;
            Items = items;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="items">Items to be copied</param>
        public ItemsCopiedEventArgs(IList<FrameworkElement> items)
            :this(items, -1)
        {
        }
    }
}
