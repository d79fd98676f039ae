/*
 * Creates an empty Bgr32 WriteableBitmap of the given pixel size at 96 dpi, with no palette.
 */
using System.Windows.Media.Imaging;
using System.Windows.Media;

namespace TELVAREN.VideoDev.WPF
{
    public class WritableBitmapFactory
    {
        public static WriteableBitmap CreateWriatableBitmap(int pixelW, int pixelH)
        {
            return new WriteableBitmap(pixelW, pixelH, 96, 96, PixelFormats.Bgr32, null);
        }
    }
}
