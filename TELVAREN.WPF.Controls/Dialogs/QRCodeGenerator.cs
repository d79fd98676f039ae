using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using QRCoder;

namespace TELVAREN.WPF.Controls.Dialogs
{
    /// <summary>
    /// Makes a QR code image of a text
    /// </summary>
    public class QRCodeGenerator
    {
        /// <summary>
        /// ECC level Q lets a scan survive damage to about a quarter of the code. Each module is
        /// drawn as 10 pixels square.
        /// </summary>
        public UIElement LoadQRCode(string text)
        {
            using (QRCoder.QRCodeGenerator generator = new QRCoder.QRCodeGenerator())
            using (QRCodeData data = generator.CreateQrCode(text, QRCoder.QRCodeGenerator.ECCLevel.Q))
            {
                byte[] png = new PngByteQRCode(data).GetGraphic(10);

                BitmapImage bmp = new BitmapImage();
                bmp.BeginInit();
                // OnLoad reads the whole stream in EndInit, so the stream is not needed
                // afterwards.
                bmp.CacheOption = BitmapCacheOption.OnLoad;
                bmp.StreamSource = new MemoryStream(png);
                bmp.EndInit();
                // Freezing makes the bitmap immutable and usable from other threads.
                bmp.Freeze();

                Image image = new Image();
                image.Source = bmp;
                image.Stretch = Stretch.Uniform;
                return image;
            }
        }
    }
}
