/*
 * Draws a selection border around the selected canvas item and lets the user drag that border to
 * move the item. A mouse-down on the border starts a drag. Mouse-move and mouse-up events from the
 * host window then shift the item by each pointer delta and resize the border to follow it. Each
 * step raises an event, and the release raises one more event carrying the accumulated move.
 * Groups are moved through TransformGroup and single elements through Transform.
 */
using TELVAREN.QUATELOR.ScratchPad.Composition;
using TELVAREN.QUATELOR.ScratchPad.Composition.EventArguments;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Interfaces;
using TELVAREN.WPF.Controls.Images;
using TELVAREN.WPF.Controls.Player;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Menu
{
    /// <summary>
    /// Interaction logic for TransformFrame.xaml
    /// </summary>
    public partial class TransformFrame : AbstractMenu
    {
        /// <summary>
        /// True from a mouse-down on the border until the next mouse-up on the window; mouse moves
        /// are ignored while it is false.
        /// </summary>
        private bool IsDown = false;
        /// <summary>
        /// Pointer position in ItemCanvas coordinates at the previous step, so each move event
        /// shifts the item by only the new delta.
        /// </summary>
        private Point LastPoint;
        /// <summary>
        /// Sum of all step deltas since the drag began; it is reported on release and then reset to
        /// zero.
        /// </summary>
        private Point TotalMove;

        /// <summary>
        /// Raised once per move step with that step's delta, while ItemTransformCompleted carries
        /// the whole move.
        /// </summary>
        public event ItemTransformedEventHandler ItemTransformed;
        public event EventHandler ItemTransformStarted;
        public event ItemTransformedEventHandler ItemTransformCompleted;

        public TransformFrame(INCanvas canvas, Window root)
            : base(canvas)
        {
            InitializeComponent();
            this.SelBorder.IsManipulationEnabled = true;
            if (root != null)
            {
                // Move and release are taken from the window rather than from the border, so a
                // drag keeps tracking after the pointer leaves the border.
                root.MouseMove += new System.Windows.Input.MouseEventHandler(ItemCanvas_MouseMove);
                root.MouseUp += new System.Windows.Input.MouseButtonEventHandler(ItemCanvas_MouseUp);
            }
            CanGetOutOfView = true;
        }

        protected override void HandleSelected(ItemSelectedEventArgs args)
        {
            this.SelectedItem = args.SelectedItem;
            SelBorder.Visibility = System.Windows.Visibility.Visible;
            //whenever the item is an IVideo, IPlayer don't resize it
            if (this.SelectedItem is GroupCanvas)
            {
                bool IsVideo = false;
                // Any descendant with internal controls hides the border. The scan ends at the
                // first Flash player or video, and finding one leaves manipulation off for the
                // group.
                foreach (object o in GroupCanvas.GetAllTreeChildren(this.SelectedItem as GroupCanvas))
                {
                    if (o is IHasInternalControls)
                    {
                        SelBorder.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    if (o is WPFFlashPlayer || o is IVideo)
                    {
                        IsVideo = true;
                        break;
                    }
                }
                if (!IsVideo)
                {
                    this.SelectedItem.IsManipulationEnabled = true;
                }
            }
            else
            { 
                if (this.SelectedItem is IHasInternalControls)
                {
                    SelBorder.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            base.HandleSelected(args);
            // The border is refitted to the newly selected item once the base class has handled
            // the selection.
            ApplyPosition();
        }

        public override void ApplyPosition()
        {
            if (this.SelectedItem == null)
            {
                return;
            }
            // A group uses its BaseRect for its bounds. A plain element uses its actual size
            // passed through its render transform, so a rotated or scaled item gets its
            // axis-aligned bounding box.
            NRect NRect = new NRect(0.0, 0.0, ((FrameworkElement)SelectedItem).ActualWidth, ((FrameworkElement)SelectedItem).ActualHeight);
            if (this.SelectedItem is GroupCanvas)
            {
                NRect = ((GroupCanvas)SelectedItem).BaseRect;
            }
            else
            {
                NRect = NRect.ToNRect(this.SelectedItem.RenderTransform.TransformBounds(new Rect(NRect.X, NRect.Y, NRect.Width, NRect.Height)));
            }
            // The -30 horizontal offset pairs with the extra 60 of width given to the border
            // below.
            this.Offset = new Point(-30, 0);
            Rect RBounds = SelBorder.RenderTransform.TransformBounds(new Rect(0, 0, SelBorder.Width, SelBorder.Height));
            if (double.IsNaN(RBounds.Width))
            {
                RBounds.Width = SelBorder.Width;
                RBounds.Height = SelBorder.Height;
            }
            // The scale factor is the wanted size over the border's current transformed size, so
            // the border ends 60 wider than the item and just as tall. For example, an item of
            // 200x100 with the border now at 100x50 gives factors (200+60)/100 = 2.6 and 100/50 =
            // 2.
            TransformHelper.Transform(SelBorder, 0, 0, 0, (NRect.Width + 60) / RBounds.Width, NRect.Height / RBounds.Height);
            base.ApplyPosition();
            ApplyStrokeThickness(NRect.Height, NRect.Width);
        }

        private void ApplyStrokeThickness(double height, double width)
        {
            // Larger items get thinner strokes. Because each test uses OR, the smaller side
            // decides: an item of 150 by 1000 gets 0.75.
            if (height <= 100 || width <= 100)
            {
                rect.StrokeThickness = 1;
            }
            else if (height <= 200 || width <= 200)
            {
                rect.StrokeThickness = 0.75;
            }
            else if (height < 400 || width < 400)
            {
                rect.StrokeThickness = 0.5;
            }
            else if (height <= 800 || width <= 800)
            {
                rect.StrokeThickness = 0.25;
            }
            else
            {
                rect.StrokeThickness = 0.15;
            }

        }

        private void ItemCanvas_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (IsDown)
            {
                if (MenuCanvas != null)
                {
                    Point NewPoint = e.GetPosition(this.MenuCanvas.ItemCanvas);
                    // The step delta is measured from the last position; for example, last (10,10)
                    // and now (15,8) move the item by (5,-2).
                    Point NewMove = new Point(NewPoint.X - LastPoint.X, NewPoint.Y - LastPoint.Y);

                    if (SelectedItem != null)
                    {
                        //move all items on selected group
                        if (this.SelectedItem is GroupCanvas)
                        {
                            TransformHelper.TransformGroup(this.SelectedItem as GroupCanvas, NewMove.X, NewMove.Y);
                        }
                        else
                        {
                            TransformHelper.Transform(this.SelectedItem, NewMove.X, NewMove.Y);
                        }
                    }

                    // Storing the new point keeps the next delta incremental, and ApplyPosition
                    // then refits the border to the moved item.
                    LastPoint = NewPoint;
                    ApplyPosition();
                    TotalMove.X += NewMove.X;
                    TotalMove.Y += NewMove.Y;
                    if (ItemTransformed != null)
                    {
                        ItemTransformed(this, new ItemTransformedEventArgs(this.SelectedItem, NewMove.X, NewMove.Y, NewPoint));
                    }
                }
            }
        }

        private void SelBorder_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (MenuCanvas != null)
            {
                IsDown = true;
                LastPoint = e.GetPosition(MenuCanvas.ItemCanvas);
                TotalMove = new Point(0, 0);
                if (ItemTransformStarted != null)
                {
                    // Unlike the other two events, this one passes the selected item as sender,
                    // not the frame.
                    ItemTransformStarted(this.SelectedItem, new EventArgs());
                }
            }
        }

        private void ItemCanvas_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            IsDown = false;
            // A press and release with no movement raises no completion event.
            if (TotalMove.X != 0 || TotalMove.Y != 0)
            {
                if (ItemTransformCompleted != null)
                {
                    ItemTransformCompleted(this, new ItemTransformedEventArgs(this.SelectedItem, TotalMove.X, TotalMove.Y, e.GetPosition(MenuCanvas.ItemCanvas)));
                }
            }
            TotalMove = new Point(0, 0);
        }
    }
}
