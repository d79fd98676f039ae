/*
 * A Shape base that turns a line figure into geometry with arrow heads at its start, its end or
 * both, as chosen by ArrowEnds. Subclasses clear pathgeo, fill pathfigLine and polysegLine, add
 * the line figure, and then call this DefiningGeometry, which appends one head figure per selected
 * end. The head figures and segments are created once and reused on every pass.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace TELVAREN.WPF.Controls.Arrow
{
    /// <summary>
    /// Line shape with arrow heads at its ends (after Charles Petzold's ArrowLineBase)
    /// </summary>
    public abstract class ArrowLineBase : Shape
    {
        protected PathGeometry pathgeo;
        protected PathFigure pathfigLine;
        protected PolyLineSegment polysegLine;

        private PathFigure pathfigHead1;
        private PolyLineSegment polysegHead1;
        private PathFigure pathfigHead2;
        private PolyLineSegment polysegHead2;

        /// <summary>
        /// The head opens 45 degrees in all, so each side lies 22.5 degrees off the line and is 12
        /// units long.
        /// </summary>
        private const double ArrowAngle = 45;
        private const double ArrowLength = 12;

        public static readonly DependencyProperty ArrowEndsProperty =
            DependencyProperty.Register("ArrowEnds", typeof(ArrowEnds), typeof(ArrowLineBase),
                new FrameworkPropertyMetadata(ArrowEnds.End, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public ArrowEnds ArrowEnds
        {
            set { SetValue(ArrowEndsProperty, value); }
            get { return (ArrowEnds)GetValue(ArrowEndsProperty); }
        }

        public ArrowLineBase()
        {
            pathgeo = new PathGeometry();

            pathfigLine = new PathFigure();
            polysegLine = new PolyLineSegment();
            pathfigLine.Segments.Add(polysegLine);

            pathfigHead1 = new PathFigure();
            polysegHead1 = new PolyLineSegment();
            pathfigHead1.Segments.Add(polysegHead1);

            pathfigHead2 = new PathFigure();
            polysegHead2 = new PolyLineSegment();
            pathfigHead2.Segments.Add(polysegHead2);
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                int count = polysegLine.Points.Count;

                // Without points there is no segment to orient a head by.
                if (count > 0)
                {
                    if ((ArrowEnds & ArrowEnds.Start) == ArrowEnds.Start)
                    {
                        Point pt1 = pathfigLine.StartPoint;
                        Point pt2 = polysegLine.Points[0];
                        // The start head points back along the first segment, with its tip at
                        // StartPoint.
                        pathgeo.Figures.Add(CalculateArrow(pathfigHead1, polysegHead1, pt2, pt1));
                    }

                    if ((ArrowEnds & ArrowEnds.End) == ArrowEnds.End)
                    {
                        // The end head follows the last segment; with only one point, that segment
                        // begins at StartPoint.
                        Point pt1 = count == 1 ? pathfigLine.StartPoint : polysegLine.Points[count - 2];
                        Point pt2 = polysegLine.Points[count - 1];
                        pathgeo.Figures.Add(CalculateArrow(pathfigHead2, polysegHead2, pt1, pt2));
                    }
                }
                return pathgeo;
            }
        }

        private PathFigure CalculateArrow(PathFigure pathfig, PolyLineSegment polyseg, Point pt1, Point pt2)
        {
            Matrix matx = new Matrix();
            // A unit vector from the tip back toward pt1, scaled to the head length: pt1 (0,0) and
            // pt2 (100,0) give (-12,0).
            Vector vect = pt1 - pt2;
            vect.Normalize();
            vect *= ArrowLength;

            polyseg.Points.Clear();
            // Rotating by +22.5 and then by -45 degrees places the two sides on either side of the
            // line: (-12,0) becomes about (-11.09,-4.59) and then (-11.09,4.59).
            matx.Rotate(ArrowAngle / 2);
            // The figure runs from one side to the tip and on to the other side, forming an open
            // V.
            pathfig.StartPoint = pt2 + vect * matx;
            polyseg.Points.Add(pt2);

            matx.Rotate(-ArrowAngle);
            polyseg.Points.Add(pt2 + vect * matx);

            return pathfig;
        }
    }
}
