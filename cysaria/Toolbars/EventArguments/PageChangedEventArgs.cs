/*
 * Event data for a page change, carrying the current page number and the total page count as the
 * raiser supplies them.
 */
using System;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.EventArguments
{
    public class PageChangedEventArgs : EventArgs
    {
        public int CurrentPage { get; set; }
        public int TotalPage { get; set; }

        public PageChangedEventArgs(int currentPage, int totalPage)
        {
            CurrentPage = currentPage;
            TotalPage = totalPage;
        }
    }
}
