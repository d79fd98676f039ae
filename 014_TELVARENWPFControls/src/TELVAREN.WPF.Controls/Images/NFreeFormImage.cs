using System.Windows.Controls;
using System.Windows.Media;

namespace TELVAREN.WPF.Controls.Images
{
    /// <summary>
    /// Image cut to a free form
    /// </summary>
    public class NFreeFormImage : Image, INImage
    {
        public string ImageData { get; set; }

        public NFreeFormImage()
        {
        }

        public NFreeFormImage(string path, Geometry form)
        {
            ImageData = NImageHelper.GetImageStringFromFile(path);
            Source = NImageHelper.GetBitmapImageFromString(ImageData);
            Clip = form;
        }
    }
}
