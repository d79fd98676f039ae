/*
 * Builds the context-menu entries for the item selected on the canvas and turns their clicks into
 * events for deleting, moving in z-order, grouping, ungrouping, locking and accepting handwriting
 * recognition. The constructor runs InitItems once. InitItems reads the owning menu's SelectedItem
 * to decide which entries exist and which are visible, so the selection must be set before an
 * instance is made. Click handlers act on whatever Menu.SelectedItem holds at click time, change
 * the canvas tree where grouping needs it, and raise the matching event.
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
using System.Windows.Media;
using log4net;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Menu.EventArguments;
using TELVAREN.QUATELOR.ScratchPad.Language;
using TELVAREN.QUATELOR.ScratchPad.Composition;
using TELVAREN.QUATELOR.ScratchPad.Toolbars;
using TELVAREN.WPF.Controls.Player;
using TELVAREN.WPF.Controls.Interfaces;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Menu
{
    public class BasicMenuSet
    {
        /// <summary>
        /// This is the owning menu. Every handler reads its SelectedItem and MenuCanvas when
        /// clicked, not at construction.
        /// </summary>
        protected ItemMenu Menu;
        /// <summary>
        /// Unlike the other entries, these two are kept as fields so the group handler can disable
        /// Group and enable Ungroup after it runs.
        /// </summary>
        private MenuItem GroupItem;
        private MenuItem UngroupItem;
        /// <summary>
        /// InitItems fills this with the recognized paths and text, and it is passed unchanged to
        /// StrokeRecognized when the recognition entry is clicked.
        /// </summary>
        private StrokeRecognizedEventArgs StrokeArgs;

        public IList<MenuItem> MenuItems { get; set; }

        public event ItemDeletedEventHandler ItemDeleted;

        public event ZPositionEventHandler ZPositionChanged; 

        public event GroupingEventHandler ItemsGrouped; 

        public event UnGroupingEventHandler ItemsUnGrouped; 

        public event StrokeRecognizedEventHandler StrokeRecognized;

        public event ItemLockedEventHandler ItemLocked; 
        
        /// <summary>
        /// MenuItems and StrokeArgs are created before InitItems because InitItems adds to both,
        /// and Menu must be set because InitItems reads it. A subclass constructor body runs only
        /// after InitItems has finished.
        /// </summary>
        public BasicMenuSet(ItemMenu menu)
        {
            MenuItems = new List<MenuItem>();
            StrokeArgs = new StrokeRecognizedEventArgs();
            Menu = menu;
            InitItems();
        }

        protected virtual void InitItems()
        {
            // Recognition is offered only for a group. Every Path anywhere in its tree that
            // converts to a stroke is gathered, and those paths are recorded so a listener can
            // replace them with the recognized text.
            if (Menu.SelectedItem != null && Menu.SelectedItem is GroupCanvas)
            {
                StrokeCollection collection = new StrokeCollection();
                IList<FrameworkElement> list = GroupCanvas.GetAllTreeChildren(Menu.SelectedItem as GroupCanvas);
                if (list != null && list.Count > 0)
                {
                    foreach (FrameworkElement en in list)
                    {
                        if (en is Path && en != null)
                        {
                            Stroke stroke = (en as Path).ConvertToStroke();
                            if (stroke != null)
                            {
                                collection.Add(stroke);
                                StrokeArgs.Paths.Add(en as Path);
                            }
                        }
                    }
                    if (collection != null && collection.Count > 0)
                    {
                        TextBlock text = null;
                        // The recognizer fills text by reference. The entry is added, ahead of all
                        // other entries, only when text comes back, and its header shows the first
                        // candidate in res.
                        string[] res = NInkRecognizer.RecognizeWriting(collection, ref text);
                        var r = collection.GetBounds();
                        if (text != null)
                        {
                            // This moves the recognized text block to the top-left corner of the
                            // strokes' combined bounds, so it lands where the ink was.
                            TransformHelper.Transform(text, r.X, r.Y);
                            StrokeArgs.RecognizedText = text;
                            MenuItem item = new MenuItem();
                            item.Header = LangSource.Get("RecognizeTo") + " '" + res[0] + "'";
                            item.Click += (recoItem_Click);
                            MenuItems.Add(item);
                        }
                    }
                }
            }
            MenuItem deleteItem = new MenuItem();
            deleteItem.Header = LangSource.Get("IMDelete");
            deleteItem.Click += new RoutedEventHandler(deleteItem_Click);
            MenuItem positionItem = new MenuItem();
            positionItem.Header = LangSource.Get("IMPosition");

            MenuItem bottomItem = new MenuItem();
            bottomItem.Header = LangSource.Get("IMBottom");
            bottomItem.Click += new RoutedEventHandler(bottomItem_Click);
            MenuItem onebackItem = new MenuItem();
            onebackItem.Header = LangSource.Get("IMOneDown");
            onebackItem.Click += new RoutedEventHandler(onebackItem_Click);
            MenuItem frontItem = new MenuItem();
            frontItem.Header = LangSource.Get("IMTop");
            frontItem.Click += new RoutedEventHandler(frontItem_Click);
            MenuItem onefrontItem = new MenuItem();
            onefrontItem.Header = LangSource.Get("IMOneUp");
            onefrontItem.Click += new RoutedEventHandler(onefrontItem_Click);

            GroupItem = new MenuItem();
            GroupItem.Header = LangSource.Get("IMGroup");
            GroupItem.Click += new RoutedEventHandler(groupItem_Click);
            UngroupItem = new MenuItem();
            UngroupItem.Header = LangSource.Get("IMUngroup");
            UngroupItem.Click += new RoutedEventHandler(ungroupItem_Click);

            MenuItem lockItem = new MenuItem();
            lockItem.Header = LangSource.Get("IMLock");
            lockItem.Click += new RoutedEventHandler(lockItem_Click);

            // Position is a submenu ordered bottom, one down, one up, top, and has no click
            // handler of its own.
            positionItem.Items.Add(bottomItem);
            positionItem.Items.Add(onebackItem);
            positionItem.Items.Add(onefrontItem);
            positionItem.Items.Add(frontItem);
            MenuItems.Add(deleteItem);
            MenuItems.Add(positionItem);
            MenuItems.Add(GroupItem);
            MenuItems.Add(UngroupItem);
            MenuItems.Add(lockItem);

            var gc = Menu.SelectedItem as GroupCanvas;
            // Both grouping entries start hidden. Ungroup shows only when the selection wraps
            // exactly one fixed group that itself has several children, which is the shape
            // groupItem_Click builds. Group shows when the selection has several direct children.
            // For example, three loose items give Group, a wrapped fixed group of three gives
            // Ungroup, and one plain item gives neither.
            GroupItem.Visibility = UngroupItem.Visibility = Visibility.Collapsed;
            if (gc != null)
            {
                if (gc.Children.Count == 1 && gc.Children[0] is GroupCanvas && (gc.Children[0] as GroupCanvas).IsFixedGroup && (gc.Children[0] as GroupCanvas).Children.Count > 1)
                {
                    UngroupItem.Visibility = Visibility.Visible;
                }
                else if (gc.Children.Count > 1)
                {
                    GroupItem.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Locking applies only to groups, and it also marks the group as fixed before raising
        /// ItemLocked with it.
        /// </summary>
        private void lockItem_Click(object sender, RoutedEventArgs e)
        {
            if (Menu.SelectedItem is GroupCanvas)
            {
                var gc = Menu.SelectedItem as GroupCanvas;
                gc.IsFixedGroup = true;
                gc.IsLocked = true;
                if (ItemLocked != null)
                {
                    ItemLocked(this, new ItemLockedEventArgs(gc));
                }
            }
        }

        private void recoItem_Click(object sender, RoutedEventArgs e)
        {
            if (StrokeRecognized != null)
            {
                StrokeRecognized(this, StrokeArgs);
            }
        }

        /// <summary>
        /// This acts only on the wrapper shape built by groupItem_Click. Each child of the inner
        /// fixed group moves onto the item canvas, the emptied inner group is taken off its parent
        /// panel, and ItemsUnGrouped reports the inner group with the moved children. Selection is
        /// cleared in every case, even when the condition fails.
        /// </summary>
        private void ungroupItem_Click(object sender, RoutedEventArgs e)
        {
            var gc = Menu.SelectedItem as GroupCanvas;
            if (gc != null && gc.Children.Count == 1 && gc.Children[0] is GroupCanvas && (gc.Children[0] as GroupCanvas).IsFixedGroup && (gc.Children[0] as GroupCanvas).Children.Count > 1)
            {
                var gc1 = gc.Children[0] as GroupCanvas;
                // The children are copied out first so the removals below do not alter the
                // collection being iterated.
                IList<FrameworkElement> list = new List<FrameworkElement>();
                foreach (FrameworkElement el in gc1.Children)
                {
                    list.Add(el);
                }
                foreach (FrameworkElement el in list)
                {
                    gc1.Remove(el);
                    Menu.MenuCanvas.ItemCanvas.Children.Add(el);
                }
                if (gc1.Children.Count == 0 && gc1.Parent != null && gc1.Parent is Panel)
                {
                    (gc1.Parent as Panel).Children.Remove(gc1);
                }
                if (ItemsUnGrouped != null)
                {
                    ItemsUnGrouped(this, new UnGroupingEventArgs(gc1, list));
                }
            }
            Menu.MenuCanvas.DeselectAll();
        }

        /// <summary>
        /// The selected group is frozen as fixed and reported through ItemsGrouped, then lifted off
        /// the canvas into a fresh GroupCanvas that becomes the selection. The result is one
        /// wrapper holding one fixed group, which is exactly what InitItems and ungroupItem_Click
        /// test for.
        /// </summary>
        private void groupItem_Click(object sender, RoutedEventArgs e)
        {
            if (Menu.SelectedItem is GroupCanvas && (Menu.SelectedItem as GroupCanvas).Children.Count > 1)
            {
                (Menu.SelectedItem as GroupCanvas).IsFixedGroup = true;
                GroupItem.IsEnabled = false;
                UngroupItem.IsEnabled = true;
                if (ItemsGrouped != null)
                {
                    ItemsGrouped(this, new GroupingEventArgs(Menu.SelectedItem as GroupCanvas));
                }
                GroupCanvas gc = new GroupCanvas();
                // ItemsGrouped has already been raised at this point, so its handlers see the
                // group still in its old place.
                Menu.MenuCanvas.Remove(Menu.SelectedItem, false);
                gc.Add(Menu.SelectedItem);
                Menu.MenuCanvas.ItemCanvas.Children.Add(gc);
                Menu.SelectedItem = gc;
            }
        }

        private void onefrontItem_Click(object sender, RoutedEventArgs e)
        {
            HandleZPosition(RelativeZPosition.OneUp);
        }

        private void frontItem_Click(object sender, RoutedEventArgs e)
        {
            HandleZPosition(RelativeZPosition.Top);
        }

        private void onebackItem_Click(object sender, RoutedEventArgs e)
        {
            HandleZPosition(RelativeZPosition.OneDown);
        }

        private void bottomItem_Click(object sender, RoutedEventArgs e)
        {
            HandleZPosition(RelativeZPosition.Bottom);
        }

        /// <summary>
        /// The z-index is read before and after ZPositionHelper adjusts it. For a group, the new
        /// index is stored on the group, and the event carries the z-index of every tree child in
        /// GetAllTreeChildren order plus the old and new values. Any other item reports only its
        /// old and new index.
        /// </summary>
        private void HandleZPosition(RelativeZPosition pos)
        {
            int prevZIndex = Panel.GetZIndex(Menu.SelectedItem);
            ZPositionHelper.AdjustZOrder(Menu.SelectedItem, pos);
            int curZindex = Panel.GetZIndex(Menu.SelectedItem);
            if (Menu.SelectedItem is GroupCanvas)
            {
                (Menu.SelectedItem as GroupCanvas).NewZIndex = curZindex;
                IList<FrameworkElement> list = GroupCanvas.GetAllTreeChildren(Menu.SelectedItem as GroupCanvas);
                IList<int> z = new List<int>();
                foreach (var item in list)
                {
                    z.Add(Panel.GetZIndex(item));
                }
                if (ZPositionChanged != null)
                {
                    ZPositionChanged(this, new ZPositionEventArgs(z, Menu.SelectedItem) { PrevZIndex = prevZIndex, NewZIndex = curZindex });
                }
            }
            else
            {
                if (ZPositionChanged != null)
                {
                    ZPositionChanged(this, new ZPositionEventArgs(prevZIndex, Menu.SelectedItem) { NewZIndex = curZindex });
                }
            }
        }

        /// <summary>
        /// Removal waits for the fade-out callback. ItemDeleted is raised while SelectedItem still
        /// refers to the item, and only then is the selection cleared, so handlers never receive a
        /// null item.
        /// </summary>
        protected virtual void deleteItem_Click(object sender, RoutedEventArgs e)
        {
            AnimationHelper.DisappearSmoothly(Menu.SelectedItem, (object o, EventArgs e1) =>
            {
                Menu.MenuCanvas.Remove(Menu.SelectedItem, true);
                Menu.Visibility = Visibility.Hidden;
                if (ItemDeleted != null)
                {
                    ItemDeleted(this, new ItemDeletedEventArgs(Menu.SelectedItem, Menu.MenuCanvas.ItemCanvas));
                }
                Menu.SelectedItem = null;
            });
        }
    }
}
