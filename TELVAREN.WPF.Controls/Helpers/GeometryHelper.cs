/*
 * Static geometry and ink utilities for WPF drawing. They build frozen StreamGeometry or
 * PathGeometry outlines from point lists, sample curves (Catmull-Rom, canonical splines, quadratic
 * and cubic Béziers), convert between ink Strokes and geometries, and read angle, scale, size and
 * position back from elements' render transforms. Stroke-to-geometry conversion feeds its point
 * list into CreateGeometry, and GetScaleFrom relies on GetAngleFrom to undo rotation before
 * measuring. No state is kept between calls, but GetScaleFrom and GetSizeOf may act on the element
 * they are given.
 */
using TELVAREN.WPF.Controls.Dialogs;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace TELVAREN.WPF.Controls.Helpers
{
    public static class GeometryHelper
    {
        /// <summary>
        /// Shortcut for an open figure; see the two-argument overload.
        /// </summary>
        public static Geometry CreateGeometry(IList<Point> points)
        {
            return CreateGeometry(points, false);
        }

        /// <summary>
        /// Draws one polyline figure through the points, rounding each to one decimal place; the
        /// figure is filled even when open, and the even-odd fill rule applies. An empty list
        /// yields an empty frozen geometry.
        /// </summary>
        public static Geometry CreateGeometry(IList<Point> points, bool isClosed)
        {
            // http://msdn.microsoft.com/en-us/library/system.windows.media.streamgeometry.aspx

            StreamGeometry geometry = new StreamGeometry();
            using (StreamGeometryContext context = geometry.Open())
            {
                // start marks the first point, which must open the figure with BeginFigure before
                // any LineTo can be issued.
                bool start = true;
                Point prevPoint = new Point();
                foreach (Point point in points)
                {
                    Point pointToDraw = new Point(Math.Round(point.X, 1), Math.Round(point.Y, 1));
                    // A point is skipped when its rounded coordinates equal the previous input
                    // point's raw coordinates; e.g. (1.04, 2) after (1, 2) rounds to (1, 2) and is
                    // dropped.
                    if (start || prevPoint.X != pointToDraw.X || prevPoint.Y != pointToDraw.Y)
                    {
                        if (start)
                        {
                            context.BeginFigure(pointToDraw, isFilled: true, isClosed: isClosed);
                            start = false;
                        }
                        // The first point is also passed to LineTo, giving a zero-length first
                        // segment at the figure start.
                        context.LineTo(pointToDraw, true, true);
                    }
                    prevPoint = point;
                }
            }

            // Freeze the geometry (make it unmodifiable) for additional performance benefits.
            geometry.FillRule = FillRule.EvenOdd;
            // FillRule has to be set before this call, because a frozen geometry rejects further
            // property changes.
            geometry.Freeze();

            return geometry;
        }

        /// <summary>
        /// Builds one PathFigure of cubic Béziers from points taken in groups: even indices are
        /// curve ends, the odd index between two ends is a control point, and the previous end
        /// doubles as the first control point. E.g. five points give StartPoint p0, then
        /// Bezier(p0,p1,p2) and Bezier(p2,p3,p4); with an even count the last point is never used.
        /// </summary>
        public static Geometry CreateInterpolatedGeometry(IList<Point> points, bool isClosed)
        {
            // Create a PathGeometry
            // http://msdn.microsoft.com/en-us/library/system.windows.media.pathgeometry%28v=VS.90%29.aspx
            PathGeometry geometry = new PathGeometry();

            // Create a PathFigureCollection and a PathFigure
            PathFigureCollection myPathFigureCollection = new PathFigureCollection();
            PathFigure myPathFigure = new PathFigure();
            myPathFigure.IsClosed = isClosed;

            // Add the PathFigure to the PathFigureCollection
            myPathFigureCollection.Add(myPathFigure);

            // Assign the PathFigureCollection to the Figures property of geometry
            geometry.Figures = myPathFigureCollection;

            // Stepping by two visits only even indices; index 2 is the first with two predecessors
            // to act as control points. An empty list leaves StartPoint at (0,0) with no segments.
            for (int index = 0; index < points.Count; index += 2)
            {
                Point p = points[index];
                if (index == 0)
                {
                    myPathFigure.StartPoint = p;
                }
                else if (index > 1)
                {
                    myPathFigure.Segments.Add(new BezierSegment(points[index - 2], points[index - 1], points[index], true));
                }
            }

            // Freeze the geometry (make it unmodifiable) for additional performance benefits.
            geometry.FillRule = FillRule.EvenOdd;
            geometry.Freeze();

            return geometry;
        }

        /// <summary>
        /// Draws a smooth open curve from points[1] to points[Count-2], using each span's outer
        /// neighbours for a cubic Y interpolation while X moves linearly along the span. The first
        /// and last points only steer the curve, and fewer than four points leave the geometry
        /// empty.
        /// </summary>
        public static Geometry CreateInterpolatedGeometry2(IList<Point> points)
        {
            StreamGeometry geometry = new StreamGeometry();
            using (StreamGeometryContext context = geometry.Open())
            {
                bool start = true;
                // Each pass covers the span from points[index-2] to points[index-1], with
                // points[index-3] and points[index] as the outer neighbours that CubicInterpolate
                // needs.
                for (int index = 3; index < points.Count; index++)
                {
                    Point p = points[index - 1];
                    if (start)
                    {
                        // The figure opens at points[1], the start of the first span; it is filled
                        // but not closed.
                        context.BeginFigure(points[index - 2], true, false);
                        start = false;
                    }

                    // t takes five values, about 0, 0.2, 0.4, 0.6 and 0.8 as summed in floating
                    // point; the span end is added separately below, so each span contributes six
                    // line points.
                    for (double t = 0; t < 1; t += 0.2)
                    {
                        double interpY = CubicInterpolate(points[index - 3].Y, points[index - 2].Y, points[index - 1].Y, points[index].Y, t);
                        // X is a straight blend of the span's two X values and only Y is curved;
                        // e.g. at t = 0.4 between X 10 and 20 the sample sits at X 14.
                        Point interpoint = new Point(points[index - 2].X + (t * (points[index - 1].X - points[index - 2].X)), interpY);
                        context.LineTo(interpoint, true, true);
                    }

                    // Ends each span exactly on points[index-1], which is also where the next span
                    // starts.
                    context.LineTo(p, true, true);

                }
            }

            // Freeze the geometry (make it unmodifiable) for additional performance benefits.
            geometry.FillRule = FillRule.EvenOdd;
            geometry.Freeze();

            return geometry;
        }

        /// <summary>
        /// This function interpolates using Hermite splines. http://en.wikipedia.org/wiki/Cubic_Hermite_spline
        /// </summary>
        public static double CubicInterpolate(double y0, double y1, double y2, double y3, double mu)
        {
            // Nested form of a cubic in mu that returns y1 at mu = 0 and y2 at mu = 1, with y0 and
            // y3 setting the slopes; e.g. (0, 0, 1, 1) at mu = 0.5 gives 0.25 × (1 + 0.5 × (3 −
            // 1)) = 0.5.
            return y1 + 0.5 * mu * (y2 - y0 + mu * (2.0 * y0 - 5.0 * y1 + 4.0 * y2 - y3 + mu * (3.0 * (y1 - y2) + y3 - y0)));
        }

        /// <summary>
        /// Catmull-Rom sample between p1 (t = 0) and p2 (t = 1), applying the same cubic as
        /// CubicInterpolate to X and Y separately; p0 and p3 only shape the tangents. Only X and Y
        /// are set on the returned point.
        /// </summary>
        public static StylusPoint CatmullRomInterpolate(StylusPoint p0, StylusPoint p1, StylusPoint p2, StylusPoint p3, float t)
        {
            StylusPoint point = new StylusPoint();
            float t2 = t * t;
            float t3 = t2 * t; /* t3 = t * t * t */
            point.X = 0.5 * ((2 * p1.X) + (-p0.X + p2.X) * t + (2 * p0.X - 5 * p1.X + 4 * p2.X - p3.X) * t2 + (-p0.X + 3 * p1.X - 3 * p2.X + p3.X) * t3);
            point.Y = 0.5 * ((2 * p1.Y) + (-p0.Y + p2.Y) * t + (2 * p0.Y - 5 * p1.Y + 4 * p2.Y - p3.Y) * t2 + (-p0.Y + 3 * p1.Y - 3 * p2.Y + p3.Y) * t3);

            return point;
        }

        /// <summary>
        /// Samples the Hermite-form cubic from pt1 to pt2 whose end tangents are T1 and T2 times
        /// the chords pt0→pt2 and pt1→pt3. The sample count is the Manhattan distance between pt1
        /// and pt2 divided by tolerance, so a smaller tolerance yields denser output.
        /// </summary>
        public static IList<Point> CanonicalSplineInterpolate(Point pt0, Point pt1, Point pt2, Point pt3, double T1, double T2, double tolerance)
        {
            IList<Point> points = new List<Point>();

            //pt0 is used for calculating T1 only
            //pt3 is used for calculating T2 only

            //Also, any or all of points pt0,pt1,pt2 and pt3 can have the same coordinates
            //T1 is the "tension of the spline at pt1
            //T2 is the "tension of the spline at pt2
            //in both cases, the greater the value of the tension, the sharper the bend of the curve passing through the given point.

            double T1PrimeX = T1 * (pt2.X - pt0.X);
            double T1PrimeY = T1 * (pt2.Y - pt0.Y);
            double T2PrimeX = T2 * (pt3.X - pt1.X);
            double T2PrimeY = T2 * (pt3.Y - pt1.Y);

            // Coefficients of x(t) = ax t³ + bx t² + cx t + dx, chosen so that x(0) = pt1.X, x(1)
            // = pt2.X, x'(0) = T1PrimeX and x'(1) = T2PrimeX; the Y set below mirrors them.
            double ax = T1PrimeX + T2PrimeX + (2 * pt1.X) - (2 * pt2.X);
            double bx = -(2 * T1PrimeX) - T2PrimeX - (3 * pt1.X) + (3 * pt2.X);
            double cx = T1PrimeX;
            double dx = pt1.X;

            double ay = T1PrimeY + T2PrimeY + (2 * pt1.Y) - (2 * pt2.Y);
            double by = -(2 * T1PrimeY) - T2PrimeY - (3 * pt1.Y) + (3 * pt2.Y);
            double cy = T1PrimeY;
            double dy = pt1.Y;

            // Truncated to int; e.g. pt1 (0,0), pt2 (3,4) and tolerance 1 give n = 7.
            int n = (int)((Math.Abs(pt1.X - pt2.X) + Math.Abs(pt1.Y - pt2.Y)) / tolerance);

            // i runs from 1 to n−1 with t = i/(n−1), so pt1 itself (t = 0) is left out and the
            // last point is pt2 (t = 1); with n = 7 this yields six points. An n of 1 or less
            // returns an empty list, and the division is never reached when n is 1.
            for (int i = 1; i < n; i++)
            {
                double t = (double)i / (double)(n - 1);

                double x = ax * t * t * t + bx * t * t + cx * t + dx;
                double y = ay * t * t * t + by * t * t + cy * t + dy;

                Point p = new Point(x, y);
                points.Add(p);
            }

            return points;
        }

        /// <summary>
        /// Wraps a geometry in a Path with round caps and joins when isClosed is true, or flat caps
        /// and bevel joins otherwise; stroke and fill are left unset.
        /// </summary>
        public static Path CreatePath(bool isClosed, Geometry geometry)
        {
            Path p = new Path();
            if (isClosed)
            {
                p.StrokeEndLineCap = PenLineCap.Round;
                p.StrokeStartLineCap = PenLineCap.Round;
                p.StrokeLineJoin = PenLineJoin.Round;
            }
            else
            {
                p.StrokeEndLineCap = PenLineCap.Flat;
                p.StrokeStartLineCap = PenLineCap.Flat;
                p.StrokeLineJoin = PenLineJoin.Bevel;
            }

            p.Data = geometry;

            return p;
        }

        /// <summary>
        /// Applies tip style, thickness and highlighter opacity to a shape's stroke: ellipse tips
        /// get round caps and joins, and any other tip gets flat caps and bevel joins.
        /// </summary>
        public static void SetLineStyle(LineStyleSelectedEventArgs args, Shape path)
        {
            if (args.TipStyle == StylusTip.Ellipse)
            {
                path.StrokeEndLineCap = PenLineCap.Round;
                path.StrokeStartLineCap = PenLineCap.Round;
                path.StrokeLineJoin = PenLineJoin.Round;
            }
            else
            {
                path.StrokeEndLineCap = PenLineCap.Flat;
                path.StrokeStartLineCap = PenLineCap.Flat;
                path.StrokeLineJoin = PenLineJoin.Bevel;
            }
            path.StrokeThickness = args.Thickness;

            // Highlighter mode keeps the current solid colour but sets its alpha to 100, using
            // yellow when there is no stroke, and widens the line by one. Alpha is set outright
            // rather than reduced, so applying it twice does not fade the colour further.
            if (args.IsHighlighter)
            {
                //HACK: not robust for non-solidcolorbrush colors like a gradient or something
                if (path.Stroke == null || path.Stroke is SolidColorBrush)
                {
                    Color currentColor = Color.FromArgb(255, 255, 255, 0);
                    if (path.Stroke != null) currentColor = (path.Stroke as SolidColorBrush).Color;
                    path.Stroke = new SolidColorBrush(Color.FromArgb(100, currentColor.R, currentColor.G, currentColor.B));
                }
                path.StrokeThickness = args.Thickness + 1;
            }
            else
            {
                // Normal mode restores full alpha on the current solid colour, or uses black when
                // no stroke exists; other brush types keep their brush in both modes.
                if (path.Stroke == null || path.Stroke is SolidColorBrush)
                {
                    Color currentColor = Color.FromArgb(255, 0, 0, 0);
                    if (path.Stroke != null) currentColor = (path.Stroke as SolidColorBrush).Color;
                    path.Stroke = new SolidColorBrush(Color.FromArgb(255, currentColor.R, currentColor.G, currentColor.B));
                }
            }
        }

        /// <summary>
        /// Finds where two geometries cross by widening each outline with a 1-unit pen,
        /// intersecting the resulting areas and flattening the overlap. Each separate figure of the
        /// overlap counts as one crossing and is reported as the centre of its bounding box.
        /// Geometries that never touch give an empty array.
        /// </summary>
        public static Point[] GetIntersectionPoints(Geometry g1, Geometry g2)
        {
            Geometry widerGeo1 = g1.GetWidenedPathGeometry(new Pen(Brushes.Black, 1));
            Geometry widerGeo2 = g2.GetWidenedPathGeometry(new Pen(Brushes.Black, 1));
            CombinedGeometry intersection = new CombinedGeometry(GeometryCombineMode.Intersect, widerGeo1, widerGeo2);

            //Find the intersection area of the two lines, returning the center of the island.
            PathGeometry intersections = intersection.GetFlattenedPathGeometry();

            Point[] pointarray = new Point[intersections.Figures.Count];
            for (int i = 0; i < intersections.Figures.Count; i++)
            {
                PathGeometry pathGeometry = new PathGeometry(new PathFigure[] { intersections.Figures[i] });
                Rect rect = pathGeometry.Bounds;
                pointarray[i] = new Point(rect.Left + (rect.Width / 2), rect.Top + (rect.Height / 2));
            }

            return pointarray;
        }

        /// <summary>
        /// Returns the signed angle in degrees, within −180..180, that the vector from center to
        /// dragPoint turns through when the drag offset is added. E.g. center (0,0), dragPoint
        /// (10,0) and drag (0,10) give vectors (10,0) and (10,10), so the result is 45.
        /// </summary>
        public static double GetRotateAngle(Point center, Point dragPoint, Vector drag)
        {
            //http://stackoverflow.com/questions/13854511/find-angle-of-rotation-when-rotating-an-object-using-mouse

            //First, we create two vectors. One for the current location of the drag point (d), and one for the location with the sum of the drag added (v1).
            //The vector between the two is the angle of rotation.
            Vector d = new Vector(dragPoint.X - center.X,
                        dragPoint.Y - center.Y);
            Vector v1 = Vector.Add(d, drag);

            Double angle = Vector.AngleBetween(d, v1);

            return angle;
        }

        /// <summary>
        /// Reads the rotation of an element's RenderTransform by mapping two points on the Y axis.
        /// Subtracting them cancels any translation and leaves the transformed (0,1) direction,
        /// whose angle from (0,1) is shifted into 0 up to 360. E.g. a 90° RotateTransform maps it
        /// to (−1,0) and returns 90; a null element returns 0.
        /// </summary>
        public static double GetAngleFrom(FrameworkElement e)
        {
            if (e == null) return 0;

            double angle = 0;
            Point p1 = e.RenderTransform.Transform(new Point(0, 1));
            Point p2 = e.RenderTransform.Transform(new Point(0, 2));
            Point pR = new Point(p2.X - p1.X, p2.Y - p1.Y);
            angle = Vector.AngleBetween(new Vector(0, 1), new Vector(pR.X, pR.Y));
            if (angle < 0) angle += 360;
            return angle;
        }

        /// <summary>
        /// Extension that picks a size in order of preference: ActualWidth and ActualHeight when
        /// both are positive, then explicit Width and Height when both are positive (NaN, as with
        /// auto sizing, fails the test), and otherwise the desired size after measuring with
        /// unlimited space. That last path calls Measure on the element, which updates its
        /// DesiredSize.
        /// </summary>
        public static Size GetSizeOf(this FrameworkElement e)
        {
            double w = 0, h = 0;
            if (!Double.IsNaN(e.ActualWidth) && e.ActualWidth > 0 && !Double.IsNaN(e.ActualHeight) && e.ActualHeight > 0)
            {
                w = e.ActualWidth;
                h = e.ActualHeight;
            }
            else if (e.Width > 0 && e.Height > 0)
            {
                w = e.Width;
                h = e.Height;
            }
            else
            {
                e.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                w = e.DesiredSize.Width;
                h = e.DesiredSize.Height;
            }
            return new Size(w, h);
        }

        /// <summary>
        /// Returns where the element's local origin lands under its RenderTransform; only that
        /// transform is consulted. For shapes the point is pulled back by half the stroke
        /// thickness, scaled by the transformed bounds of a unit square; e.g. thickness 4 under a
        /// 2× scale moves it by 4 in X and Y. A null element gives (0,0).
        /// </summary>
        public static Point GetPositionOf(FrameworkElement e)
        {
            if (e != null)
            {
                Point p = e.RenderTransform.Transform(new Point(0, 0));
                if (e is Shape)
                {
                    double strokeWidth = (e as Shape).StrokeThickness;
                    Rect tr = e.RenderTransform.TransformBounds(new Rect(0, 0, 1, 1));
                    p.X -= strokeWidth / 2 * tr.Width;
                    p.Y -= strokeWidth / 2 * tr.Height;
                }
                return p;
            }

            return new Point(0, 0);
        }

        /// <summary>
        /// Turns the 360-point outline from GetEllipsePointList into one ink Stroke; null is
        /// returned only if no points were produced.
        /// </summary>
        public static Stroke GetEllipsePointStrokes(Point center, double radiusX, double radiusY)
        {
            StylusPointCollection points = new StylusPointCollection();

            var allPoints = GetEllipsePointList(center, radiusX, radiusY);
            foreach (Point p in allPoints)
            {
                points.Add(new StylusPoint(p.X, p.Y));
            }

            if (points.Count > 0)
            {
                return new Stroke(points);
            }

            return null;
        }

        /// <summary>
        /// Returns 13 points for four cubic Bézier arcs around the ellipse: a start point followed
        /// by control, control and end triples, the layout a PolyBezierSegment uses. Indices 0 and
        /// 12 both sit at (center.X + radiusX, center.Y), 3 at the +Y extreme, 6 at the −X extreme
        /// and 9 at the −Y extreme; the others are offset from these along one axis by the radius
        /// times the fixed factor.
        /// </summary>
        public static Point[] GetEllipsePointList2(Point center, double radiusX, double radiusY)
        {
            // Taking absolute radii makes a negative radius draw the same ellipse.
            radiusX = Math.Abs(radiusX);
            radiusY = Math.Abs(radiusY);
            double _cpO = radiusX * 0.5522847498307935;
            Point[] _eps = new Point[13];
            _eps[0].X = _eps[1].X = _eps[11].X = _eps[12].X = center.X + radiusX;
            _eps[2].X = _eps[10].X = (center.X + _cpO);
            _eps[3].X = _eps[9].X = center.X;
            _eps[4].X = _eps[8].X = (center.X - _cpO);
            _eps[5].X = _eps[6].X = _eps[7].X = center.X - radiusX;

            _cpO = radiusY * 0.5522847498307935;

            _eps[2].Y = _eps[3].Y = _eps[4].Y = center.Y + radiusY;
            _eps[1].Y = _eps[5].Y = (center.Y + _cpO);
            _eps[0].Y = _eps[6].Y = _eps[12].Y = center.Y;
            _eps[7].Y = _eps[11].Y = (center.Y - _cpO);
            _eps[8].Y = _eps[9].Y = _eps[10].Y = center.Y - radiusY;

            return _eps;
        }

        /// <summary>
        /// Samples the ellipse once per degree, giving 360 points without repeating the first. X
        /// uses sine and Y cosine, so i = 0 lands at (cX + 0.5, cY + rH + 0.5) and i = 90 at (cX +
        /// rW + 0.5, cY + 0.5); every point carries the 0.5 offset in both axes.
        /// </summary>
        public static PointCollection GetEllipsePointList(Point center, double rW, double rH)
        {
            PointCollection points = new PointCollection();
            double cX = center.X, cY = center.Y;
            for (int i = 0; i < 360; i++)
            {
                Point p = new Point(cX + (rW * Math.Sin(i * (2 * Math.PI) / 360)) + .5, cY + (rH * Math.Cos(i * (2 * Math.PI) / 360)) + .5);
                points.Add(p);
            }

            return points;
        }

        /// <summary>
        /// Same as the two-argument overload with no transform.
        /// </summary>
        public static Stroke ConvertGeometryToStroke(Geometry pgeo)
        {
            return ConvertGeometryToStroke(pgeo, null);
        }

        /// <summary>
        /// Collects stroke points from a PathGeometry's polyline, line and Bézier segments, from a
        /// LineGeometry's two ends, or from an EllipseGeometry flattened at an absolute tolerance
        /// of 1. Other geometry types, and inputs that yield no points, return null. When trans is
        /// given, path and ellipse points are mapped through it.
        /// </summary>
        public static Stroke ConvertGeometryToStroke(Geometry pgeo, Transform trans)
        {
            StylusPointCollection points = new StylusPointCollection();
            if (pgeo is PathGeometry)
            {
                foreach (PathFigure pathFigure in (pgeo as PathGeometry).Figures)
                {
                    foreach (var pathSegment in pathFigure.Segments)
                    {
                        if (pathSegment is PolyLineSegment)
                        {
                            foreach (Point pt in (pathSegment as PolyLineSegment).Points)
                            {
                                Point p = pt;
                                if (trans != null) p = trans.Transform(p);
                                points.Add(new StylusPoint(p.X, p.Y));
                            }
                        }
                        else if (pathSegment is LineSegment)
                        {
                            //if segment is LineSegment                    
                            System.Windows.Point pt = (pathSegment as LineSegment).Point;
                            if (trans != null) pt = trans.Transform(pt);
                            points.Add(new StylusPoint(pt.X, pt.Y));
                        }
                        else if (pathSegment is BezierSegment)
                        {
                            // Both control points and the end point are added as plain stroke
                            // points, so the curve itself is not sampled.
                            var pt1 = pathSegment as BezierSegment;
                            Point b1 = pt1.Point1, b2 = pt1.Point2, b3 = pt1.Point3;
                            if (trans != null) { b1 = trans.Transform(b1); b2 = trans.Transform(b2); b3 = trans.Transform(b3); }
                            points.Add(new StylusPoint(b1.X, b1.Y));
                            points.Add(new StylusPoint(b2.X, b2.Y));
                            points.Add(new StylusPoint(b3.X, b3.Y));
                        }
                    }
                }
            }
            else if (pgeo is LineGeometry)
            {
                var geo = pgeo as LineGeometry;
                points.Add(new StylusPoint(geo.StartPoint.X, geo.StartPoint.Y));
                points.Add(new StylusPoint(geo.EndPoint.X, geo.EndPoint.Y));
            }
            else if (pgeo is EllipseGeometry)
            {
                Console.WriteLine("Ellipse geo:" + (pgeo as EllipseGeometry).RadiusX.ToString() + "x" + (pgeo as EllipseGeometry).RadiusY.ToString());
                // Flattening turns the ellipse into polyline figures; only the first segment of
                // the first figure is read, cast to PolyLineSegment.
                var figures = pgeo.GetFlattenedPathGeometry(1, ToleranceType.Absolute).Figures;
                var pathsegs = figures[0].Segments;
                var points2 = (pathsegs[0] as PolyLineSegment).Points;
                foreach (Point pt in points2)
                {
                    Point p = pt;
                    if (trans != null) p = trans.Transform(p);
                    points.Add(new StylusPoint(p.X, p.Y));
                }
            }


            if (points.Count > 0)
            {
                return new Stroke(points);
            }

            return null;
        }

        /// <summary>
        /// Copies the stroke's points into a list and builds an open geometry through
        /// CreateGeometry. With normalize, every point is shifted by the top-left of
        /// str.GetBounds(), which is returned in normPoint so a caller can place the geometry back;
        /// e.g. bounds at (50,20) turn (60,30) into (10,10). Without it normPoint stays (0,0).
        /// </summary>
        public static Geometry ConvertStrokeToGeometry(Stroke str, out IList<Point> points, bool normalize, out Point normPoint)
        {
            points = new List<Point>();
            normPoint = new Point();
            if (normalize)
            {
                Rect r = str.GetBounds();
                normPoint = new Point(r.X, r.Y);
            }
            foreach (StylusPoint pt in str.StylusPoints)
            {
                Point p = pt.ToPoint();
                points.Add(new Point(p.X - normPoint.X, p.Y - normPoint.Y));
            }

            return CreateGeometry(points);
        }

        /// <summary>
        /// Non-normalising overload; the offset is discarded.
        /// </summary>
        public static Geometry ConvertStrokeToGeometry(Stroke str, out IList<Point> points)
        {
            Point normPoint;
            return GeometryHelper.ConvertStrokeToGeometry(str, out points, false, out normPoint);
        }

        /// <summary>
        /// Returns only the geometry and discards the point list.
        /// </summary>
        public static Geometry ConvertStrokeToGeometry(Stroke str)
        {
            IList<Point> points = new List<Point>();
            return ConvertStrokeToGeometry(str, out points);
        }

        public static double GetDistance(Point p1, Point p2)
        {
            Vector v1 = new Vector(p2.X - p1.X, p2.Y - p1.Y);
            return v1.Length;
        }

        /// <summary>
        /// Returns the signed angle from v1 to the X axis, which is the negative of v1's own
        /// direction: (0,1) gives −90 and (0,−1) gives 90.
        /// </summary>
        public static double GetAngleFrom(Vector v1)
        {
            Vector v2 = new Vector(1, 0);
            double angle = Vector.AngleBetween(v1, v2);
            return angle;
        }

        /// <summary>
        /// Applies the standard 2D rotation matrix; e.g. 90° turns (1,0) into (0,1) up to rounding.
        /// Because WPF's Y axis points down, a positive angle turns clockwise on screen.
        /// </summary>
        public static Point RotateVector(double degrees, Vector v1)
        {
            double theta = ToRadians(degrees);
            double cs = Math.Cos(theta);
            double ss = Math.Sin(theta);
            return new Point((cs * v1.X) + (-ss * v1.Y), (ss * v1.X) + (cs * v1.Y));
        }

        /// <summary>
        /// Scales the fraction of a full turn by StaticHelper.Radian360.
        /// </summary>
        public static double ToRadians(double degrees)
        {
            //http://en.wikipedia.org/wiki/Radian
            double ret = (degrees / 360.0) * StaticHelper.Radian360;
            return ret;
        }

        /// <summary>
        /// Recovers X and Y scale from a MatrixTransform by undoing the rotation that GetAngleFrom
        /// reports, measuring the bounds of a unit square, then rotating back. Any other transform
        /// type, a null element, or Transform.Identity gives (1,1).
        /// </summary>
        public static Vector GetScaleFrom(FrameworkElement e)
        {
            if (e != null && e.RenderTransform != null && e.RenderTransform != Transform.Identity)
            {
                if (e.RenderTransform is MatrixTransform)
                {
                    //http://stackoverflow.com/questions/2999801/getting-scalex-and-scaley-from-a-matrixtransform-without-knowing-what-is-the-c
                    MatrixTransform mt = e.RenderTransform as MatrixTransform;
                    double a = GetAngleFrom(e);
                    //Rotate(-a)
                    Matrix mat = mt.Matrix;
                    // Assigning the rotated matrix changes the element's live RenderTransform
                    // until the rotate-back below restores it; the two rotations cancel because
                    // Rotate appends. E.g. a matrix that scales by (2,3) and then rotates 30°
                    // measures 2 by 3 once un-rotated.
                    mat.Rotate(-a);
                    mt.Matrix = mat;
                    Rect newRect = mt.TransformBounds(new Rect(0, 0, 1, 1));
                    mat.Rotate(a);
                    mt.Matrix = mat;
                    return new Vector(newRect.Width, newRect.Height);
                }
            }

            return new Vector(1, 1);
        }

        /// <summary>
        /// Bernstein form of a quadratic Bézier: t = 0 gives p0, t = 1 gives p2, and t = 0.5 gives
        /// 0.25·p0 + 0.5·p1 + 0.25·p2.
        /// </summary>
        public static StylusPoint QuadraticBezier(float t, StylusPoint p0, StylusPoint p1, StylusPoint p2)
        {
            double destX = Math.Pow(1 - t, 2) * p0.X + 2 * (1 - t) * t * p1.X + Math.Pow(t, 2) * p2.X;
            double destY = Math.Pow(1 - t, 2) * p0.Y + 2 * (1 - t) * t * p1.Y + Math.Pow(t, 2) * p2.Y;
            return new StylusPoint(destX, destY);
        }

        /// <summary>
        /// Cubic Bézier in power form: cx, bx and ax are the t, t² and t³ coefficients, chosen so
        /// that t = 0 gives p0 and t = 1 gives p0 + cx + bx + ax = p3. E.g. X values 0, 1, 2, 3
        /// give cx = 3, bx = 0 and ax = 0, a straight x = 3t.
        /// </summary>
        public static StylusPoint CubicBezier(float t, StylusPoint p0, StylusPoint p1, StylusPoint p2, StylusPoint p3)
        {
            var cx = 3.0 * (p1.X - p0.X);
            var bx = 3.0 * (p2.X - p1.X) - cx;
            var ax = p3.X - p0.X - cx - bx;
            var cy = 3.0 * (p1.Y - p0.Y);
            var by = 3.0 * (p2.Y - p1.Y) - cy;
            var ay = p3.Y - p0.Y - cy - by;
            var t2 = t * t;
            var t3 = t2 * t;
            double destX = ax * t3 + bx * t2 + cx * t + p0.X;
            double destY = ay * t3 + by * t2 + cy * t + p0.Y;
            return new StylusPoint(destX, destY);
        }
    }
}
