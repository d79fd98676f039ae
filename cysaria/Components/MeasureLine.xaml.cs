/*
 * Draws a dimension line with end ticks and a centimetre label. UpdateFig(start, end) shifts the
 * segment sideways by Offset, draws short perpendicular ticks at both ends and places the text
 * near the midpoint. The single-length overload only sets the label and the main line's X2. Offset
 * is read only inside UpdateFig, so it must be set before that call. ShowJustText and TextPosition
 * change the named XAML elements as soon as they are set.
 */
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Interfaces;
using System;
using System.Windows;
using System.Windows.Controls;

namespace TELVAREN.QUATELOR.ScratchPad.Components
{
    /// <summary>
    /// Interaction logic for MeasureLine.xaml
    /// </summary>
    public partial class MeasureLine : UserControl,ICanIgnoreTransform
    {
        public bool IsTransformAllowed { get; set; }
        private int _Offset;
        /// <summary>
        /// Write-only distance, in drawing units, by which UpdateFig moves the line along its
        /// normal; ShapeFigures sets -20.
        /// </summary>
        public int Offset {
            set { _Offset = value; }
        }
        public TextPosition TextPosition {
            set {
                // Bellow lifts the text 17 units with a negative top margin; any other value
                // resets the margin to zero.
                if (value == TextPosition.Bellow)
                {
                    MeasureText.Margin = new Thickness(0, -17, 0, 0);
                }else
                {
                    MeasureText.Margin = new Thickness(0, 0, 0, 0);
                }
            }
        }
        public double Length { get; set; }

        public bool ShowJustText {
            set {
                // Hidden keeps the lines' layout space, unlike Collapsed, so the text does not
                // shift when the lines are hidden.
                if (value)
                {
                    MainLine.Visibility = Visibility.Hidden;
                    RightLine.Visibility = Visibility.Hidden;
                    LeftLine.Visibility = Visibility.Hidden;
                }else
                {
                    MainLine.Visibility = Visibility.Visible;
                    RightLine.Visibility = Visibility.Visible;
                    LeftLine.Visibility = Visibility.Visible;
                }
            }
        }

        public MeasureLine()
        {
            InitializeComponent();
            IsTransformAllowed = false;
        }

        public void UpdateFig(double length)
        {
            // A NaN length leaves the previous text and line untouched.
            if (!Double.IsNaN(length))
            {
                // Points are converted with StaticHelper.PointsPerCm and any comma becomes a dot,
                // so comma-decimal cultures still show text like "2.5 cm".
                MeasureText.Text = (Math.Round(length / StaticHelper.PointsPerCm, 1)).ToString().Replace(',', '.') + " cm";
                MeasureText.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                MainLine.X2 = length;
            }            
        }

        public void UpdateFig(Point start, Point end)
        {

            var v = new Vector(end.X - start.X, end.Y - start.Y);
            var d = new Vector(100, 0);
            var offset = Vector.AngleBetween(v, d);

            Length = v.Length;
            MeasureText.Text = (Math.Round(Length / StaticHelper.PointsPerCm, 1)).ToString().Replace(',', '.') + " cm";

            // n is v rotated by 90 degrees and has the same length, so it is zero only when start
            // equals end; the text is then updated but the geometry is kept.
            var n = new Vector(-v.Y, v.X);
            if(n.Length <= 0) { return; }
            // Scaling by 1/|n| moves both points exactly _Offset units along the normal: v=(100,0)
            // gives n=(0,100), and Offset -20 gives factor -0.2 and a shift of (0,-20).
            var factor = _Offset / n.Length;

            start = new Point(start.X + factor * n.X, start.Y + factor * n.Y);
            end = new Point(end.X + factor * n.X, end.Y + factor * n.Y);

            MainLine.X1 = start.X;
            MainLine.Y1 = start.Y;
            MainLine.X2 = end.X;
            MainLine.Y2 = end.Y;

            // Each tick spans 7 units to either side of its endpoint along the normal, making it
            // 14 units long.
            factor = -(7.0) / n.Length;
            LeftLine.X1 = start.X + factor * n.X;
            LeftLine.Y1 = start.Y + factor * n.Y;
            LeftLine.X2 = start.X + -factor * n.X;
            LeftLine.Y2 = start.Y + -factor * n.Y;
            RightLine.X1 = end.X + factor * n.X;
            RightLine.Y1 = end.Y + factor * n.Y;
            RightLine.X2 = end.X + -factor * n.X;
            RightLine.Y2 = end.Y + -factor * n.Y;

            // Moves start onto one tip of the left tick; the text's left edge is then half of v
            // past that point minus half the text width, which centres it along the line.
            factor = -(7.0) / n.Length;
            start = new Point(start.X + factor * n.X, start.Y + factor * n.Y);
            end = new Point(end.X + factor * n.X, end.Y + factor * n.Y);

            MeasureText.Margin = new Thickness(start.X + 0.5 * v.X - (MeasureText.ActualWidth / 2), start.Y + 0.5 * v.Y, 0, 0);
        }
    }
}
