/*
 * Turns each extracted Vimeo video into a KThumbnailImage tile of type CloudVideo, passing its
 * thumbnail URL, video URL and title and no metadata.
 */
using System.Collections.Generic;
using System.Windows;
using TELVAREN.WPF.Controls.Images;
using VimeoAPI.BusinessObject;

namespace TELVAREN.WPF.Controls.SearchLogic
{
    /// <summary>
    /// Tiles for Vimeo video results
    /// </summary>
    public static class VimeoSearch
    {
        public static IList<FrameworkElement> GetThumbnails(List<VideoExtracted> rawresult)
        {
            return KThumbnailImage.CreateTiles(rawresult, video => new KThumbnailImage(video.ThumbnailUrl, video.Url, video.Title, ImageType.CloudVideo, null));
        }
    }
}
