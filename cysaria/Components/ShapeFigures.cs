/*
 * Builds measurement overlays for one Polygon or one Ellipse. On its first call, Update creates a
 * MeasureLine and a MeasureAngle per polygon vertex, or two MeasureLines for an ellipse. Each call
 * then recomputes them from the shape's geometry mapped through its RenderTransform. The overlays
 * go into the private grid only while it is empty. ExtractLines detaches them and hands them to
 * the caller. CurrentElement returns the polygon if set, otherwise the ellipse.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TELVAREN.WPF.Controls.Interfaces;
using System.Windows.Shapes;
using TELVAREN.WPF.Controls.Dialogs;

namespace TELVAREN.QUATELOR.ScratchPad.Components
{
    public partial class ShapeFigures : UserControl, ICanIgnoreTransform
    {        
        public bool IsTransformAllowed { get; set; }

        Polygon PolShape;
        Ellipse EllipseShape;
        Grid MainGrid;
        /// <summary>
        /// For a polygon this holds a MeasureLine then a MeasureAngle per vertex, in vertex order;
        /// for an ellipse, the radius to the bottom and then to the right.
        /// </summary>
        IList<FrameworkElement> Lines;
        bool _ShowJustText = false;
        /// <summary>
        /// Pushes the value to existing MeasureLines; lines created later read it when they are
        /// made.
        /// </summary>
        public bool ShowJustText
        {
            get
            {
                return _ShowJustText;
            }
            set
            {
                _ShowJustText = value;
                foreach(FrameworkElement o in Lines)
                {
                    if (o is MeasureLine line)
                    {
                        line.ShowJustText = value;
                    }
                }
            }
        }
        
        public FrameworkElement CurrentElement
        {
            get
            {
                if (PolShape != null) { return PolShape; }
                else if (EllipseShape != null) { return EllipseShape; }
                else { return null; }
            }
        }
        /// <summary>
        /// Every public constructor chains here, so Lines and MainGrid always exist before any
        /// shape is assigned.
        /// </summary>
        private ShapeFigures()
        {
            Lines = new List<FrameworkElement>();
            MainGrid = new Grid();
            Content = MainGrid;            
            IsTransformAllowed = false;
        }

        public ShapeFigures(Polygon e) : this()
        {
            PolShape = e;
        }
        public ShapeFigures(Ellipse e) : this()
        {
            EllipseShape = e;
        }
        /// <summary>
        /// An element that is neither a Polygon nor an Ellipse leaves both fields null; Update then
        /// only does the grid step, and CurrentElement is null.
        /// </summary>
        public ShapeFigures(FrameworkElement e) : this()
        {
            if(e is Polygon)
            {
                PolShape = e as Polygon;
            }else if(e is Ellipse)
            {
                EllipseShape = e as Ellipse;
            }            
        }

        public void Update()
        {
            #region Polygon
            if (PolShape != null)
            {
                PolShape.RenderTransform.TransformBounds(new Rect(0, 0, 1, 1));
                if (PolShape.Points.Count > 0)
                {
                    // the Points are in Wpf Coordinates
                    if (Lines.Count == 0)
                    {
                        // Overlays are created once, sized to the point count at the first Update.
                        for (int i = 0; i < PolShape.Points.Count; i++)
                        {
                            
                            MeasureLine ml = new MeasureLine();
                            MeasureAngle ma = new MeasureAngle();
                            ml.Offset = -20;
                            ml.ShowJustText = ShowJustText;
                            Lines.Add(ml);
                            Lines.Add(ma);

                            // Edge labels other than the first and last are made transparent
                            // unless only text is shown; a triangle keeps edges 0 and 2 visible
                            // and hides edge 1.
                            if (i != 0 && i != PolShape.Points.Count - 1)
                            {
                                if (!ShowJustText)
                                {
                                    ml.Opacity = 0;
                                }                                
                            }
                        }
                    }
                    // A single-point polygon yields just two entries and is skipped.
                    if (Lines.Count > 2)
                    {
                        // i1 walks Lines alongside the vertices; the type checks keep it on the
                        // line-then-angle pairs.
                        var i1 = 0;
                        for (int i = 0; i < PolShape.Points.Count; i++)
                        {
                            var a = i;
                            var b = i + 1;
                            // The last edge wraps to point 0 to close the outline; with 4 points
                            // the edges are 0-1, 1-2, 2-3 and 3-0.
                            if (i == PolShape.Points.Count - 1) { b = 0; }

                            if (Lines[i1] is MeasureLine)
                            {
                                var x = PolShape.RenderTransform.Transform(PolShape.Points[a]);
                                var y = PolShape.RenderTransform.Transform(PolShape.Points[b]);
                                (Lines[i1] as MeasureLine).UpdateFig(x, y);
                                i1++;
                            }

                            if (Lines[i1] is MeasureAngle)
                            {
                                // The angle at vertex a lies between the next point b and the
                                // previous point z; for vertex 0, z wraps to the last point.
                                var z = i - 1;
                                if (z < 0) { z = PolShape.Points.Count - 1; }
                                (Lines[i1] as MeasureAngle).UpdateFig(PolShape.RenderTransform.Transform(PolShape.Points[a]),
                                    PolShape.RenderTransform.Transform(PolShape.Points[b]),
                                    PolShape.RenderTransform.Transform(PolShape.Points[z]));
                                i1++;
                            }
                        }
                    }
                }
            }
            #endregion

            #region Circle
            else if (EllipseShape != null)
            {
                EllipseShape.RenderTransform.TransformBounds(new Rect(0, 0, 1, 1));
                MeasureLine LRadius;
                MeasureLine UDRadius;
                if (Lines.Count == 0)
                {
                    LRadius = new MeasureLine();
                    UDRadius = new MeasureLine();
                    Lines.Add(LRadius);
                    Lines.Add(UDRadius);
                }else
                {
                    LRadius = Lines[0] as MeasureLine;
                    UDRadius = Lines[1] as MeasureLine;
                }
                // Centre, bottom middle and right middle of the ellipse's layout box, mapped
                // through its RenderTransform, give the two radius endpoints.
                Point center = EllipseShape.RenderTransform.Transform(new Point(EllipseShape.ActualWidth / 2, EllipseShape.ActualHeight / 2));
                Point bPoint = EllipseShape.RenderTransform.Transform(new Point(EllipseShape.ActualWidth / 2, EllipseShape.ActualHeight));
                Point rPoint = EllipseShape.RenderTransform.Transform(new Point(EllipseShape.ActualWidth, EllipseShape.ActualHeight / 2));
                LRadius.UpdateFig(center, bPoint);
                UDRadius.UpdateFig(center,rPoint);
            }
            #endregion

            // Children are added only while the grid is empty; after ExtractLines empties it, the
            // next Update adds the same Lines again.
            if (MainGrid.Children.Count == 0)
            {
                foreach (FrameworkElement l in Lines)
                {
                    MainGrid.Children.Add(l);
                }                
            }

            
        }

        public IList<FrameworkElement> ExtractLines()
        {
            IList<FrameworkElement> toReturn = new List<FrameworkElement>();
            
            // Iterates a snapshot of Lines; Lines itself is not cleared and still refers to the
            // returned elements.
            foreach (var item in Lines.ToList())
            {
                MainGrid.Children.Remove(item);
                toReturn.Add(item);
            }
            return toReturn;
        }                
    }
}
