/*
 * Mutable rectangle used for group bounds. Unlike WPF's Rect, it accepts negative sizes, which
 * lets BaseRect keep edges in Width and Height.
 */
using System.Windows;

namespace TELVAREN.WPF.Controls.Composition
{
    public class NRect
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }

        public NRect() { }

        public NRect(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public Rect ToRect()
        {
            double w = Width, h = Height;
            // Negative sizes are clamped to zero because Rect rejects them. For example, a width
            // of -3 becomes 0.
            if (w < 0)
                w = 0;
            if (h < 0)
                h = 0;
            return new Rect(X, Y, w, h);
        }

        public static NRect ToNRect(Rect r)
        {
            return new NRect(r.X, r.Y, r.Width, r.Height);
        }
    }
}
