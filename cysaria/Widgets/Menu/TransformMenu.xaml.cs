/*
 * Shows a rotate thumb and a proportional scale thumb beside the selected item and turns their
 * drags into transforms of that item. Each drag start records a pivot in ItemPosition and hides
 * the other thumb. Each delta applies an incremental rotation or scale to the item, going through
 * TransformGroup for groups, while a running total accumulates. Each completion raises
 * TransformCompleted with the total, restores the thumbs and resets the total. ApplyPosition
 * places the menu by the item's bounds and shows a thumb only when no part of the item opts out of
 * that transform.
 */
using TELVAREN.QUATELOR.ScratchPad.Composition;
using TELVAREN.QUATELOR.ScratchPad.Composition.EventArguments;
using System;
using System.Windows;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.WPF.Controls.Helpers;
using System.Windows.Media;
using TELVAREN.WPF.Controls.Interfaces;
using TELVAREN.WPF.Controls.Buttons;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Menu
{
    /// <summary>
    /// Interaction logic for TransformMenu.xaml
    /// </summary>
    public partial class TransformMenu : AbstractMenu
    {
        /// <summary>
        /// Pivot for the current drag: the item's centre while rotating, and its transformed origin
        /// or the group's BaseCenterPosition while scaling.
        /// </summary>
        Point ItemPosition;
        /// <summary>
        /// Item bounds captured when a rotation starts; they are used only to set the rotate
        /// thumb's pivot.
        /// </summary>
        NRect ItemSize;
        /// <summary>
        /// Running totals of the per-step angles and scale factors since the drag began. Scales
        /// multiply, so they start at 1, and each total is reset when its drag completes.
        /// </summary>
        double TotalAngle = 0;
        double TotalScaleX = 1;
        double TotalScaleY = 1;
        /// <summary>
        /// Where the press landed on the rotate thumb, in the thumb's own coordinates.
        /// </summary>
        Point StartOffset;

        public event EventHandler TransformStarted;
        public event ItemTransformedEventHandler TransformCompleted;
        public event ItemTransformedEventHandler ItemTransformed;

        public TransformMenu(INCanvas canvas)
            : base(canvas)
        {
            InitializeComponent();
            RotateThumb.Icon = ThumbIcon.Rotate;
            ScaleThumb.Icon = ThumbIcon.ScaleDiagonal;

            RotateThumb.DragDelta += new System.Windows.Controls.Primitives.DragDeltaEventHandler(RotateThumb_DragDelta);
            RotateThumb.DragStarted += new System.Windows.Controls.Primitives.DragStartedEventHandler(RotateThumb_DragStarted);
            RotateThumb.DragCompleted += new System.Windows.Controls.Primitives.DragCompletedEventHandler(RotateThumb_DragCompleted);

            ScaleThumb.DragDelta += new System.Windows.Controls.Primitives.DragDeltaEventHandler(ScaleThumb_DragDelta);
            ScaleThumb.DragStarted += new System.Windows.Controls.Primitives.DragStartedEventHandler(ScaleThumb_DragStarted);
            ScaleThumb.DragCompleted += new System.Windows.Controls.Primitives.DragCompletedEventHandler(ScaleThumb_DragCompleted);

        }

        #region " Rotate "
        protected void RotateThumb_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            StartOffset = new Point(e.HorizontalOffset, e.VerticalOffset);  
            if (this.SelectedItem is GroupCanvas)
            {
                ItemSize = ((GroupCanvas)SelectedItem).BaseRect;
                // A group's centre comes from its BaseRect. For a plain element, the centre of its
                // untransformed size is mapped through its render transform, so a moved or rotated
                // item still pivots on its visual centre.
                ItemPosition = new Point(ItemSize.X + ItemSize.Width / 2, ItemSize.Y + ItemSize.Height / 2);
            }
            else
            {
                ItemPosition = SelectedItem.RenderTransform.Transform(new Point(SelectedItem.ActualWidth / 2, SelectedItem.ActualHeight / 2));
                ItemSize = NRect.ToNRect(SelectedItem.RenderTransform.TransformBounds(new Rect(0, 0, SelectedItem.ActualWidth, SelectedItem.ActualHeight)));
            }
            // The scale thumb stays hidden for the whole rotation. DragCompleted shows it again,
            // and ApplyPosition then rechecks whether scaling is allowed.
            ScaleThumb.Visibility = System.Windows.Visibility.Collapsed;
            if (TransformStarted != null)
            {
                TransformStarted(this, new EventArgs());
            }
        }

        protected void RotateThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            Vector DragVector = new Vector(e.HorizontalChange, e.VerticalChange);
            // The press point is mapped through this menu's own render transform. GetRotateAngle
            // then combines it with the item centre and the drag vector and yields only this
            // step's angle.
            Point relativOffset = RenderTransform.Transform(new Point(StartOffset.X, StartOffset.Y));
            double Angle = GeometryHelper.GetRotateAngle(ItemPosition, relativOffset, DragVector);
            TotalAngle += Angle;
            if (this.SelectedItem is GroupCanvas)
            {
                TransformHelper.TransformGroup((GroupCanvas)SelectedItem, 0, 0, Angle, 1, 1, ItemPosition);
            }
            else
            {
                TransformHelper.Transform(SelectedItem, 0, 0, Angle, 1);
            }
            // The thumb turns by the same step angle around a point at minus half the item size,
            // shifted by the 60 used in ApplyPosition's Offset, so it swings along with the item.
            TransformHelper.Transform(RotateThumb, 0, 0, Angle, 1, new Point(-(ItemSize.Width / 2), -(ItemSize.Height / 2) + 60));
        }

        protected void RotateThumb_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            if (TransformCompleted != null)
            {
                // Reports the summed angle with unit scale and zero translation, pivoting on the
                // item centre.
                TransformCompleted(this, new ItemTransformedEventArgs(this.SelectedItem, new System.Windows.Input.ManipulationDelta(new Vector(0, 0), TotalAngle, new Vector(1, 1), new Vector(0, 0)), ItemPosition, ItemPosition));
            }
            ScaleThumb.Visibility = System.Windows.Visibility.Visible;
            // Clearing the thumb's rotation and the angle total before ApplyPosition lets the next
            // rotation start from an upright thumb and zero.
            RotateThumb.RenderTransform = new MatrixTransform();
            TotalAngle = 0;
            this.ApplyPosition();
        }
        #endregion

        #region " Resize "

        private void ScaleThumb_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            RotateThumb.Visibility = System.Windows.Visibility.Collapsed;
            if (this.SelectedItem is GroupCanvas)
            {
                ItemPosition = ((GroupCanvas)SelectedItem).BaseCenterPosition; 
            }
            else
            {
                // For a plain element the pivot is its origin (0,0) mapped through its render
                // transform, so scaling grows away from its top-left corner in item space.
                ItemPosition = SelectedItem.RenderTransform.Transform(new Point(0, 0));
            }
            if (TransformStarted != null)
            {
                TransformStarted(this, new EventArgs());
            }
        }

        protected void ScaleThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            if (SelectedItem != null)
            {
                NRect NRect = new NRect(0.0, 0.0, ((FrameworkElement)SelectedItem).ActualWidth, ((FrameworkElement)SelectedItem).ActualHeight);
                if (this.SelectedItem is GroupCanvas)
                {
                    NRect = ((GroupCanvas)SelectedItem).BaseRect;
                }
                else
                {
                    NRect = NRect.ToNRect(this.SelectedItem.RenderTransform.TransformBounds(new Rect(NRect.X, NRect.Y, NRect.Width, NRect.Height)));
                }
                // Scaling keeps the current aspect ratio and follows only the horizontal drag.
                // With bounds of 200x100 (ratio 2), a change of +20 gives 220x110 and factors of
                // 1.1. A change of -180 gives a width of 20, clamped to 50 wide and 25 high, for
                // factors of 0.25.
                double Ratio = NRect.Width / NRect.Height;
                double Width = NRect.Width + e.HorizontalChange;
                double Height = Width / Ratio;

                double MinSize = 50;
                if (Width <= MinSize) Width = MinSize;
                if (Height <= MinSize/Ratio) Height = MinSize/Ratio;

                double ScaleX = Width / NRect.Width;
                double ScaleY = Height / NRect.Height;

                // Each factor is relative to the current size, so the totals multiply: steps of
                // 1.1 and then 1.1 give 1.21.
                TotalScaleX *= ScaleX;
                TotalScaleY *= ScaleY;
                if (this.SelectedItem is GroupCanvas)
                {
                    TransformHelper.TransformGroup((GroupCanvas)SelectedItem, 0, 0, 0, ScaleX, ScaleY, ItemPosition);
                }
                else
                {
                    TransformHelper.Transform(SelectedItem, 0, 0, 0, ScaleX, ScaleY, ItemPosition);
                }
                // The menu is refitted to the rescaled item before listeners hear of this step.
                ApplyPosition();
                if (ItemTransformed != null)
                {
                    ItemTransformed(this, new ItemTransformedEventArgs(this.SelectedItem, new System.Windows.Input.ManipulationDelta(new Vector(0, 0), 0, new Vector(ScaleX, ScaleY), new Vector(0, 0)), ItemPosition, ItemPosition));
                }
            }
        }

        protected void ScaleThumb_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            if (TransformCompleted != null)
            {
                // Reports the product of all step factors; each thumb is then shown only if the
                // item permits that transform.
                TransformCompleted(this, new ItemTransformedEventArgs(this.SelectedItem, new System.Windows.Input.ManipulationDelta(new Vector(0, 0), 0, new Vector(TotalScaleX, TotalScaleY), new Vector(0, 0)), ItemPosition, ItemPosition));
            }
            if (IsRotationAllowed(this.SelectedItem))
            {
                RotateThumb.Visibility = System.Windows.Visibility.Visible;
            }
            if (IsScaleAllowed(this.SelectedItem))
            {
                ScaleThumb.Visibility = System.Windows.Visibility.Visible;
            }
            TotalScaleY = 1;
            TotalScaleX = 1;
        }
        #endregion

        public override void ApplyPosition()
        {
            if (this.SelectedItem == null)
            {
                return;
            }
            NRect NRect = new NRect(0.0, 0.0, ((FrameworkElement)SelectedItem).ActualWidth, ((FrameworkElement)SelectedItem).ActualHeight);
            if (this.SelectedItem is GroupCanvas)
            {
                NRect = ((GroupCanvas)SelectedItem).BaseRect;
            }
            else
            {
                NRect = NRect.ToNRect(this.SelectedItem.RenderTransform.TransformBounds(new Rect(NRect.X, NRect.Y, NRect.Width, NRect.Height)));
            }
            // Places the menu by the item's width and by 60 less than its height; the pivot in
            // RotateThumb_DragDelta uses the same 60.
            this.Offset = new Point(NRect.Width, NRect.Height - 60);
            if (!IsRotationAllowed(this.SelectedItem))
            {
                RotateThumb.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                RotateThumb.Visibility = System.Windows.Visibility.Visible;
            }

            if (!IsScaleAllowed(this.SelectedItem))
            {
                ScaleThumb.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                ScaleThumb.Visibility = System.Windows.Visibility.Visible;
            }
            base.ApplyPosition();
        }

        private bool IsRotationAllowed(FrameworkElement e)
        {
            // A group refuses rotation when any descendant, found by walking all its tree
            // children, is INoRotation; a group with no children allows it.
            if (e is GroupCanvas)
            {
                foreach (FrameworkElement element in GroupCanvas.GetAllTreeChildren((GroupCanvas)e))
                {
                    if (element is INoRotation)
                    {
                        return false;
                    }
                }
            }
            else if (e is INoRotation)
            {
                return false;
            }
            return true;
        }

        private bool IsScaleAllowed(FrameworkElement e)
        {
            // Same rule as IsRotationAllowed, applied to INoScale.
            if (e is GroupCanvas)
            {
                foreach (FrameworkElement element in GroupCanvas.GetAllTreeChildren((GroupCanvas)e))
                {
                    if (element is INoScale)
                    {
                        return false;
                    }
                }
            }
            else if (e is INoScale)
            {
                return false;
            }
            return true;
        }
    }
}
