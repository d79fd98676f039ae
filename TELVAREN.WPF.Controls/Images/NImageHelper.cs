using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TELVAREN.WPF.Controls.IO;

namespace TELVAREN.WPF.Controls.Images
{
    /// <summary>
    /// Conversions between base64 image strings, bitmaps and files
    /// </summary>
    public static class NImageHelper
    {
        public static BitmapImage GetBitmapImageFromString(string imageData)
        {
            return GetBitmapImageFromString(imageData, 0);
        }

        public static BitmapImage GetBitmapImageFromString(string imageData, Size size)
        {
            // Only the width is passed, truncated to an integer; the decoded height then keeps the
            // image's aspect ratio.
            return GetBitmapImageFromString(imageData, (int)size.Width);
        }

        /// <summary>
        /// Returns null for null or empty data; invalid base64 throws FormatException. A decodeVal
        /// of zero or less decodes at full width.
        /// </summary>
        public static BitmapImage GetBitmapImageFromString(string imageData, int decodeVal)
        {
            if (string.IsNullOrEmpty(imageData))
            {
                return null;
            }
            var bmp = new BitmapImage();
            bmp.BeginInit();
            var buffer = System.Convert.FromBase64String(imageData);
            bmp.StreamSource = new MemoryStream(buffer);
            if (decodeVal > 0)
            {
                bmp.DecodePixelWidth = decodeVal;
            }
            // OnLoad reads the whole stream during EndInit, so the bitmap no longer needs the
            // MemoryStream. Freeze then makes it usable from other threads.
            bmp.CacheOption = BitmapCacheOption.OnLoad;
            RenderOptions.SetBitmapScalingMode(bmp, BitmapScalingMode.LowQuality);
            bmp.EndInit();
            bmp.Freeze();
            return bmp;
        }

        public static string GetStringFromBitmapSource(BitmapSource src)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                SavePng(src, ms);
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        public static string GetImageStringFromFile(string path)
        {
            return Convert.ToBase64String(File.ReadAllBytes(path));
        }

        public static Stream GetVisualStreamAsPng(Visual visual)
        {
            MemoryStream ms = new MemoryStream();
            SavePng(UIConverter.ConvertToBitmapSource(visual as FrameworkElement), ms);
            // Rewound so the caller reads the PNG from the start; the caller owns and disposes the
            // stream.
            ms.Position = 0;
            return ms;
        }

        // Renders a saved board item and stores its picture in the ".thumbs" folder beside it
        public static void CreateAndSaveThumbnail(string path)
        {
            FrameworkElement el = FileImporter.ImportXAML(path);
            // A file that fails to import creates neither the folder nor a thumbnail.
            if (el == null)
            {
                return;
            }
            string dir = Path.Combine(Path.GetDirectoryName(path), ".thumbs");
            Directory.CreateDirectory(dir);
            // FileMode.Create replaces an earlier thumbnail with the same base name.
            using (FileStream fs = new FileStream(Path.Combine(dir, Path.GetFileNameWithoutExtension(path) + ".png"), FileMode.Create))
            {
                SavePng(UIConverter.ConvertToBitmapSource(el), fs);
            }
        }

        private static void SavePng(BitmapSource src, Stream stream)
        {
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(src));
            encoder.Save(stream);
        }
    }
}
