/*
 * Turns each video result from the DailyMotion API into a KThumbnailImage tile of type CloudVideo,
 * passing its thumbnail URL, video URL and title and no metadata.
 */
using System.Collections.Generic;
using System.Windows;
using DailyMotionAPI;
using TELVAREN.WPF.Controls.Images;

namespace TELVAREN.WPF.Controls.SearchLogic
{
    /// <summary>
    /// Tiles for DailyMotion video results
    /// </summary>
    public static class DailyMotionSearch
    {
        public static IList<FrameworkElement> GetThumbnails(List<DailyMotionVideo> rawresult)
        {
            return KThumbnailImage.CreateTiles(rawresult, video => new KThumbnailImage(video.ThumbnailUrl, video.Url, video.Title, ImageType.CloudVideo, null));
        }
    }
}
