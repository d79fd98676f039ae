/*
 * Captures screenshots as frozen WPF BitmapSources, either of a screen area through GDI or of a
 * WPF element by rendering it.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TELVAREN.Utils.ScreenShot
{
    public static class ScreenshotHelper
    {
        [DllImport("gdi32.dll")]
        static extern bool DeleteObject(IntPtr hObject);

        public static BitmapSource GetWPFScreenShot()
        {
            var b = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            // The primary screen's bounds, in the pixel coordinates that CopyFromScreen uses.
            return GetWPFScreenShot(new Rect(b.X, b.Y, b.Width, b.Height));
        }

        public static BitmapSource GetWPFScreenShot(Rect area)
        {
            // Sizes are truncated: a width of 1919.7 gives 1919; a zero or negative size returns
            // null.
            int w = (int)area.Width, h = (int)area.Height;
            if (w <= 0 || h <= 0)
                return null;

            using (var bmp = new Bitmap(w, h))
            {
                using (var g = Graphics.FromImage(bmp))
                {
                    g.CopyFromScreen((int)area.X, (int)area.Y, 0, 0, new System.Drawing.Size(w, h));
                }
                // GetHbitmap creates a separate GDI bitmap, which the finally block frees after
                // WPF has copied it.
                IntPtr hBitmap = bmp.GetHbitmap();
                try
                {
                    var source = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    // Freezing makes the image read-only and usable from other threads.
                    source.Freeze();
                    return source;
                }
                finally
                {
                    DeleteObject(hBitmap);
                }
            }
        }

        public static BitmapSource GetWPFScreenShot(FrameworkElement element)
        {
            // Rounded up, so a 100.4-wide element gives a 101-pixel image; nothing is rendered for
            // an element not yet laid out.
            int w = (int)Math.Ceiling(element.ActualWidth), h = (int)Math.Ceiling(element.ActualHeight);
            if (w <= 0 || h <= 0)
                return null;

            var visual = new DrawingVisual();
            using (var dc = visual.RenderOpen())
            {
                // The element is painted through a VisualBrush into a new visual at the origin, so
                // its position within its parent does not shift the output.
                dc.DrawRectangle(new VisualBrush(element), null, new Rect(0, 0, w, h));
            }
            // 96 DPI matches WPF device-independent units, so one unit becomes one pixel.
            var rtb = new RenderTargetBitmap(w, h, 96, 96, PixelFormats.Pbgra32);
            rtb.Render(visual);
            rtb.Freeze();
            return rtb;
        }
    }
}
