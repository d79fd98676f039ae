/*
 * Lets the user drag out a triangle, rectangle, hexagon or ellipse. A press on the layer creates
 * the shape translated to the press point, moves reshape its points relative to that origin, and
 * release makes negative extents positive, fixes the size and raises the shape through OnDropped.
 * Move and release are hooked on the parent window's preview events, so dragging continues outside
 * the layer. A ShapeFigures overlay is faded in on press, updated on each move, and faded out and
 * removed after the drop. Activate(shape, linestyle) must run before drawing so a line style is
 * available when the user presses.
 */
using TELVAREN.QUATELOR.ScratchPad.Components;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.WPF.Controls.DropLayer;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Ink;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Dialogs;
using TELVAREN.WPF.Controls.JSONParser;
namespace TELVAREN.QUATELOR.ScratchPad.DropLayer
{
    public class ShapeLayer : AbstractDropLayer
    {
        /// <summary>
        /// Chooses which shape a press creates and which branch the move and release handlers take.
        /// </summary>
        private ShapeEnum _SelectedShape;
        public ShapeEnum SelectedShape
        {
            get { return _SelectedShape;  }
            set { _SelectedShape = value; }
        }

        public event EventHandler CloseSubMenuEvent;
        private Shape CreationShape;
        /// <summary>
        /// Line style applied to each new shape; it stays null until Activate(shape, linestyle)
        /// runs, and the press handler reads its Color.
        /// </summary>
        private LineStyleSelectedEventArgs LineStyleBuffered;
        /// <summary>
        /// Presses create shapes only between Activate and DeActivate.
        /// </summary>
        private bool IsStarted;
        public Window ParentWindow { get { return _ParentWindow; } }
        private Window _ParentWindow;
        ShapeFigures Figures;


        /// <summary>
        /// The layer starts hidden. The parent must be non-null because its preview move and up
        /// events are subscribed here.
        /// </summary>
        public ShapeLayer(Window parent)
        {
            Visibility = Visibility.Hidden;
            _ParentWindow = parent;
            MouseDown += new MouseButtonEventHandler(NShapeCanvas_MouseDown);
            ParentWindow.PreviewMouseMove += new MouseEventHandler(NShapeCanvas_MouseMove);
            ParentWindow.PreviewMouseUp += new MouseButtonEventHandler(NShapeCanvas_MouseUp);
        }

        public override void Activate()
        {
            IsStarted = true;
            base.Activate();
        }

        public void Activate(ShapeEnum shape, LineStyleSelectedEventArgs linestyle)
        {
            SelectedShape = shape;
            Activate();
            LineStyleBuffered = linestyle;
        }

        public override void DeActivate()
        {
            IsStarted = false;
            // Clearing CreationShape makes any later move or release do nothing.
            CreationShape = null;
            base.DeActivate();
        }

        /// <summary>
        /// CloseSubMenuEvent is invoked without a null check, so it needs a subscriber before the
        /// first press.
        /// </summary>
        private void NShapeCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            CloseSubMenuEvent(this, null);
            if (IsStarted)
            {
                Point p = e.GetPosition(this);
                // Every shape except the ellipse is a polygon whose vertices all start at local
                // (0,0): 3 for a triangle, 4 for a rectangle, 6 for a hexagon. Any other value
                // yields an empty polygon.
                if (SelectedShape != ShapeEnum.Ellipse)
                {
                    CreationShape = new Polygon();
                    Polygon polyShape = CreationShape as Polygon;
                    Point pt = new Point();
                    int coordinateCount = 0;
                    switch (SelectedShape)
                    {
                        case ShapeEnum.Triangle:
                            coordinateCount = 3;
                            break;
                        case ShapeEnum.Rectangle:
                            coordinateCount = 4;
                            break;
                        case ShapeEnum.Hexagon:
                            coordinateCount = 6;
                            break;
                    }

                    // Figures is created before the vertices are added; MouseMove calls Update
                    // again on every move.
                    Figures = new ShapeFigures(CreationShape as Polygon);
                    Figures.Update();

                    for (int i = 0; i < coordinateCount; i++)
                    {
                        polyShape.Points.Add(pt);
                    }
                }
                else
                {
                    // The ellipse is centred on its local origin; its radii are set as the mouse
                    // moves.
                    CreationShape = new CenteredEllipse();
                    CenteredEllipse ellipse = CreationShape as CenteredEllipse;
                    Figures = new ShapeFigures(CreationShape as CenteredEllipse);
                    ellipse.Center = new Point(0, 0);
                }

                if (CreationShape != null)
                {
                    // The shape's render transform carries the press point, so its points are
                    // offsets from there; MouseMove and MouseUp read that origin back through
                    // RenderTransform.
                    TransformHelper.Transform(CreationShape, p.X, p.Y);
                    GeometryHelper.SetLineStyle(LineStyleBuffered, CreationShape);
                    CreationShape.Fill = Brushes.Transparent;
                    CreationShape.Stroke = new SolidColorBrush(LineStyleBuffered.Color);
                    Children.Add(CreationShape);
                }
                if (Figures != null)
                {
                    Children.Add(Figures);
                    AnimationHelper.AppearSmoothly(Figures);
                }
            }
        }

        /// <summary>
        /// The point-count checks skip updates when the polygon does not have the vertex count the
        /// selected shape expects.
        /// </summary>
        private void NShapeCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (CreationShape != null)
            {
                Point p = e.GetPosition(this);

                Transform t = CreationShape.RenderTransform;
                Point o = t.Transform(new Point());
                switch (SelectedShape)
                {
                    case ShapeEnum.Rectangle:
                        Polygon polyRectangleShape = CreationShape as Polygon;
                        if (polyRectangleShape.Points.Count == 4)
                        {
                            // Example: a press at (100,100) and the mouse at (160,130) give points
                            // 2 = (60,30), 1 = (60,0) and 3 = (0,30), while point 0 stays (0,0).
                            polyRectangleShape.Points[2] = new Point((p.X - o.X), (p.Y - o.Y));
                            polyRectangleShape.Points[1] = new Point((p.X - o.X), polyRectangleShape.Points[1].Y);
                            polyRectangleShape.Points[3] = new Point(polyRectangleShape.Points[3].X, (p.Y - o.Y));
                        }                        
                        break;
                    case ShapeEnum.Ellipse:
                        CenteredEllipse ellipse = CreationShape as CenteredEllipse;
                        Transform tm = CreationShape.RenderTransform;
                        Point pt = tm.Transform(new Point());
                        // The radii are signed differences, so dragging left or up makes them
                        // negative; MouseUp uses their absolute values.
                        ellipse.RadiusX = (p.X - pt.X);
                        ellipse.RadiusY = (p.Y - pt.Y);
                        break;
                    case ShapeEnum.Triangle:
                        Polygon polyTriangleShape = CreationShape as Polygon;
                        if (polyTriangleShape.Points.Count == 3)
                        {
                            // With a drag offset of (60,30): point 2 = (60,30), apex 1 = (30,0)
                            // and point 0 = (0,30), so the base runs along the bottom edge.
                            polyTriangleShape.Points[2] = new Point((p.X - o.X), (p.Y - o.Y));
                            polyTriangleShape.Points[1] = new Point(((p.X - o.X) / 2), polyTriangleShape.Points[1].Y);
                            polyTriangleShape.Points[0] = new Point(polyTriangleShape.Points[0].X, (p.Y - o.Y));
                        }
                        break;
                    case ShapeEnum.Hexagon:
                        Polygon polyHexagonShape = CreationShape as Polygon;
                        if (polyHexagonShape.Points.Count == 6)
                        {
                            // With a drag offset of (80,40) the vertices are (20,0), (60,0),
                            // (80,20), (60,40), (20,40) and (0,20).
                            polyHexagonShape.Points[0] = new Point(((p.X - o.X) * 0.25), polyHexagonShape.Points[0].Y);
                            polyHexagonShape.Points[1] = new Point(((p.X - o.X) * 0.75), polyHexagonShape.Points[1].Y);
                            polyHexagonShape.Points[2] = new Point((p.X - o.X), ((p.Y - o.Y) * 0.5));
                            polyHexagonShape.Points[3] = new Point(((p.X - o.X) * 0.75), (p.Y - o.Y));
                            polyHexagonShape.Points[4] = new Point(((p.X - o.X) * 0.25), (p.Y - o.Y));
                            polyHexagonShape.Points[5] = new Point(polyHexagonShape.Points[5].X, ((p.Y - o.Y) * 0.5));
                        }
                        break;
                }

                if (Figures != null)
                {
                    Figures.Update();
                }
            }
        }

        /// <summary>
        /// The shape is taken off the layer before it is handed over, and its base size is recorded
        /// from the rendered geometry bounds.
        /// </summary>
        private void NShapeCanvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (CreationShape != null)
            {
                Children.Remove(CreationShape);
                CreationShape.SetBaseWidth(CreationShape.RenderedGeometry.Bounds.Width);
                CreationShape.SetBaseHeight(CreationShape.RenderedGeometry.Bounds.Height);

                if (SelectedShape == ShapeEnum.Ellipse)
                {
                    CenteredEllipse ce = CreationShape as CenteredEllipse;
                    Ellipse e1 = new Ellipse();
                    // The centred ellipse is replaced by a plain Ellipse sized to the absolute
                    // diameters plus the stroke; for example, radii (-30,20) with stroke 2 give 62
                    // by 42.
                    e1.Width = (Math.Abs(ce.RadiusX) * 2) + ce.StrokeThickness;
                    e1.Height = (Math.Abs(ce.RadiusY) * 2) + ce.StrokeThickness;

                    e1.Stroke = ce.Stroke;
                    e1.Fill = ce.Fill;
                    e1.StrokeThickness = ce.StrokeThickness;

                    Point p = ce.RenderTransform.Transform(new Point(0, 0));

                    // The top-left corner is the centre minus the radius minus half the stroke; a
                    // centre of (100,100) with the sizes above puts it at (69,79).
                    TransformHelper.Transform(e1, p.X - Math.Abs(ce.RadiusX) - (ce.StrokeThickness / 2),
                        p.Y - Math.Abs(ce.RadiusY) - (ce.StrokeThickness / 2));

                    e1.SetEllipseGeometry(ce.RenderedGeometry.GetFlattenedPathGeometry());
                    CreationShape = e1;
                }
                else if (SelectedShape == ShapeEnum.Rectangle)
                {
                    Polygon poly = CreationShape as Polygon;
                    // A leftward drag leaves X negative for points 1 and 2. Mirroring them and
                    // shifting left by the width keeps the rectangle in place; for example, a
                    // release at x=40 after a press at 100 gives width 60 and origin x 40.
                    if (poly.Points[1].X < 0)
                    {
                        poly.Points[1] = new Point(Math.Abs(poly.Points[1].X), poly.Points[1].Y);
                        poly.Points[2] = new Point(Math.Abs(poly.Points[2].X), poly.Points[2].Y);
                        TransformHelper.Transform(poly, -poly.Points[1].X, 0);
                    }
                    // An upward drag is handled the same way on Y, using points 2 and 3 and a
                    // shift by the height.
                    if (poly.Points[2].Y < 0)
                    {
                        poly.Points[3] = new Point(poly.Points[3].X, Math.Abs(poly.Points[3].Y));
                        poly.Points[2] = new Point(poly.Points[2].X, Math.Abs(poly.Points[2].Y));
                        TransformHelper.Transform(poly, 0, -poly.Points[3].Y);
                    }
                }
                else if (SelectedShape == ShapeEnum.Triangle)
                {
                    Polygon poly = CreationShape as Polygon;
                    // Point 0 has X 0, so only points 1 and 2 need mirroring; the shift uses point
                    // 2, the full width.
                    if (poly.Points[2].X < 0)
                    {
                        poly.Points[1] = new Point(Math.Abs(poly.Points[1].X), poly.Points[1].Y);
                        poly.Points[2] = new Point(Math.Abs(poly.Points[2].X), poly.Points[2].Y);
                        TransformHelper.Transform(poly, -poly.Points[2].X, 0);
                    }
                    // Point 0 and point 2 carry the full height, and the apex at Y 0 is
                    // unaffected.
                    if (poly.Points[0].Y < 0)
                    {
                        poly.Points[0] = new Point(poly.Points[0].X, Math.Abs(poly.Points[0].Y));
                        poly.Points[2] = new Point(poly.Points[2].X, Math.Abs(poly.Points[2].Y));
                        TransformHelper.Transform(poly, 0, -poly.Points[0].Y);
                    }
                }
                else if (SelectedShape == ShapeEnum.Hexagon)
                {
                    Polygon poly = CreationShape as Polygon;
                    // Every vertex is mirrored, and the shift uses point 2 for the full width or
                    // point 4 for the full height.
                    if (poly.Points[2].X < 0)
                    {
                        for (int i = 0; i < poly.Points.Count; i++)
                        {
                            poly.Points[i] = new Point(Math.Abs(poly.Points[i].X), poly.Points[i].Y);
                        }
                        TransformHelper.Transform(poly, -poly.Points[2].X, 0);
                    }
                    if (poly.Points[4].Y < 0)
                    {
                        for (int i = 0; i < poly.Points.Count; i++)
                        {
                            poly.Points[i] = new Point(poly.Points[i].X, Math.Abs(poly.Points[i].Y));
                        }
                        TransformHelper.Transform(poly, 0, -poly.Points[4].Y);
                    }
                }

                // Bitmap caching is set before the drop. Clearing CreationShape ignores further
                // moves until the next press, and Figures is removed only after its fade-out
                // completes.
                CreationShape.CacheMode = new BitmapCache();
                OnDropped(this, new DropLayerEventArgs(CreationShape));
                CreationShape = null;
                AnimationHelper.DisappearSmoothly(Figures, (c, d) =>
                    {
                        Children.Remove(Figures);
                    });
            }
        }
    }
}
