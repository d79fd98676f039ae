/*
 * A resizable control that covers a text with a filled shape and uncovers it when two left-button
 * releases on the shape come less than a second apart. IsRevealing drives the look: its change
 * callback rebuilds ShapeFill with the same RGB at alpha 0 or 255 and hides or shows the text. The
 * release handler also raises the bubbling IsRevealingChanged event. Changing ShapeType or the
 * control's size rebuilds the path geometry from the content panel's actual size. Right and bottom
 * drag thumbs resize the control, never below MinSize, and the SettingsDialog attribute ties it to
 * ClickRevealDialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Shapes;

namespace TELVAREN.Widgets
{
    /// <summary>
    /// Interaction logic for ClickReveal.xaml
    /// </summary>
    [SettingsDialog(typeof(ClickRevealDialog))]
    public partial class ClickReveal : TELVARENControl
    {
        /// <summary>
        /// Lower bound, in device-independent units, that dragging a thumb can set Width or Height
        /// to.
        /// </summary>
        public const int MinSize = 16;
        /// <summary>
        /// Stroke thickness the settings dialog applies when the border is not hidden; hiding it
        /// sets 0.
        /// </summary>
        public const double BorderThick = 3;
        public enum EShapeType { Rectangle, Ellipse, Triangle, Hexagon };

        // The DependencyProperty as the backing store for ShapeType
        public static readonly DependencyProperty ShapeTypeProperty =
            DependencyProperty.Register("ShapeType",
            typeof(EShapeType),
            typeof(ClickReveal),
            new UIPropertyMetadata(EShapeType.Rectangle, new PropertyChangedCallback(ShapeTypeChangedCallback)));

        // The DependencyProperty as the backing store for IsRevealing
        public static readonly DependencyProperty IsRevealingProperty =
            DependencyProperty.Register("IsRevealing",
            typeof(bool),
            typeof(ClickReveal),
            new UIPropertyMetadata(false, new PropertyChangedCallback(IsRevealingChangedCallback)));

        // The DependencyProperty as the backing store for ShapeBorder
        public static readonly DependencyProperty ShapeBorderProperty =
            DependencyProperty.Register("ShapeBorder",
            typeof(SolidColorBrush),
            typeof(ClickReveal));

        // The DependencyProperty as the backing store for ShapeFill
        public static readonly DependencyProperty ShapeFillProperty =
            DependencyProperty.Register("ShapeFill",
            typeof(SolidColorBrush),
            typeof(ClickReveal));

        // The RoutedEvent for IsRevealingChanged
        public static readonly RoutedEvent IsRevealingChangedEvent =
            EventManager.RegisterRoutedEvent("IsRevealingChanged",
            RoutingStrategy.Bubble,
            typeof(RoutedEventHandler),
            typeof(ClickReveal));

        /// <summary>
        /// In the shown code, this event is raised only by the double-release handler, so setting
        /// IsRevealing from code does not fire it.
        /// </summary>
        public event RoutedEventHandler IsRevealingChanged
        {
            add { AddHandler(IsRevealingChangedEvent, value); }
            remove { RemoveHandler(IsRevealingChangedEvent, value); }
        }

        public bool IsRevealing
        {
            get { return (bool)GetValue(IsRevealingProperty); }
            set { SetValue(IsRevealingProperty, value); }
        }

        public EShapeType ShapeType
        {
            get { return (EShapeType)GetValue(ShapeTypeProperty); }
            set { SetValue(ShapeTypeProperty, value); }
        }

        public SolidColorBrush ShapeBorder
        {
            get { return (SolidColorBrush)GetValue(ShapeBorderProperty); }
            set { SetValue(ShapeBorderProperty, value); }
        }

        public SolidColorBrush ShapeFill
        {
            get { return (SolidColorBrush)GetValue(ShapeFillProperty); }
            set { SetValue(ShapeFillProperty, value); }
        }

        /// <summary>
        /// The property is registered for ClickReveal, so d is always that type; the geometry is
        /// rebuilt at once from the panel's current actual size.
        /// </summary>
        private static void ShapeTypeChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ClickReveal).RebuildGeometry();
        }

        /// <summary>
        /// Reads the colour of the current ShapeFill and assigns a new brush rather than changing
        /// the old one, so ShapeFill must be non-null here. For example, the default LightSkyBlue
        /// (255, 135, 206, 250) becomes (0, 135, 206, 250) while revealing and returns to alpha 255
        /// when covered again.
        /// </summary>
        private static void IsRevealingChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ClickReveal cr = d as ClickReveal;
            Color baseColor = cr.ShapeFill.Color;
            if (cr.IsRevealing == false)
            {
                cr.ShapeFill = new SolidColorBrush(Color.FromArgb(255, baseColor.R, baseColor.G, baseColor.B));
                cr.TheText.Visibility = Visibility.Visible;
            }
            else
            {
                cr.ShapeFill = new SolidColorBrush(Color.FromArgb(0, baseColor.R, baseColor.G, baseColor.B));
                cr.TheText.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// The brush properties are registered with no default, so they stay null until they are
        /// set here. The reveal callback depends on ShapeFill having a value.
        /// </summary>
        public ClickReveal()
        {
            InitializeComponent();
            ShapeBorder = Brushes.Black;
            ShapeFill = Brushes.LightSkyBlue;
            this.SizeChanged += new SizeChangedEventHandler(ClickReveal_SizeChanged);
        }

        void ClickReveal_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            RebuildGeometry();
            RelocateThumbs();
        }

        DateTime lastMouseUp = DateTime.MinValue;
        /// <summary>
        /// lastMouseUp starts at MinValue, so the first release never toggles. After a toggle it is
        /// reset, so a third quick release does not toggle again. For example, releases at 0 ms and
        /// 400 ms toggle; a release at 900 ms is measured against MinValue and does nothing.
        /// </summary>
        private void TheShape_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Make the change after a double click
            DateTime screenTouchEnd = DateTime.Now;
            TimeSpan timeDiff = screenTouchEnd - lastMouseUp;
            lastMouseUp = screenTouchEnd;

            if (timeDiff.TotalMilliseconds < 1000)
            {
                lastMouseUp = DateTime.MinValue;
                IsRevealing = !IsRevealing;
                RaiseEvent(new RoutedEventArgs(IsRevealingChangedEvent));
            }
        }

        /// <summary>
        /// One handler serves both thumbs, and sender picks the axis. It grows or shrinks the
        /// explicit Width or Height by the drag delta with a floor of MinSize, so a width of 20
        /// dragged by −10 becomes max(10, 16) = 16.
        /// </summary>
        private void ThumbRight_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (sender == ThumbRight)
            {
                double width = Math.Max(this.Width + e.HorizontalChange, MinSize);
                this.Width = width;
            }
            else if (sender == ThumbBottom)
            {
                double height = Math.Max(this.Height + e.VerticalChange, MinSize);
                this.Height = height;
            }
        }

        /// <summary>
        /// Sizes come from the content panel rather than the control. Rectangle and ellipse fill
        /// the panel's bounding box, and the polygons come from GeneratePolygon.
        /// </summary>
        private void RebuildGeometry()
        {
            Panel theContent = this.Content as Panel;
            double shapeWidth = theContent.ActualWidth;
            double shapeHeight = theContent.ActualHeight;
            switch (ShapeType)
            {
                case EShapeType.Rectangle:
                    TheShape.Data = new RectangleGeometry(new Rect(0, 0, shapeWidth, shapeHeight));
                    break;
                case EShapeType.Ellipse:
                    TheShape.Data = new EllipseGeometry(new Rect(0, 0, shapeWidth, shapeHeight));
                    break;
                case EShapeType.Triangle:
                    TheShape.Data = GeneratePolygon(3, shapeWidth, shapeHeight);
                    break;
                case EShapeType.Hexagon:
                    TheShape.Data = GeneratePolygon(6, shapeWidth, shapeHeight);
                    break;
            }
        }

        /// <summary>
        /// Starts at top centre and places the remaining vertices on the ellipse inscribed in the
        /// box, stepping 2π/sides clockwise in screen coordinates; the closed figure joins the last
        /// vertex back to the start. A triangle instead uses the two bottom corners, so it fills
        /// the box. Hexagon example with width 100 and height 80: at i = 1 the angle is 60°, giving
        /// x = (1 + 0.866) × 50 ≈ 93.3 and y = (1 − 0.5) × 40 = 20.
        /// </summary>
        private Geometry GeneratePolygon(int sides, double diameterx, double diametery)
        {
            double increment = Math.PI * 2 / sides;
            PathGeometry myPathGeometry = new PathGeometry();
            PathFigure myPathFigure = new PathFigure { StartPoint = new Point(diameterx / 2, 0), IsClosed = true, IsFilled = true };
            List<Point> pointList = new List<Point>();
            if (sides == 3)
            {
                pointList.Add(new Point(diameterx, diametery));
                pointList.Add(new Point(0, diametery));
            }
            else
            {
                for (int i = 1; i < sides; i++)
                {
                    double x = (1 + Math.Sin(increment * i)) * diameterx / 2;
                    double y = (1 - Math.Cos(increment * i)) * diametery / 2;
                    pointList.Add(new Point(x, y));
                }
            }
            myPathFigure.Segments.Add(new PolyLineSegment(pointList, true));
            myPathGeometry.Figures.Add(myPathFigure);
            return myPathGeometry;
        }

        /// <summary>
        /// Centres each thumb on the midpoint of its edge, using half of ThumbRight's width as the
        /// offset for both. Example: for a 200 × 100 control with a thumb width of 10, the right
        /// thumb goes to (195, 45) and the bottom thumb to (95, 95).
        /// </summary>
        private void RelocateThumbs()
        {
            double halfThumbWidth = ThumbRight.ActualWidth/2;
            Canvas.SetLeft(ThumbRight, this.ActualWidth - halfThumbWidth);
            Canvas.SetTop(ThumbRight, this.ActualHeight / 2 - halfThumbWidth);

            Canvas.SetLeft(ThumbBottom, this.ActualWidth / 2 - halfThumbWidth);
            Canvas.SetTop(ThumbBottom, this.ActualHeight - halfThumbWidth);
        }
    }
}
