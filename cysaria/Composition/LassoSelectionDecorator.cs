/*
 * Turns a freehand drag on the canvas into a group selection, and wraps single taps in a group as
 * well. The constructor hooks preview mouse down, move and up on the root window: mouse down
 * starts a dashed closed path on BaseGrid, each move appends a line segment, and mouse up
 * hit-tests that geometry against ItemCanvas, moves the topmost parents of the hits into a new
 * GroupCanvas and reports it through OnItemSelected. Taps that reach OnItemSelected without a
 * lasso are delayed by a short timer before being wrapped. When the canvas reports a deselection,
 * the last non-fixed group is dissolved back onto ItemCanvas.
 */
using TELVAREN.QUATELOR.ScratchPad.Composition.EventArguments;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.WPF.Controls.Interfaces;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace TELVAREN.QUATELOR.ScratchPad.Composition
{
    public class LassoSelectionDecorator : AbstractNCanvasDecorator 
    {
        /// <summary>
        /// The canvas passed to the constructor; its ItemCanvas holds the selectable items and its
        /// BaseGrid hosts the lasso outline.
        /// </summary>
        private INCanvas SelectionCanvas;
        /// <summary>
        /// True from a mouse down that started a lasso until the next mouse up; move and up ignore
        /// the lasso while it is false.
        /// </summary>
        private bool IsDown;
        private Path Lasso;
        /// <summary>
        /// Geo and PathFig are rebuilt on every lasso start; Geo is also the region used for the
        /// hit test on mouse up.
        /// </summary>
        private PathGeometry Geo;
        private PathFigure PathFig;
        /// <summary>
        /// Filled by the hit test on mouse up and cleared on each lasso release and on deselection;
        /// a non-empty list also makes OnItemSelected skip the tap delay.
        /// </summary>
        public IList<FrameworkElement> LassoedItems;
        /// <summary>
        /// The group produced by the latest selection, kept so SelectionCanvas_ItemDeselected can
        /// dissolve it.
        /// </summary>
        private FrameworkElement SelItem;

        /// <summary>
        /// Delays tap selections by 150 ms; see OnItemSelected.
        /// </summary>
        private DispatcherTimer SingleSelectTimer;
        /// <summary>
        /// Arguments of the latest OnItemSelected call, consumed when the timer fires or the tick
        /// handler is run directly.
        /// </summary>
        private ItemSelectedEventArgs CurrentArgs;

        public Boolean IsEnabled { get; set; }


        /// <summary>
        /// Performs a lasso gesture and select the objects in that area
        /// </summary>
        /// <param name="canvas"></param>
        public LassoSelectionDecorator(INCanvas canvas) 
            : base(canvas)
        {
            this.SelectionCanvas = canvas;

            LassoedItems = new List<FrameworkElement>();
            Lasso = new Path();
            Lasso.Stroke = new SolidColorBrush(Color.FromArgb(100, 255, 100, 100));
            Lasso.StrokeThickness = 3;
            Lasso.Fill = new SolidColorBrush(Color.FromArgb(30, 65, 76, 255));
            // A single dash value gives dashes and gaps of four stroke thicknesses each.
            Lasso.StrokeDashArray = new DoubleCollection() { 4 };

            SingleSelectTimer = new DispatcherTimer();
            SingleSelectTimer.Interval = new System.TimeSpan(0, 0, 0, 0, 150);
            SingleSelectTimer.Tick += SingleSelectTimer_Tick;

            // Preview events tunnel from the root down, so the lasso sees presses before the items
            // or canvases under the pointer can handle them.
            Target.RootWindow.PreviewMouseDown += new MouseButtonEventHandler(ItemCanvas_MouseDown);
            Target.RootWindow.PreviewMouseMove += new MouseEventHandler(ItemCanvas_MouseMove);
            Target.RootWindow.PreviewMouseUp += new MouseButtonEventHandler(BaseGrid_PreviewMouseUp);
            SelectionCanvas.ItemDeselected += new EventHandler(SelectionCanvas_ItemDeselected);

        }

        /// <summary>
        /// Completes a pending selection: stops the timer, wraps a lone tapped item in a group if
        /// needed, then raises the selection through the base class. After a lasso, LassoedItems is
        /// non-empty, so the wrapping is skipped and the lasso's group is passed on unchanged.
        /// </summary>
        private void SingleSelectTimer_Tick(object sender, EventArgs e)
        {
            SingleSelectTimer.Stop();
            // Nothing is pending until OnItemSelected has stored arguments.
            if (CurrentArgs == null)
                return;

            // takes into account that we tap on an existing group, and if the group is fixed,
            // then open a new group, else automatically include it.
            if (LassoedItems.Count == 0 && CurrentArgs.SelectedItem != null)
            {
                GroupCanvas newSelectionCanvas = null;

                if (CurrentArgs.SelectedItem is GroupCanvas)
                    newSelectionCanvas = CurrentArgs.SelectedItem as GroupCanvas;

                // A non-fixed group is reused as it is; a fixed group or any other item gets a new
                // wrapping group.
                if (newSelectionCanvas is null || newSelectionCanvas.IsFixedGroup)
                {
                    newSelectionCanvas = new GroupCanvas();

                    //  if the selected item lies in a group, take its topmost parent group,
                    //  remove it from the canvas, wrap it in a new group
                    //  and add that group to the canvas

                    FrameworkElement selectedItem = CurrentArgs.SelectedItem;
                    // An item inside nested groups is not moved alone: its whole topmost group is
                    // taken, so that structure stays intact inside the wrapper.
                    if (CurrentArgs.SelectedItem.Parent != null && CurrentArgs.SelectedItem.Parent is GroupCanvas)
                        //get the topMostParent
                        selectedItem = GroupCanvas.GetTopMostGroupParent(CurrentArgs.SelectedItem.Parent as GroupCanvas);

                    //remove
                    SelectionCanvas.Remove(selectedItem, false);
                    

                    try
                    {
                        newSelectionCanvas.Add(selectedItem);
                    }
                    catch (Exception ex)
                    {

                    }
                    SelectionCanvas.Add(newSelectionCanvas, false);
                }

                // Both the remembered item and the outgoing args now point at the group, so
                // subscribers and a later deselection see the group rather than the tapped
                // element.
                SelItem = newSelectionCanvas;
                CurrentArgs.SelectedItem = newSelectionCanvas;
            }

            base.OnItemSelected(sender, CurrentArgs);
        }

        /// <summary>
        /// Stores the args and either completes at once (SelectImmediately set, or LassoedItems
        /// non-empty) or starts the 150 ms timer so SingleSelectTimer_Tick runs later. Example: a
        /// plain tap with empty LassoedItems and SelectImmediately false is reported only after the
        /// timer ticks.
        /// </summary>
        protected override void OnItemSelected(object sender, ItemSelectedEventArgs args)
        {
            CurrentArgs = args;
            if (args.SelectImmediately || LassoedItems.Count > 0)
            {
                SingleSelectTimer_Tick(null, null);
                return;
            }

            SingleSelectTimer.Start();
        }

        /// <summary>
        /// Undoes the grouping of the last selection when the canvas reports a deselection.
        /// </summary>
        private void SelectionCanvas_ItemDeselected(object sender, EventArgs e)
        {
            if (SelItem == null)
                return;

            // SelItem may have been nested into another group since it was selected, so it is
            // resolved to its topmost group first.
            if (SelItem.Parent != null && SelItem.Parent is GroupCanvas)
            {
                SelItem = GroupCanvas.GetTopMostGroupParent(SelItem.Parent as GroupCanvas);
            }

            // Only groups still sitting directly on ItemCanvas are dissolved; in every other case
            // the method returns here.
            if (!SelectionCanvas.ItemCanvas.Children.Contains(SelItem))
                return;

            if(SelItem is GroupCanvas)
            {
                GroupCanvas gc = SelItem as GroupCanvas;
                // Fixed groups keep their children; only non-fixed wrappers are dissolved.
                if (!gc.IsFixedGroup)
                {
                    // Children are copied to a buffer first because removing them while
                    // enumerating gc.Children would invalidate the enumeration.
                    IList<FrameworkElement> bufferList = new List<FrameworkElement>();
                    foreach(FrameworkElement fel in gc.Children)
                    {
                        bufferList.Add(fel);
                    }

                    foreach(FrameworkElement fel in bufferList)
                    {
                        gc.Remove(fel);
                        
                        if (!SelectionCanvas.ItemCanvas.Children.Contains(fel))
                            SelectionCanvas.ItemCanvas.Children.Add(fel);
                        // When the group's z-index was changed, each released child takes the
                        // group's new value so the items keep the stacking the group had.
                        if (gc.IsZIndexChanged)
                        {
                           Panel.SetZIndex(fel, gc.NewZIndex);
                        }
                    }
                }

                // An emptied group is removed; a fixed group keeps its children and therefore
                // stays.
                if (gc.Children.Count == 0)
                    SelectionCanvas.ItemCanvas.Children.Remove(gc);
            }

            LassoedItems.Clear();
            SelItem = null;
        }

        /// <summary>
        /// Ends a lasso gesture. Example: if the hits are two children of one unlocked group and
        /// one loose item, the group is moved into the new selection on the first child and is no
        /// longer on ItemCanvas for the second, so the selection holds the group and the loose
        /// item.
        /// </summary>
        private void BaseGrid_PreviewMouseUp(object sender, MouseButtonEventArgs e) 
        {
            if (IsDown)
            {
                // Cleared first so hits from an earlier gesture do not mix with this one.
                LassoedItems.Clear();
                // Each visual that intersects the lasso geometry is passed to HandleHitTestResult,
                // which collects it.
                VisualTreeHelper.HitTest(SelectionCanvas.ItemCanvas, null, new HitTestResultCallback(HandleHitTestResult), new GeometryHitTestParameters(Geo));
                SelectionCanvas.BaseGrid.Children.Remove(Lasso);

                FrameworkElement selval = null;
                FrameworkElement fullselval = null;
                if (LassoedItems.Count > 0)
                {
                    GroupCanvas selection = new GroupCanvas();
                    List<FrameworkElement> lockedItems = new List<FrameworkElement>();
                    foreach (FrameworkElement actElement in LassoedItems)
                    {
                        // determine topmost parent
                        FrameworkElement topParent = actElement;
                        if(actElement.Parent != null && actElement.Parent is GroupCanvas)
                        {
                            topParent = GroupCanvas.GetTopMostGroupParent(actElement.Parent as GroupCanvas);

                            // A locked group is reported through OnLockedItemSelected and left in
                            // place; the hit is remembered so it can be taken out of LassoedItems
                            // after the loop.
                            if((topParent as ILockable).IsLocked)
                            {
                                OnLockedItemSelected(this, new LockedItemSelectedEventArgs(topParent as ILockable));
                                lockedItems.Add(actElement);

                                continue;
                            }
                        }

                        // Only items still directly on ItemCanvas are moved, which also keeps a
                        // group from being added twice when several of its children were hit.
                        if (SelectionCanvas.ItemCanvas.Children.Contains(topParent))
                        {
                            SelectionCanvas.Remove(topParent, false);
                            try
                            {
                                selection.Add(topParent);
                            }
                            catch (Exception ex)
                            {
                            }
                        }
                    }

                    // Removed after the loop because LassoedItems is being enumerated inside it.
                    foreach (FrameworkElement fel in lockedItems)
                        LassoedItems.Remove(fel);

                    // If every hit was locked or skipped, no group is added and nothing is
                    // selected.
                    if (selection.Children.Count > 0)
                    {
                        SelectionCanvas.Add(selection, false);
                        selval = selection;
                        fullselval = selection;
                    }
                }
                if (selval != null)
                {
                    // LassoedItems is non-empty here, so OnItemSelected completes immediately
                    // without the tap delay.
                    OnItemSelected(this, new ItemSelectedEventArgs(selval, fullselval));

                    SelItem = selval;
                }
            }
            // Reset on every mouse up, whether or not a lasso was drawn.
            IsDown = false;
        }

        /// <summary>
        /// Collects each hit FrameworkElement except those whose logical parent is an NCanvas, and
        /// always continues so every intersecting visual is visited.
        /// </summary>
        private HitTestResultBehavior HandleHitTestResult(HitTestResult result)
        {
            if (result.VisualHit is FrameworkElement && !((result.VisualHit as FrameworkElement).Parent is NCanvas))
            {
                LassoedItems.Add(result.VisualHit as FrameworkElement);
            }

            return HitTestResultBehavior.Continue;
        }


        void ItemCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            // Each move appends a straight segment; the figure is closed, so the last point
            // connects back to the start.
            if (IsDown)
                PathFig.Segments.Add(new LineSegment(e.GetPosition(SelectionCanvas.BaseGrid), true));
        }

        void ItemCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A lasso starts on a press on a canvas itself while IsEnabled is set.
            if (IsEnabled && (e.Source is INCanvas || e.Source == Target.ItemCanvas))
            {
                Geo = new PathGeometry();
                Lasso.Data = Geo;
                PathFig = new PathFigure();
                PathFig.IsFilled = true;
                PathFig.IsClosed = true;
                Geo.Figures.Add(PathFig);
                Point StartPoint = e.GetPosition(SelectionCanvas.BaseGrid);
                PathFig.StartPoint = StartPoint;
                // The first segment sits on the start point so the figure has a segment before any
                // movement.
                PathFig.Segments.Add(new LineSegment(StartPoint, true));

                // The outline is added only once; adding an element that already has a parent
                // would throw.
                if (!SelectionCanvas.BaseGrid.Children.Contains(Lasso))
                    SelectionCanvas.BaseGrid.Children.Add(Lasso);

                IsDown = true;
            }
            else if(e.Source is FrameworkElement)
            {
                // A press on an item whose topmost group is locked also starts a lasso; this
                // branch does not check IsEnabled.
                FrameworkElement source = e.Source as FrameworkElement;
                if(source.Parent != null && source.Parent is GroupCanvas)
                {
                    GroupCanvas parent = GroupCanvas.GetTopMostGroupParent(source.Parent as GroupCanvas);
                    if(parent != null && parent.IsLocked == true)
                    {
                        Geo = new PathGeometry();
                        Lasso.Data = Geo;
                        PathFig = new PathFigure();
                        PathFig.IsFilled = true;
                        PathFig.IsClosed = true;
                        Geo.Figures.Add(PathFig);
                        Point StartPoint = e.GetPosition(SelectionCanvas.BaseGrid);
                        PathFig.StartPoint = StartPoint;
                        PathFig.Segments.Add(new LineSegment(StartPoint, true));

                        if (!SelectionCanvas.BaseGrid.Children.Contains(Lasso))
                            SelectionCanvas.BaseGrid.Children.Add(Lasso);

                        IsDown = true;
                    }
                }
            }
        }

    }
}
