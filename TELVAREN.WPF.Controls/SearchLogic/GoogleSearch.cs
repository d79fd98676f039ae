/*
 * Turns each Google image result into a KThumbnailImage tile of type Media, using the result's
 * thumbnail URL first and the full image URL second.
 */
using System.Collections.Generic;
using System.Windows;
using Google.API.Search;
using TELVAREN.WPF.Controls.Images;

namespace TELVAREN.WPF.Controls.SearchLogic
{
    /// <summary>
    /// Tiles for Google image results
    /// </summary>
    public static class GoogleSearch
    {
        public static IList<FrameworkElement> GetThumbnails(IList<IImageResult> rawresult)
        {
            return KThumbnailImage.CreateTiles(rawresult, image => new KThumbnailImage(image.TbImage.Url, image.Url, image.Title, ImageType.Media, null));
        }
    }
}
