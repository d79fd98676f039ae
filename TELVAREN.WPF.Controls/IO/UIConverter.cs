/*
 * Renders WPF elements into bitmaps and converts between bitmap forms. ConvertToBitmapSource lays
 * the element out at a chosen size and draws it with RenderTargetBitmap. For a GroupCanvas it
 * first changes the canvas's background and size, then crops the result to its BaseRect.
 * ConvertToImage wraps that bitmap in an Image control, the two-argument overload crops it again,
 * and CropImage clamps a rectangle to the source before cutting it.
 */
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

using Controls = System.Windows.Controls;
using TELVAREN.WPF.Controls.Composition;

using System.Windows.Media;

namespace TELVAREN.WPF.Controls.IO
{
    public class UIConverter
    {
        /// <summary>
        /// Convert any UI object to WPF image to avoid replication of WPF application
        /// </summary>
        public static System.Windows.Controls.Image ConvertToImage(FrameworkElement obj)
        {
            System.Windows.Controls.Image img = new System.Windows.Controls.Image();

            var bitmap = ConvertToBitmapSource(obj);
            img.Source = bitmap;

            img.Width = bitmap.Width;
            img.Height = bitmap.Height;

             return img;
        }

        public static BitmapSource ConvertToBitmapSource(FrameworkElement obj)
        {
            if (obj != null)
            {
                   obj.InvalidateVisual();
            }

            Size _objSize = new Size();
            GroupCanvas _canvas = null;
            Rect _cropRect = new Rect();
            if (obj is GroupCanvas)
            {
                _canvas = obj as GroupCanvas;
                _canvas.Background = Brushes.White;
                _cropRect = _canvas.BaseRect.ToRect();

                // A GroupCanvas is rendered at full primary-screen size on white and then cut to
                // BaseRect. For example, BaseRect (100,50,300,200) on a 1920x1080 screen renders
                // 1920x1080 and returns the 300x200 region at (100,50).
                _objSize = new Size(SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight);
                _canvas.Width = _objSize.Width;
                _canvas.Height = _objSize.Height;
            }
            else
            {
                obj.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                // ActualWidth reflects the last completed layout pass, not the Measure call just
                // made, so an element never shown reports 0 and falls back to Width, then to the
                // screen size when Width is unset (NaN).
                _objSize = new Size(obj.ActualWidth, obj.ActualHeight);
                if (_objSize.Width == 0 || _objSize.Height == 0 || double.IsNaN(_objSize.Width) || double.IsNaN(_objSize.Height))
                {
                    _objSize = new Size(obj.Width, obj.Height);
                }
                if (_objSize.Width == 0 || _objSize.Height == 0 || double.IsNaN(_objSize.Width) || double.IsNaN(_objSize.Height))
                {
                    _objSize = new Size(SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight);
                }
            }
            if (_objSize.Width > 0 && _objSize.Height > 0)
            {
                if (_canvas == null)
                {
                    obj.Arrange(new Rect(_objSize));
                }
                else
                {
                    obj.Arrange(new Rect(0, 0, _cropRect.Width, _cropRect.Height));
                }
                // At 96 dpi one pixel equals one device-independent unit; sizes are truncated, so
                // a width of 300.7 gives 300 pixels.
                RenderTargetBitmap _bitmap = new RenderTargetBitmap((int)_objSize.Width, (int)_objSize.Height, 96, 96, PixelFormats.Pbgra32);
                _bitmap.Render(obj);
                // The canvas is set back to transparent and to BaseRect's size before cropping, so
                // its on-screen layout no longer uses the screen-sized render settings.
                if (_canvas != null)
                {
                    _canvas.Background = Brushes.Transparent;
                    _canvas.Width = _cropRect.Width;
                    _canvas.Height = _cropRect.Height;
                    return CropImage(_bitmap, _cropRect);
                }
                // Only this uncropped bitmap is frozen, which makes it read-only and usable from
                // other threads.
                _bitmap.Freeze();
                return _bitmap;
            }
            if (_canvas != null)
            {
                _canvas.Background = Brushes.Transparent;
            }
            return null;
        }

        /// <summary>
        /// For a GroupCanvas the first result is already cut to BaseRect, so cropRect is measured
        /// relative to that region.
        /// </summary>
        public static BitmapSource ConvertToBitmapSource(FrameworkElement obj, Rect cropRect)
        {
            return CropImage(ConvertToBitmapSource(obj), cropRect);
        }

        /// <summary>
        /// Encodes the bitmap to PNG and decodes it into a BitmapImage. OnLoad reads the copied
        /// stream fully during EndInit, so the first stream can be closed right afterwards.
        /// </summary>
        public static BitmapImage BitmapSourceToImage(BitmapSource src)
        {
            BitmapSource img = src;

            PngBitmapEncoder encoder = new PngBitmapEncoder();
            MemoryStream memoryStream = new MemoryStream();
            BitmapImage bImg = new BitmapImage();

            encoder.Frames.Add(BitmapFrame.Create(img));
            encoder.Save(memoryStream);

            bImg.BeginInit();
            bImg.StreamSource = new MemoryStream(memoryStream.ToArray());
            bImg.CacheOption = BitmapCacheOption.OnLoad;
            bImg.EndInit();

            memoryStream.Close();

            return bImg;
        }

        /// <summary>
        /// Clamps the rectangle into the source: a negative X or Y becomes 0, and width or height
        /// is trimmed to the source edge. For example, a 500-wide source with X -20 and Width 600
        /// gives X 0 and Width 500; the width is not reduced by the 20 shifted.
        /// </summary>
        public static BitmapSource CropImage(BitmapSource src, Rect cropRect)
        {
            if (cropRect.X < 0)
            {
                cropRect.X = 0;
            }
            if (cropRect.Y < 0)
            {
                cropRect.Y = 0;
            }
            if (src.Width < cropRect.X + cropRect.Width)
            {
                cropRect.Width = src.Width - cropRect.X;
            }
            if (src.Height < cropRect.Y + cropRect.Height)
            {
                cropRect.Height = src.Height - cropRect.Y;
            }
            return new CroppedBitmap(src, new Int32Rect((int)cropRect.X, (int)cropRect.Y, (int)cropRect.Width, (int)cropRect.Height));
        }
    }
}
