/*
 * Extends the basic item menu with copy commands, an optional editor entry for a single geometric
 * figure, and an action entry. The base constructor, including InitItems, has already run, so
 * these entries follow the base ones. The copy-to submenu gets one entry per page from the page
 * container, and the current page is labelled as copy here. Each copy click runs CopyHelper.Copy
 * on the current selection and raises ItemsCopied only for a non-empty result, with either a page
 * index, a new-page flag, or neither.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using TELVAREN.WPF.Controls.Composition;
using System.Windows;
using TELVAREN.QUATELOR.ScratchPad.Helpers;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.Utils.Recognition;
using System.Windows.Ink;
using System.Windows.Shapes;
using log4net;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Menu.EventArguments;
using TELVAREN.QUATELOR.ScratchPad.Language;
using TELVAREN.QUATELOR.ScratchPad.Composition;
using TELVAREN.QUATELOR.ScratchPad.Toolbars;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Menu
{
    public class CommonItemMenuSet : BasicMenuSet
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(CommonItemMenuSet));
        /// <summary>
        /// This is kept as a field because pageItem_Click finds the clicked page by its position
        /// among this submenu's items.
        /// </summary>
        private MenuItem CopyToItem;

        public event ItemsCopiedEventHandler ItemsCopied;

        public event EventHandler ItemExporting;

        public event EventHandler ItemEditing; 

        public event EventHandler ApplyAction;

        public CommonItemMenuSet(ItemMenu menu, IPageContainer pagecon) : base(menu)
        {
            MenuItem copyItem = new MenuItem();
            copyItem.Header = LangSource.Get("IMCopy");
            copyItem.Click += new RoutedEventHandler(copyItem_Click);
            CopyToItem = new MenuItem();
            CopyToItem.Header = LangSource.Get("IMCopyTo");
            MenuItem CopyToNewPage = new MenuItem();
            CopyToNewPage.Header = LangSource.Get("IMCopyToNew");
            CopyToNewPage.Click += new RoutedEventHandler(CopyToItemNew_Click);

            MenuItems.Add(copyItem);
            MenuItems.Add(CopyToItem);
            MenuItems.Add(CopyToNewPage);

            // Entries are added in PageNumbers order, which lets pageItem_Click map an entry's
            // position back to an index into that array.
            short[] pages = pagecon.PageNumbers;
            short current = pagecon.CurrentPageNumber;
            foreach (var page in pages)
            {
                MenuItem pageItem = new MenuItem();
                if (page == current)
                {
                    pageItem.Header = LangSource.Get("IMCopyHere") + " (" + LangSource.Get("Page") + " " + page.ToString() + ")";
                }
                else
                {
                    pageItem.Header = LangSource.Get("Page") + " " + page.ToString();
                }
                pageItem.Click += new RoutedEventHandler(pageItem_Click);
                CopyToItem.Items.Add(pageItem);
            }

            // The edit entry appears only when the group's whole tree holds exactly one element
            // and that element is a Polygon or Ellipse. The click handler checks this again before
            // raising ItemEditing.
            if (Menu.SelectedItem is GroupCanvas)
            {
                IList<FrameworkElement> list = GroupCanvas.GetAllTreeChildren(Menu.SelectedItem as GroupCanvas);
                if (list.Count == 1)
                {
                    if (list[0] is Polygon || list[0] is Ellipse)
                    {
                        MenuItem geofiguresitem = new MenuItem();
                        geofiguresitem.Header = LangSource.Get("IMEditGeoFigures");
                        geofiguresitem.Click += geofiguresitem_Click;
                        MenuItems.Add(geofiguresitem);
                    }
                }
            }
            MenuItem actionItem = new MenuItem();
            actionItem.Header = LangSource.Get("IMAction");
            actionItem.Click += actionItem_Click;
            MenuItems.Add(actionItem);
        }

        /// <summary>
        /// The selected item is passed as sender, with null arguments.
        /// </summary>
        private void actionItem_Click(object sender, RoutedEventArgs e)
        {
            if (ApplyAction != null)
            {
                ApplyAction(Menu.SelectedItem, null);
            }
        }

        private void geofiguresitem_Click(object sender, RoutedEventArgs e)
        {
            IList<FrameworkElement> list = GroupCanvas.GetAllTreeChildren(Menu.SelectedItem as GroupCanvas);
            if (list.Count == 1)
            {
                if (list[0] is Polygon || list[0] is Ellipse)
                {
                    if (ItemEditing != null)
                    {
                        // The shape itself, not this menu set, is passed as sender.
                        ItemEditing(list[0], null);
                    }
                }
            }
        }

        /// <summary>
        /// MakeNewPage asks the listener to place the copies on a new page instead of a listed one.
        /// </summary>
        private void CopyToItemNew_Click(object sender, RoutedEventArgs e)
        {
            IList<FrameworkElement> list = CopyHelper.Copy(Menu.SelectedItem);
            if (ItemsCopied != null && list != null && list.Count > 0)
            {
                ItemsCopied(this, new ItemsCopiedEventArgs(list) { MakeNewPage = true });
            }
        }

        private void exportItem_Click(object sender, RoutedEventArgs e)
        {
            if (ItemExporting != null)
            {
                ItemExporting(Menu.SelectedItem, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The loop counts submenu entries, so page is the zero-based position of the clicked
        /// entry. For example, clicking the third entry passes 2, which is an index into
        /// PageNumbers rather than the value stored there.
        /// </summary>
        private void pageItem_Click(object sender, RoutedEventArgs e)
        {
            int page = 0;
            foreach (var item in CopyToItem.Items)
            {
                if ((item as MenuItem) == sender)
                {
                    IList<FrameworkElement> list = CopyHelper.Copy(Menu.SelectedItem);
                    if (ItemsCopied != null && list != null && list.Count > 0)
                    {
                        ItemsCopied(this, new ItemsCopiedEventArgs(list, page));
                    }
                }
                page++;
            }
        }

        /// <summary>
        /// The list-only constructor is used here, so no page index or new-page flag is given.
        /// </summary>
        private void copyItem_Click(object sender, RoutedEventArgs e)
        {
            IList<FrameworkElement> list = CopyHelper.Copy(Menu.SelectedItem);
            if (ItemsCopied != null && list != null && list.Count > 0)
            {
                ItemsCopied(this, new ItemsCopiedEventArgs(list));
            }
        }
    }
}
