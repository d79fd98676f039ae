using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TELVAREN.WPF.Controls
{
    public partial class CircularProgressBar : UserControl
    {
        private int Maximum;

        public CircularProgressBar()
        {
            InitializeComponent();
        }

        public void ResetLoader(int max, string msg)
        {
            Maximum = max;
            MessageText.Text = msg;
            UpdateProgress(0);
        }

        public void UpdateProgress(int value)
        {
            double part = Maximum > 0 ? Math.Min(1.0, Math.Max(0.0, (double)value / Maximum)) : 0;
            PercentText.Text = (int)(part * 100) + " %";

            double r = 36;
            Point center = new Point(40, 40);
            if (part >= 1.0)
            {
                Arc.Data = new EllipseGeometry(center, r, r);
                return;
            }

            double angle = part * 2 * Math.PI;
            Point start = new Point(center.X, center.Y - r);
            Point end = new Point(center.X + r * Math.Sin(angle), center.Y - r * Math.Cos(angle));
            PathFigure figure = new PathFigure { StartPoint = start };
            figure.Segments.Add(new ArcSegment(end, new Size(r, r), 0, angle > Math.PI, SweepDirection.Clockwise, true));
            PathGeometry geo = new PathGeometry();
            geo.Figures.Add(figure);
            Arc.Data = geo;
        }
    }
}
