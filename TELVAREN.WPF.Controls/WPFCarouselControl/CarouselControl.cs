/*
 * Places each item container on an ellipse inside a Canvas. The Offset property sets how far the
 * ellipse has turned, and every change of Offset, including each animation frame, lays the items
 * out again. Position, scale, opacity and ZIndex all come from the item's angle. The item whose
 * angle is a whole turn sits at the front and bottom, at full size and full opacity. The items are
 * laid out again after resizes and after the containers are generated.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace TELVAREN.WPF.Controls.WPFCarouselControl
{
    /// <summary>
    /// Shows its items on a turning ring; the front item is the largest
    /// </summary>
    public class CarouselControl : ItemsControl
    {
        public static readonly DependencyProperty OffsetProperty =
            DependencyProperty.Register("Offset", typeof(double), typeof(CarouselControl),
                new PropertyMetadata(0.0, (d, e) => ((CarouselControl)d).ArrangeItems()));

        // Duration of one step of the rotation in milliseconds
        public int RotationSpeed { get; set; } = 300;

        public double Offset
        {
            get { return (double)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }

        public CarouselControl()
        {
            // A Canvas panel is needed because ArrangeItems positions the items with
            // Canvas.SetLeft and Canvas.SetTop.
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(Canvas)));
            SizeChanged += (s, e) => ArrangeItems();
            ItemContainerGenerator.StatusChanged += (s, e) =>
            {
                if (ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
                {
                    // The layout is deferred to Loaded priority, so the new containers have been
                    // measured and their ActualWidth and ActualHeight are known.
                    Dispatcher.BeginInvoke(new Action(ArrangeItems), DispatcherPriority.Loaded);
                }
            };
        }

        // Turns the ring one item to the left
        public void RotateLeft()
        {
            // The animation ends at the rounded offset minus one, so clicks made during a turn
            // still land on whole steps. Example: clicking at Offset -0.4 animates to -1. At
            // Offset -1, item 1 has angle 0 and is at the front.
            DoubleAnimation anim = new DoubleAnimation(Offset, Math.Round(Offset) - 1, new Duration(TimeSpan.FromMilliseconds(RotationSpeed)));
            BeginAnimation(OffsetProperty, anim);
        }

        private void ArrangeItems()
        {
            int count = Items.Count;
            // Before the first layout the width is zero, so positions would collapse onto one
            // point. The method waits for the SizeChanged call instead.
            if (count == 0 || ActualWidth == 0)
            {
                return;
            }

            double radiusX = ActualWidth / 3;
            double radiusY = ActualHeight / 8;
            Point center = new Point(ActualWidth / 2, ActualHeight / 2);

            for (int i = 0; i < count; i++)
            {
                FrameworkElement item = ItemContainerGenerator.ContainerFromIndex(i) as FrameworkElement;
                if (item == null)
                {
                    continue;
                }
                // Example with 4 items and Offset 0: item 0 has angle 0, so depth 1, scale 1 and
                // it sits below the centre. Item 1 has angle π/2, so depth 0.5 and it sits at the
                // right. Item 2 has angle π, so depth 0, scale 0.5, opacity 0.4 and it sits at the
                // top.
                double angle = 2 * Math.PI * (i + Offset) / count;
                double depth = (Math.Cos(angle) + 1) / 2;
                double scale = 0.5 + depth * 0.5;

                item.RenderTransformOrigin = new Point(0.5, 0.5);
                item.RenderTransform = new ScaleTransform(scale, scale);
                item.Opacity = 0.4 + depth * 0.6;
                Canvas.SetLeft(item, center.X + radiusX * Math.Sin(angle) - item.ActualWidth / 2);
                Canvas.SetTop(item, center.Y + radiusY * Math.Cos(angle) - item.ActualHeight / 2);
                // ZIndex runs from 0 to 1000, so items nearer the front draw over those behind.
                Panel.SetZIndex(item, (int)(depth * 1000));
            }
        }
    }
}
