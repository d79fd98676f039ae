using System.Windows.Controls;
using TELVAREN.WPF.Controls.Images;

namespace TELVAREN.WPF.Controls.Dialogs
{
    /// <summary>
    /// State of the worker that loads the category tiles (folders) one by one
    /// </summary>
    public class CategoryBrowserHelperObject
    {
        /// <summary>
        /// Public fields with no checks. Index and bound pairs stay consistent only if whoever
        /// fills them keeps them so.
        /// </summary>
        public CategoryThumbnailImage Thumb;
        public string[] ImagePaths;
        public int ImageInd;
        public int Max;
        public int DirInd;
        public int MaxDir;
        public string[] Dirs;
        public Image Src;
    }
}
