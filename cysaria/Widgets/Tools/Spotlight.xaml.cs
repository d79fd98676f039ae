/*
 * Shows a full-window overlay with an elliptical hole that the user can drag and resize, plus a
 * button panel that follows the hole's top-right corner. A mouse-down on the overlay or on the
 * resize button sets a flag and records the start point. The root window's move handler then
 * applies each pointer delta to the hole, and a mouse-up on the root clears both flags. Closing
 * fades the control out, removes it and detaches the root handlers.
 */
using TELVAREN.WPF.Controls.Buttons;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Interfaces;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Tools
{
    /// <summary>
    /// Interaction logic for Spotlight.xaml
    /// </summary>
    public partial class Spotlight : UserControl, ICanIgnoreTransform
    {
        public event EventHandler Closed;

        public event EventHandler UnCheckEvent;

        /// <summary>
        /// True while the hole is being dragged; it is checked before IsScaleDown, so moving wins
        /// if both are set.
        /// </summary>
        private bool IsDown;
        private bool IsScaleDown;

        private Window Root;

        /// <summary>
        /// Root-relative pointer position from the previous move event; each move applies only the
        /// delta since then.
        /// </summary>
        private Point LastPos;
        private Point StartDragPoint;

        public Spotlight(Window root)
        {
            InitializeComponent();
            IsTransformAllowed = false;
            ResizeBtn.Icon = ThumbIcon.Scale;
            // The size must be set first, since the hole starts at the middle of it.
            this.Width = root.Width;
            this.Height = root.Height;

            EllipseHole.Center = new Point(Width / 2, Height / 2);
            UpdateButtonPosition();

            Root = root;
            this.MouseDown += Spotlight_MouseDown;
            // Move and up are handled on the root window so a drag keeps tracking when the pointer
            // leaves the overlay.
            Root.PreviewMouseMove += Spotlight_MouseMove;
            Root.MouseUp += Spotlight_MouseUp;
            ResizeBtn.PreviewMouseDown += ResizeBtn_MouseDown;
            ResizeBtn.PreviewMouseUp += Spotlight_MouseUp;
            HolePath.CacheMode = new BitmapCache();
        }

        private void Spotlight_MouseUp(object sender, MouseButtonEventArgs e)
        {
            IsDown = false;
            IsScaleDown = false;
        }

        private void Spotlight_MouseMove(object sender, MouseEventArgs e)
        {
            if (IsDown)
            {
                var pt = e.GetPosition(Root);
                var tranX = pt.X - LastPos.X;
                var tranY = pt.Y - LastPos.Y;
                // Clamps the center to 0..ResizedWidth and 0..ResizedHeight by shrinking the
                // delta; with width 800, center X 790 and a move of +30, tranX becomes 10.
                if (EllipseHole.Center.X + tranX > StaticHelper.ResizedWidth)
                    tranX = StaticHelper.ResizedWidth - EllipseHole.Center.X;

                if (EllipseHole.Center.X + tranX < 0)
                    tranX = -EllipseHole.Center.X;

                if (EllipseHole.Center.Y + tranY > StaticHelper.ResizedHeight)
                    tranY = StaticHelper.ResizedHeight - EllipseHole.Center.Y;

                if (EllipseHole.Center.Y + tranY < 0)
                    tranY = -EllipseHole.Center.Y;

                EllipseHole.Center = new Point(EllipseHole.Center.X + tranX, EllipseHole.Center.Y + tranY);
                UpdateButtonPosition();
                LastPos = pt;
            }
            else if (IsScaleDown)
            {
                var pt = e.GetPosition(Root);
                var scaleX = pt.X - LastPos.X;
                var scaleY = pt.Y - LastPos.Y;
                // The resize button sits at the hole's top-right, so moving right widens the X
                // radius and moving up (a negative Y delta) grows the Y radius.
                EllipseHole.RadiusX += scaleX;
                EllipseHole.RadiusY -= scaleY;
                UpdateButtonPosition();
                LastPos = pt;
            }
        }

        private void Spotlight_MouseDown(object sender, MouseButtonEventArgs e)
        {
            LastPos = e.GetPosition(Root);
            IsDown = true;
        }

        private void ResizeBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            IsScaleDown = true;
            LastPos = e.GetPosition(Root);
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Close(); UnCheckEvent?.Invoke(this, null);
        }
        private void Close()
        {
            AnimationHelper.DisappearSmoothly(this, (c, d) =>
            {
                // Runs once the fade-out completes; unhooking the root handlers stops the window
                // calling into this control.
                if (this.Parent != null && this.Parent is Panel)
                    (this.Parent as Panel).Children.Remove(this);

                this.MouseDown -= Spotlight_MouseDown;
                this.Root.PreviewMouseMove -= Spotlight_MouseMove;
                this.Root.MouseUp -= Spotlight_MouseUp;
                if (Closed != null)
                    Closed(this, EventArgs.Empty);
            });
        }
        public bool IsTransformAllowed { get; set; }

        private void UpdateButtonPosition()
        {
            // Places the panel at the hole's rightmost X and topmost Y.
            ButtonPanel.Margin = new Thickness(EllipseHole.Center.X + EllipseHole.RadiusX, EllipseHole.Center.Y - EllipseHole.RadiusY, 0, 0);
        }

        private void TransparencySlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Treats the slider value as a percentage: 40 gives opacity 0.4.
            this.HolePath.Opacity = e.NewValue / 100d;
        }

        private void CloseBtn_TouchUp(object sender, TouchEventArgs e)
        {
            Close();
        }
    }
}
