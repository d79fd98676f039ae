/*
 * Deletes canvas items in two ways: pressing and releasing on this control while the canvas has a
 * selected item, or ending a drag or transform of an item over it. Loaded must run before either
 * works, because it hooks the mouse handlers, subscribes to the transform-completed events of both
 * the canvas and the frame, and stores the canvas that every later step uses.
 */
using TELVAREN.QUATELOR.ScratchPad.Composition;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Menu;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Menu.EventArguments;
using TELVAREN.WPF.Controls;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Interfaces;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Controls
{
    /// <summary>
    /// Interaction logic for Trash.xaml
    /// </summary>
    public partial class Trash : UserControl
    {
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(Trash));

        public event ItemDeletedEventHandler ItemDeleted;

        INCanvas Canvas;
        /// <summary>
        /// Set on mouse-down over the trash and cleared on every mouse-up, so a delete needs both
        /// the press and the release to land on this control.
        /// </summary>
        bool IsDown = false;

        public Trash()
        {
            InitializeComponent();
        }

        public void Loaded(INCanvas canvas, TransformFrame frame)
        {
            this.MouseUp += new MouseButtonEventHandler(Trash_MouseUp);
            this.MouseDown += new MouseButtonEventHandler(Trash_MouseDown);

            Canvas = canvas;
            Canvas.ItemTransformCompleted += new TELVAREN.QUATELOR.ScratchPad.Composition.EventArguments.ItemTransformedEventHandler(Canvas_ItemTransformed);
            frame.ItemTransformCompleted += new TELVAREN.QUATELOR.ScratchPad.Composition.EventArguments.ItemTransformedEventHandler(Canvas_ItemTransformed);
        }

        void Trash_MouseDown(object sender, MouseButtonEventArgs e)
        {
            IsDown = true;
        }

        void Trash_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Tracks a Trashed event on every mouse-up, even when nothing is deleted.
            MixPanelTracking.Track("Trashed");

            if (IsDown && Canvas.SelectedItem != null)
            {
                FrameworkElement ele = Canvas.SelectedItem as FrameworkElement;
                // A group nested inside another group is swapped for its topmost group parent, so
                // the whole outer group is removed rather than one inner piece.
                if (ele.Parent != Canvas.ItemCanvas && ele is GroupCanvas)
                {
                    ele = GroupCanvas.GetTopMostGroupParent(ele as GroupCanvas);
                }

                Canvas.Remove(ele, true);

                if (ItemDeleted != null)
                {
                    ItemDeleted(this, new ItemDeletedEventArgs(ele as FrameworkElement, Canvas.ItemCanvas as Panel));
                }
            }

            IsDown = false;
        }

        void Canvas_ItemTransformed(object sender, TELVAREN.QUATELOR.ScratchPad.Composition.EventArguments.ItemTransformedEventArgs args)
        {
            // Ignores events with no item, drags of the trash itself and items marked
            // INotDeleteable.
            if (args.TransformedItem != null
                && args.TransformedItem != this
                && !(args.TransformedItem is INotDeleteable)
                )
            {
                // A menu stands in for its selected item; if it has none, the handler stops at the
                // next check.
                if (args.TransformedItem is ScratchPad.Widgets.Menu.AbstractMenu)
                {
                    args.TransformedItem = ((ScratchPad.Widgets.Menu.AbstractMenu)args.TransformedItem).SelectedItem;
                }

                if (args.TransformedItem == null)
                {
                    return;
                }

                // When the mouse, the stylus or any touch is over the trash, the item is deleted
                // at once. An item sitting directly on the item canvas goes through Canvas.Remove
                // and raises ItemDeleted. An item in any other panel is only taken out of that
                // panel and gets OnDeleted if it implements IItemDeleted.
                if (IsMouseOver || IsStylusOver || TouchesOver.Count() > 0)
                {
                    if (args.TransformedItem.Parent == Canvas.ItemCanvas)
                    {
                        Canvas.Remove(args.TransformedItem, true);
                        if(ItemDeleted != null)
                        {
                            ItemDeleted(this, new ItemDeletedEventArgs(args.TransformedItem, Canvas.ItemCanvas, args));
                        }
                    }
                    else if (args.TransformedItem.Parent != null && args.TransformedItem.Parent is Panel)
                    {
                        (args.TransformedItem.Parent as Panel).Children.Remove(args.TransformedItem);
                        if (args.TransformedItem is IItemDeleted)
                        {
                            ((IItemDeleted)args.TransformedItem).OnDeleted();
                        }
                    }
                }
                else
                {
                    // Otherwise, for items other than toolbars, the main menu and the resource
                    // library, the pointer position is tested against the trash's screen box
                    // instead.
                    if (!(args.TransformedItem is INotDeleteable) &&
                        !(args.TransformedItem is ScratchPad.Toolbars.Toolbar) &&
                        !(args.TransformedItem is ScratchPad.Toolbars.MainMenu) &&
                        !(args.TransformedItem is ScratchPad.Toolbars.ResourceLibrary))
                    {
                        // Transforming the origin through RenderTransform gives the offset the
                        // trash is moved by.
                        Transform transform = RenderTransform;
                        var translatepoint = transform.Transform(new Point());
                        // Corner alignments are turned into a top-left position on the screen.
                        // Example: with right and bottom alignment, ScreenWidth 1920, ActualWidth
                        // 120 and an offset X of -10, the left edge is at 1790. Top-left and every
                        // other alignment keep the raw offset.
                        if (HorizontalAlignment == HorizontalAlignment.Right && VerticalAlignment == VerticalAlignment.Bottom)
                        {
                            translatepoint = new System.Windows.Point(translatepoint.X + StaticHelper.ScreenWidth - ActualWidth,
                                translatepoint.Y + StaticHelper.ScreenHeight - ActualHeight);
                        }
                        else if (HorizontalAlignment == HorizontalAlignment.Left && VerticalAlignment == VerticalAlignment.Bottom)
                        {
                            translatepoint = new System.Windows.Point(translatepoint.X,
                                translatepoint.Y + StaticHelper.ScreenHeight - ActualHeight);
                        }
                        else if (HorizontalAlignment == HorizontalAlignment.Right && VerticalAlignment == VerticalAlignment.Top)
                        {
                            translatepoint = new System.Windows.Point(translatepoint.X + StaticHelper.ScreenWidth - ActualWidth,
                                translatepoint.Y);
                        }

                        // Inclusive bounds check of the pointer against that box.
                        if (args.PointerPos.X >= translatepoint.X && args.PointerPos.X <= translatepoint.X + ActualWidth &&
                            args.PointerPos.Y >= translatepoint.Y && args.PointerPos.Y <= translatepoint.Y + ActualHeight)
                        {
                            // Here the item is removed from whatever Panel holds it, including the
                            // item canvas, and ItemDeleted gets that panel; Canvas.Remove is not
                            // called on this path.
                            if (args.TransformedItem.Parent != null && args.TransformedItem.Parent is Panel)
                            {
                                Panel panel = args.TransformedItem.Parent as Panel;
                                panel.Children.Remove(args.TransformedItem);
                                if (ItemDeleted != null)
                                {
                                    ItemDeleted(this, new ItemDeletedEventArgs(args.TransformedItem, panel, args));
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
