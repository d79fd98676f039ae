/*
 * Draws one straight segment from (X1,Y1) to (X2,Y2) with arrow heads added by the base class.
 * Each coordinate is a dependency property that triggers a re-measure. DefiningGeometry rebuilds
 * the shared line figure from the coordinates, and the base then appends the heads.
 */
using System.Windows;
using System.Windows.Media;

namespace TELVAREN.WPF.Controls.Arrow
{
    /// <summary>
    /// Straight line with arrow heads
    /// </summary>
    public class ArrowLine : ArrowLineBase
    {
        /// <summary>
        /// AffectsMeasure makes a changed coordinate re-measure the shape, which rebuilds its
        /// geometry.
        /// </summary>
        public static readonly DependencyProperty X1Property =
            DependencyProperty.Register("X1", typeof(double), typeof(ArrowLine),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public double X1
        {
            set { SetValue(X1Property, value); }
            get { return (double)GetValue(X1Property); }
        }

        public static readonly DependencyProperty Y1Property =
            DependencyProperty.Register("Y1", typeof(double), typeof(ArrowLine),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public double Y1
        {
            set { SetValue(Y1Property, value); }
            get { return (double)GetValue(Y1Property); }
        }

        public static readonly DependencyProperty X2Property =
            DependencyProperty.Register("X2", typeof(double), typeof(ArrowLine),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public double X2
        {
            set { SetValue(X2Property, value); }
            get { return (double)GetValue(X2Property); }
        }

        public static readonly DependencyProperty Y2Property =
            DependencyProperty.Register("Y2", typeof(double), typeof(ArrowLine),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public double Y2
        {
            set { SetValue(Y2Property, value); }
            get { return (double)GetValue(Y2Property); }
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                // The same PathGeometry is reused on every pass, so it is cleared first; otherwise
                // old lines and heads would pile up.
                pathgeo.Figures.Clear();
                pathfigLine.StartPoint = new Point(X1, Y1);
                polysegLine.Points.Clear();
                // The segment holds only the end point, so the base sees a count of 1 and uses
                // StartPoint as the point before the end.
                polysegLine.Points.Add(new Point(X2, Y2));
                pathgeo.Figures.Add(pathfigLine);

                return base.DefiningGeometry;
            }
        }
    }
}
