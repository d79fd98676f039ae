using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using TELVAREN.WPF.Controls.Interfaces;

namespace TELVAREN.WPF.Controls.Dialogs
{
    /// <summary>
    /// Shows a list of thumbs page by page in a panel
    /// </summary>
    public class ThumbPagingLogic
    {
        private Panel ThumbGrid;
        private List<FrameworkElement> Thumbs;
        private int PageSize;
        private int _PageNum;

        public int PageNum { get { return _PageNum; } }

        public int TotalPages
        {
            get
            {
                // Rounds up. For example, 25 thumbs at 12 per page give (25 + 11) / 12 = 3 pages.
                // An empty list still counts as one page, so page 0 is always valid.
                return Math.Max(1, (Thumbs.Count + PageSize - 1) / PageSize);
            }
        }

        public bool IsNext
        {
            get { return _PageNum + 1 < TotalPages; }
        }

        public bool IsPrevious
        {
            get { return _PageNum > 0; }
        }

        public ThumbPagingLogic(Panel thumbGrid, int pageSize)
        {
            ThumbGrid = thumbGrid;
            // A size of zero or less falls back to 12, so TotalPages never divides by zero.
            PageSize = pageSize > 0 ? pageSize : 12;
            Thumbs = new List<FrameworkElement>();
        }

        public void ClearThumbs()
        {
            Thumbs.Clear();
            _PageNum = 0;
            ThumbGrid.Children.Clear();
        }

        public void AddThumb(FrameworkElement e)
        {
            Thumbs.Add(e);
            ShowPage();
        }

        public void RemoveThumb(FrameworkElement e)
        {
            Thumbs.Remove(e);
            // Keeps the current page in range after a removal. For example, 13 thumbs shown on
            // page 1 drop to one page, so the view moves to page 0.
            if (_PageNum >= TotalPages)
            {
                _PageNum = TotalPages - 1;
            }
            ShowPage();
        }

        public void SetThumbs(IList<FrameworkElement> imgList, bool append)
        {
            if (!append)
            {
                Thumbs.Clear();
                // When appending, the current page is kept.
                _PageNum = 0;
            }
            Thumbs.AddRange(imgList);
            ShowPage();
        }

        public void ShowNext()
        {
            if (IsNext)
            {
                _PageNum++;
                ShowPage();
                // Only the newly shown page starts loading.
                StartLoading();
            }
        }

        public void ShowPrevious()
        {
            if (IsPrevious)
            {
                _PageNum--;
                ShowPage();
                StartLoading();
            }
        }

        // Starts the lazy loading of the thumbs on the current page
        public void StartLoading()
        {
            foreach (var child in ThumbGrid.Children)
            {
                if (child is ILazyLoader)
                {
                    (child as ILazyLoader).StartLoading();
                }
            }
        }

        private void ShowPage()
        {
            // Only the current page's thumbs are ever children of the grid.
            ThumbGrid.Children.Clear();
            for (int i = _PageNum * PageSize; i < (_PageNum + 1) * PageSize && i < Thumbs.Count; i++)
            {
                // A WPF element can have only one parent panel, so it is detached first; otherwise
                // Add throws.
                if (Thumbs[i].Parent is Panel)
                {
                    (Thumbs[i].Parent as Panel).Children.Remove(Thumbs[i]);
                }
                ThumbGrid.Children.Add(Thumbs[i]);
            }
        }
    }
}
