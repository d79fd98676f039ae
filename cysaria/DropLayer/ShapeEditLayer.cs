/*
 * Provides an overlay for reshaping a Polygon or an Ellipse by dragging handles. Activate wraps
 * EditedObject in a ShapeFigures display and places NThumb handles, mapped through the shape's
 * RenderTransform into the layer's space: one on each polygon vertex, or two on an ellipse at its
 * bottom centre and right middle. Dragging a handle moves the matching vertex or resizes the
 * ellipse through MovePoint and sums the motion in TotalChange. On release that sum is reported
 * through ControlPointChanged and reset. A mouse-up on the layer fades it out, normalizes an
 * edited polygon, raises ShapeEdited and clears the handles and shape fields.
 */
using System.Collections.Generic;

using System.Windows;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls;



using TELVAREN.WPF.Controls;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.WPF.Controls.Images;
using TELVAREN.WPF.Controls.Interfaces;
using TELVAREN.WPF.Controls.DropLayer;
using TELVAREN.WPF.Controls.Buttons;
using TELVAREN.QUATELOR.ScratchPad.Components;

namespace TELVAREN.QUATELOR.ScratchPad.DropLayer
{
    public delegate void ControlPointChangedEventHandler(object sender, ControlPointChangedEventArgs e);

    /// <summary>
    /// Describes one finished handle drag; PolyTarget or EllipseTarget is filled to match the
    /// shape's type, and Target holds the shape either way.
    /// </summary>
    public class ControlPointChangedEventArgs
    {
       public Polygon PolyTarget { get; set; }
       public Ellipse EllipseTarget { get; set; }
       /// <summary>
       /// Vertex index for a polygon; -1 when the target is an ellipse.
       /// </summary>
       public int PointIndex { get; set; }
       /// <summary>
       /// Sum of all drag steps in the gesture, not just the last step.
       /// </summary>
       public Point Delta { get; set; }
       public Shape Target { get; set; }

       public ControlPointChangedEventArgs(Shape target, int pointindex, Point delta)
       {
            if(target is Polygon)
            {
                PolyTarget = target as Polygon;
            }
            else if(target is Ellipse)
            {
                EllipseTarget = target as Ellipse;
            }

            Target = target;
            PointIndex = pointindex;
            Delta = delta;
       }
    }
    public class ShapeEditLayer : AbstractDropLayer, ICanIgnoreTransform
    {

        

        /// <summary>
        /// Maps each vertex handle to the index of the point it controls in PolyShape.Points;
        /// filled only for polygons.
        /// </summary>
        private IDictionary<NThumb, int> ThumbControlPointDic;
        private Polygon PolyShape;
        /// <summary>
        /// Transformed start position of each vertex, in the same order as the points.
        /// </summary>
        private IList<Point> PolyStartPoints;
        private Size EllipseStartSize;
        private ShapeFigures ShapeFig;
        private Ellipse EllipseShape;
        private NThumb HorizontalThumb;
        private NThumb VerticalThumb;
        /// <summary>
        /// Accumulated drag offset since the last DragCompleted; reset to zero once it is reported.
        /// </summary>
        private Point TotalChange;
        public event ControlPointChangedEventHandler ControlPointChanged;

        public event DropLayerEventHandler ShapeEdited;

        public FrameworkElement EditedObject { get; set; }

        public bool IsTransformAllowed { get; set; }

        public ShapeEditLayer() : base()
        {
            this.IsTransformAllowed = false;
            // Any mouse-up reaching the layer ends the edit and commits the changes through
            // DeActivate.
            this.MouseUp += ShapeEditLayer_MouseUp;
        }

        private void ShapeEditLayer_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.DeActivate();
        }

        /// <summary>
        /// EditedObject must be set before this is called, and for an ellipse already laid out,
        /// since its handle positions use ActualWidth, ActualHeight and the current
        /// RenderTransform.
        /// </summary>
        public override void Activate()
        {
            if (this.EditedObject != null)
            {
                this.ShapeFig = new ShapeFigures(this.EditedObject);

                // Only ellipses get the full figure display; other shapes show just text.
                if (!(this.EditedObject is Ellipse))
                {
                    ShapeFig.ShowJustText = true;
                    
                }
                this.ShapeFig.Update();
                this.Children.Add(this.ShapeFig);
                this.ShapeFig.CurrentElement.RenderTransform.TransformBounds(new Rect(0, 0, 1, 1));

                

                if (this.EditedObject is Polygon)
                {

                    this.ThumbControlPointDic = new Dictionary<NThumb, int>();
                    PolyStartPoints = new List<Point>();
                    this.PolyShape = this.EditedObject as Polygon;
                    PointCollection points = this.PolyShape.Points;
                    int index = 0;
                    // Each handle's top-left is placed half its size before the vertex so it sits
                    // centred on it: vertex (10,20) under a translation of (100,50) with a
                    // 10-by-10 handle lands at (105,65).
                    foreach (Point p in points)
                    {
                        NThumb thumb = this.CreateThumb();
                        Point relativePoint = p;
                        relativePoint = this.PolyShape.RenderTransform.Transform(relativePoint);

                        TransformHelper.Transform(
                            thumb,
                            relativePoint.X - thumb.Width / 2,
                            relativePoint.Y - thumb.Height / 2);

                        this.ThumbControlPointDic.Add(thumb, index);
                        PolyStartPoints.Add(relativePoint);
                        this.Children.Add(thumb);
                        index++;
                    }


                }
                else if (this.EditedObject is Ellipse)
                {
                    // Bottom centre of the ellipse in layer space; this handle changes the height.
                    Point vertical = this.EditedObject.RenderTransform.Transform(new Point(this.EditedObject.ActualWidth / 2, this.EditedObject.ActualHeight));

                    // Both handles are rotated by the shape's angle so they line up with its
                    // rotated axes.
                    double angle = GeometryHelper.GetAngleFrom(this.EditedObject);
                    NThumb v_thumb = this.CreateThumb();
                    TransformHelper.Transform(
                        v_thumb,
                        vertical.X - v_thumb.Width / 2,
                        vertical.Y - v_thumb.Height / 2,
                        angle);

                    // Right middle of the ellipse; this handle changes the width.
                    Point horizon = this.EditedObject.RenderTransform.Transform(new Point(this.EditedObject.ActualWidth, this.EditedObject.ActualHeight / 2));
                    NThumb h_thumb = this.CreateThumb();
                    TransformHelper.Transform(
                        h_thumb,
                        horizon.X - h_thumb.Width / 2,
                        horizon.Y - h_thumb.Height / 2,
                        angle);

                    this.Children.Add(v_thumb);
                    this.Children.Add(h_thumb);

                    this.VerticalThumb = v_thumb;
                    this.HorizontalThumb = h_thumb;

                    this.EllipseShape = this.EditedObject as Ellipse;
                    this.EllipseStartSize = new Size(EllipseShape.Width, EllipseShape.Height);
                }
            }

            
            // Base activation runs only after the handles are in place, then the layer fades in.
            base.Activate();            
            AnimationHelper.AppearSmoothly(this);


        }

        private NThumb CreateThumb()
        {
            // Top-left alignment makes each TransformHelper offset count from the layer's origin,
            // which the centring arithmetic in Activate relies on.
            NThumb thumb = new NThumb
            {
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Left
            };

            thumb.DragDelta += controlThumb_DragDelta;
            thumb.DragCompleted += controlThumb_DragCompleted;

            return thumb;
        }

        /// <summary>
        /// Ends one drag by reporting the accumulated change for the dragged handle, then resetting
        /// it.
        /// </summary>
        private void controlThumb_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            Shape target = null;
            if (this.PolyShape != null)
            {
                target = this.PolyShape;
            }
            // If both shape fields were set, the ellipse is reported, because it is checked
            // second.
            if (this.EllipseShape != null)
            {
                // Stores the ellipse's resized outline as a flattened path and flags the ellipse
                // as edited through attached properties.
                UIElementProperties.SetEllipseGeometry(EllipseShape, this.EllipseShape.RenderedGeometry.GetFlattenedPathGeometry());
                UIElementProperties.SetIsEditedElement(EllipseShape, true);
                target = this.EllipseShape;
            }

            if (target != null)
            {
                int ind = -1;
                if (target is Polygon)
                {
                    // The sender is a vertex handle, so its index comes from the map.
                    ind = this.ThumbControlPointDic[sender as NThumb];
                }

                ControlPointChanged?.Invoke(this, new ControlPointChangedEventArgs(target, ind, this.TotalChange));

                this.TotalChange = new Point(0, 0);
            }
        }

        /// <summary>
        /// Runs for every mouse step of a handle drag; the branch taken depends on which shape
        /// field Activate set.
        /// </summary>
        private void controlThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            if ((this.PolyShape != null) && this.ThumbControlPointDic.ContainsKey(sender as NThumb))
            {                
                int pointIndex = this.ThumbControlPointDic[sender as NThumb];
                // The handle is moved by the same delta so it stays under the pointer, while
                // MovePoint converts that delta into the polygon's local units.
                MovePoint(this.PolyShape, pointIndex, new Point(e.HorizontalChange, e.VerticalChange));
                
                TransformHelper.Transform(sender as FrameworkElement, e.HorizontalChange, e.VerticalChange);
                this.ShapeFig.Update();
                this.TotalChange = new Point(this.TotalChange.X + e.HorizontalChange, this.TotalChange.Y + e.VerticalChange);
            }
            else if (this.EllipseShape != null)
            {
                Vector vec = new Vector(e.HorizontalChange, e.VerticalChange);
                Vector scale = GeometryHelper.GetScaleFrom(EllipseShape);

                // Keeps the width from going negative: if the drag would take it below zero, vec.X
                // is reset so the new width is exactly 5 local units. E.g. width 40, scale 2, drag
                // -100: 40-50 is -10, so vec.X becomes (-40+5)*2 = -70 and the width ends at 40-35
                // = 5.
                if ((this.EllipseShape.Width + (vec.X / scale.X) < 0))
                {
                    vec.X = (-this.EllipseShape.Width + 5) * scale.X;
                }

                if ((this.EllipseShape.Height + (vec.Y / scale.Y) < 0))
                {
                    vec.Y = (-this.EllipseShape.Height + 5) * scale.Y;
                }

                // Each handle changes only its own axis: the right handle ignores vertical motion
                // and the bottom handle ignores horizontal motion.
                if (sender == this.HorizontalThumb)
                {
                    vec.Y = 0;
                }

                if (sender == this.VerticalThumb)
                {
                    vec.X = 0;
                }

                // Resizing leaves the shape's top-left where it is, so the middle of the dragged
                // edge moves half as far and the other handle is moved by half the step. E.g. a
                // 10-unit widening moves the right handle 10 and the bottom-centre handle 5.
                double halfVerticalMultiplier = 1;
                double halfHorizontalMultiplier = 1;

                if (sender == this.HorizontalThumb)
                {
                    halfHorizontalMultiplier = 0.5;
                }
                if (sender == this.VerticalThumb)
                {
                    halfVerticalMultiplier = 0.5;
                }

                // The step is rotated by the shape's angle before moving the handles, while
                // MovePoint below gets the unrotated vec.
                Point t = GeometryHelper.RotateVector(GeometryHelper.GetAngleFrom(this.EllipseShape), vec);

                TransformHelper.Transform(this.HorizontalThumb, t.X * halfVerticalMultiplier, t.Y * halfVerticalMultiplier);
                TransformHelper.Transform(this.VerticalThumb, t.X * halfHorizontalMultiplier, t.Y * halfHorizontalMultiplier);

                // The index is ignored for ellipses.
                MovePoint(this.EllipseShape, 0, new Point(vec.X, vec.Y));

                this.TotalChange = new Point(this.TotalChange.X + vec.X, this.TotalChange.Y + vec.Y);
                this.ShapeFig.Update();
            }
        }

        /// <summary>
        /// Same effect as a mouse-up on the layer: fade out and commit.
        /// </summary>
        private void closebtn_Click(object sender, RoutedEventArgs e)
        {
            this.DeActivate();
        }

        /// <summary>
        /// Applies a drag delta given in the layer's coordinates to a shape in its own local units.
        /// </summary>
        public static void MovePoint(Shape shape, int index, Point diff)
        {

            if (shape is Polygon)
            {
                Polygon polyShape = shape as Polygon;
                // Inverse-transforming the delta as a point also applies the inverse translation;
                // subtracting the inverse image of the origin removes it, leaving only rotation
                // and scale. E.g. translate (100,50) with scale 2: (10,4) maps to (-45,-23) and
                // the origin to (-50,-25), giving (5,2).
                diff = shape.RenderTransform.Inverse.Transform(diff);
                diff = new Point(diff.X - shape.RenderTransform.Inverse.Transform(new Point(0, 0)).X, diff.Y - shape.RenderTransform.Inverse.Transform(new Point(0, 0)).Y);

                // Replacing one point by index keeps the handle map's indices valid.
                polyShape.Points[index] = new Point(polyShape.Points[index].X + diff.X, polyShape.Points[index].Y + diff.Y);
            }

            else if (shape is Ellipse)
            {
                Ellipse ellipseShape = shape as Ellipse;

                // Dividing by the scale turns layer units into local size: with scale 2 a 10-unit
                // drag adds 5 to the width. No lower bound is applied here; DragDelta does the
                // clamping.
                Vector scale = GeometryHelper.GetScaleFrom(ellipseShape);



                ellipseShape.Width = ellipseShape.Width + (diff.X / scale.X);
                ellipseShape.Height = ellipseShape.Height + (diff.Y / scale.Y);
            }
        }

        /// <summary>
        /// Shifts the points so the smallest X and Y become 0, then moves the shape by that offset
        /// mapped through its RenderTransform. E.g. points (10,20) and (30,5) become (0,15) and
        /// (20,0), and under a plain translation the shape is moved by (10,5).
        /// </summary>
        public static void NormalizePolygon(Polygon polyShape)
        {
            if (polyShape != null)
            {
                if (polyShape.Points.Count > 0)
                {
                    double minX = polyShape.Points[0].X;
                    double minY = polyShape.Points[0].Y;

                    foreach (Point p in polyShape.Points)
                    {
                        if (p.X < minX)
                            minX = p.X;
                        if (p.Y < minY)
                            minY = p.Y;
                    }

                    // A polygon whose minimum is already at the origin is left untouched.
                    if (minX != 0 || minY != 0)
                    {
                        for (int i = 0; i < polyShape.Points.Count; i++)
                        {
                            polyShape.Points[i] = new Point(polyShape.Points[i].X - minX, polyShape.Points[i].Y - minY);
                        }
                        Point rstart = polyShape.RenderTransform.Transform(new Point(minX, minY));
                        // Subtracting the transformed origin drops the translation part, so only
                        // the mapped offset is applied.
                        Point rbase = polyShape.RenderTransform.Transform(new Point(0, 0));
                        rstart = new Point(rstart.X - rbase.X, rstart.Y - rbase.Y);
                        TransformHelper.Transform(polyShape, rstart.X, rstart.Y);
                    }
                }

            }
        }

        /// <summary>
        /// All teardown runs in the fade-out callback, so the shape is normalized, reported and
        /// released only after the animation ends.
        /// </summary>
        public override void DeActivate()
        {
            AnimationHelper.DisappearSmoothly(this, (sender, e) =>
            {
                if (this.PolyShape != null)
                {
                    NormalizePolygon(this.PolyShape);

                    ShapeEdited?.Invoke(this, new DropLayerEventArgs(this.PolyShape));

                    // Clearing the shape fields lets a later Activate start with no leftover
                    // target.
                    this.PolyShape = null;
                }

                if (this.EllipseShape != null)
                {
                    ShapeEdited?.Invoke(this, new DropLayerEventArgs(this.EllipseShape));

                    this.EllipseShape = null;
                }

                if (this.PolyStartPoints != null)
                {
                    this.PolyStartPoints.Clear();
                }
                // Removes the figure display and all handles.
                this.Children.Clear();
                base.DeActivate();

            });

        }
    }
}
