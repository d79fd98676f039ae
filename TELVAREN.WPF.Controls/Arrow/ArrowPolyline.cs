/*
 * Draws a polyline through Points with arrow heads added by the base class. The first point
 * becomes the figure's start and the rest form its segment.
 */
using System.Windows;
using System.Windows.Media;

namespace TELVAREN.WPF.Controls.Arrow
{
    /// <summary>
    /// Polyline with arrow heads
    /// </summary>
    public class ArrowPolyline : ArrowLineBase
    {
        public static readonly DependencyProperty PointsProperty =
            DependencyProperty.Register("Points", typeof(PointCollection), typeof(ArrowPolyline),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public PointCollection Points
        {
            set { SetValue(PointsProperty, value); }
            get { return (PointCollection)GetValue(PointsProperty); }
        }

        // Set once the arrow has been drawn to its end
        public bool IsArrowRendered { get; set; }

        public ArrowPolyline()
        {
            // Each instance gets its own collection, because the registered default is null and
            // Points.Count is read when drawing.
            Points = new PointCollection();
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                pathgeo.Figures.Clear();

                if (Points.Count > 0)
                {
                    pathfigLine.StartPoint = Points[0];
                    polysegLine.Points.Clear();

                    // The points after the first become the segment, so two points give the base a
                    // count of 1.
                    for (int i = 1; i < Points.Count; i++)
                        polysegLine.Points.Add(Points[i]);

                    pathgeo.Figures.Add(pathfigLine);
                }

                return base.DefiningGeometry;
            }
        }
    }
}
