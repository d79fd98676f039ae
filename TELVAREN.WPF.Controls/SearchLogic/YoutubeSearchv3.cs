using System.Collections.Generic;
using System.Windows;
using TELVAREN.WPF.Controls.Images;
using YoutubeSearchAPIv3;

namespace TELVAREN.WPF.Controls.SearchLogic
{
    /// <summary>
    /// Video search on YouTube (API v3)
    /// </summary>
    public static class YoutubeSearchv3
    {
        /// <summary>
        /// Returns the Youtube.Search result unchanged.
        /// </summary>
        public static List<YoutubeVideoData> SearchRawResult(string keyword)
        {
            return Youtube.Search(keyword);
        }

        public static IList<FrameworkElement> GetThumbnails(List<YoutubeVideoData> rawresult)
        {
            return GetKThumbnails(rawresult);
        }

        public static IList<FrameworkElement> GetKThumbnails(List<YoutubeVideoData> rawresult)
        {
            // The tile opens the watch page built from VideoId and shows the default-size
            // thumbnail.
            return KThumbnailImage.CreateTiles(rawresult, video => new KThumbnailImage(video.Snippet.Thumbnails.Default.Url, "https://www.youtube.com/watch?v=" + video.Id.VideoId, video.Snippet.Title, ImageType.CloudVideo, null));
        }
    }
}
