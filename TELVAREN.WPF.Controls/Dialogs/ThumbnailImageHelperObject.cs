using System.Windows.Controls;
using TELVAREN.WPF.Controls.Images;

namespace TELVAREN.WPF.Controls.Dialogs
{
    /// <summary>
    /// State of the worker that loads the image thumbnails of a folder one by one
    /// </summary>
    public class ThumbnailImageHelperObject
    {
        /// <summary>
        /// Plain public fields with no checks. ImgInd and MaxImg get no range validation here.
        /// </summary>
        public ThumbnailImage Thumb;
        public string[] ImagePaths;
        public int ImgInd;
        public int MaxImg;
        public Image Img;
        public string Description;
        public ImageType Type;
    }
}
