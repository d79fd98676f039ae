/*
 * Decodes a base64 image string into a frozen BitmapImage scaled to the given pixel height, and
 * returns null for null or empty input.
 */
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TELVAREN.LMS
{
  public class ConvertHelper
  {
    #region Methods (1)

    public static BitmapImage GetBitmapImageFromString(
      string imageData, int decodeVal)
    {
      if (string.IsNullOrEmpty(imageData))
      {
        return null;
      }
      var bmp = new BitmapImage();
      bmp.BeginInit();
      // Input that is not valid base64 throws FormatException here, before any image is built.
      var buffer = System.Convert.FromBase64String(imageData);
      bmp.StreamSource = new MemoryStream(buffer);
      // Only the height is set, so the width scales in proportion; 0 decodes at the image's own
      // size.
      bmp.DecodePixelHeight = decodeVal;
      bmp.CacheOption = BitmapCacheOption.OnLoad;
      RenderOptions.SetBitmapScalingMode(bmp, BitmapScalingMode.LowQuality);
      bmp.EndInit();
      // OnLoad reads the whole stream during EndInit, so the frozen bitmap does not depend on the
      // stream afterward.
      bmp.Freeze();
      return bmp;
    }

    #endregion Methods
  }
}
