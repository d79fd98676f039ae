/*
 * Shows a list of thumbnails twelve at a time in a panel. SetThumbs stores the list, resets to
 * page 0 and fills the panel with the first twelve. ShowNext and ShowPrevious clear the panel and
 * add the slice for the new page, giving each element a margin of 10.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using TELVAREN.QUATELOR.ScratchPad.Components;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Tools
{
    public class ThumbPagingLogic
    {
        private Panel ThumbGrid;
        private IList<FrameworkElement> Thumbs;
        private int _PageNum;
        private int _TotalPages;

        /// <summary>
        /// Zero-based index of the page currently shown.
        /// </summary>
        public int PageNum { get { return _PageNum; } }
        public int TotalPages { get { return _TotalPages; } }

        public ThumbPagingLogic(Panel thumbGrid)
        {
            ThumbGrid = thumbGrid;
            Thumbs = new List<FrameworkElement>();
        }

        public void SetThumbs(IList<FrameworkElement> imgList)
        {
            // Keeps the caller's list itself, and later paging reads from it.
            Thumbs = imgList;
            // Counts complete pages only, rounding down: 30 thumbs give 2.
            _TotalPages = Convert.ToInt32(Math.Floor(Thumbs.Count / 12.0));
            ThumbGrid.Children.Clear();
            _PageNum = 0;
            for (int i = 0; i < 12; i++)
            {
                if (imgList.Count > i)
                {
                    ThumbGrid.Children.Add(imgList[i]);
                    imgList[i].Margin = new Thickness(10);
                }
            }

        }

        public void SetThumbs(IList<GoogleImage> imgList)
        {
            // Refills the stored list with the images, then runs the FrameworkElement overload on
            // it.
            Thumbs.Clear();
            foreach (var i in imgList)
            {
                Thumbs.Add(i);
            }
            SetThumbs(Thumbs);
        }

        public void ShowNext()
        {
            // Moves only if the next page holds at least one item: with 13 thumbs page 1 exists
            // since 12 < 13, but with 12 it does not.
            if (Thumbs != null && (_PageNum + 1) * 12 < Thumbs.Count)
            {
                _PageNum++;
                ThumbGrid.Children.Clear();
                for (int i = _PageNum * 12; i < (_PageNum + 1) * 12; i++)
                {
                    if (Thumbs.Count > i)
                    {
                        ThumbGrid.Children.Add(Thumbs[i]);
                        Thumbs[i].Margin = new Thickness(10);
                    }

                }
            }
        }

        public void ShowPrevious()
        {
            if (Thumbs != null && _PageNum > 0)
            {
                _PageNum--;
                ThumbGrid.Children.Clear();
                // Page p shows indices p*12 through p*12+11; the Count check stops at the list's
                // end.
                for (int i = _PageNum * 12; i < (_PageNum + 1) * 12; i++)
                {
                    if (Thumbs.Count > i)
                    {
                        ThumbGrid.Children.Add(Thumbs[i]);
                        Thumbs[i].Margin = new Thickness(10);
                    }

                }
            }
        }
    }
}
