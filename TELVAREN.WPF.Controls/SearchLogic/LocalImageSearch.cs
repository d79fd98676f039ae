/*
 * Searches the resource library on disk by file name and returns ThumbnailImage tiles of type
 * LocalImage, using the file path both as the image and as the source.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Images;

namespace TELVAREN.WPF.Controls.SearchLogic
{
    /// <summary>
    /// Finds images of the resource library whose file name contains the keyword
    /// </summary>
    public static class LocalImageSearch
    {
        public static IList<FrameworkElement> Search(string keyword)
        {
            IList<FrameworkElement> returnResult = new List<FrameworkElement>();
            // A null, empty or blank keyword, or a library folder that does not exist, gives an
            // empty list rather than an error.
            if (string.IsNullOrWhiteSpace(keyword) || !Directory.Exists(ResLibHelper.LibPath))
            {
                return returnResult;
            }

            // AllDirectories lists the subfolders at every depth, but not LibPath itself.
            foreach (string dir in Directory.GetDirectories(ResLibHelper.LibPath, "*", SearchOption.AllDirectories))
            {
                foreach (string file in ResLibHelper.GetImagesByPath(dir))
                {
                    // The trimmed keyword is matched case-insensitively anywhere in the name
                    // without its extension, so "Cat" matches "wildcats.png" but not "photo.cat".
                    if (Path.GetFileNameWithoutExtension(file).IndexOf(keyword.Trim(), StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        returnResult.Add(new ThumbnailImage(file, file, Path.GetFileName(file), ImageType.LocalImage));
                    }
                }
            }

            return returnResult;
        }
    }
}
