/*
 * Displays an angle label at a polygon vertex. UpdateFig measures the angle at start between the
 * edges to p1 and p2, writes it in degrees with one decimal, and moves the control so the text
 * sits inside that angle.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TELVAREN.WPF.Controls.Helpers;

namespace TELVAREN.QUATELOR.ScratchPad.Components
{
    /// <summary>
    /// Interaction logic for MeasureAngle.xaml
    /// </summary>
    public partial class MeasureAngle : UserControl
    {
        public MeasureAngle()
        {
            this.InitializeComponent();
        }

        public void UpdateFig(Point start, Point p1, Point p2) {
            
            var p1vec = new Vector(start.X - p1.X, start.Y - p1.Y);
            var p2vec = new Vector(start.X - p2.X, start.Y - p2.Y);
            var angle = Vector.AngleBetween(p1vec, p2vec);
            // AngleBetween returns a signed angle; adding 360 maps negatives onto 0–360, so -90
            // becomes 270.
            if (angle < 0) { angle += 360; }

            MeasureText.Text = Math.Round(angle, 1).ToString().Replace(',', '.') + "°";
            Vector v = Vector.Add(p1vec, p2vec);
            // Edges pointing exactly opposite sum to a zero vector with no direction, so the text
            // is updated but the position is kept.
            if (v.Length == 0) { return; }
            // Both edge vectors point from the neighbours toward start, so the negative factor
            // places the label 34 units from the vertex inside the angle.
            var factor = -34 / v.Length;

            // Measuring with unlimited space fills DesiredSize, which is used to centre the text
            // on the computed point.
            MeasureText.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            this.Margin = new System.Windows.Thickness(
                start.X + factor * v.X - MeasureText.DesiredSize.Width / 2,
                start.Y + factor * v.Y - MeasureText.DesiredSize.Height / 2,
                0, 0);
        }
    }
}
