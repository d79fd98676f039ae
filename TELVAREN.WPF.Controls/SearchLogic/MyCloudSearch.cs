/*
 * Runs a keyword image search in the cloud and turns the returned CloudImageInfo list into
 * KThumbnailImage tiles of type Media.
 */
using System.Collections.Generic;
using System.Windows;
using TELVAREN.WPF.Controls.Images;

namespace TELVAREN.WPF.Controls.SearchLogic
{
    /// <summary>
    /// Image search in the TELVAREN cloud
    /// </summary>
    public class MyCloudSearch
    {
        private string Keyword;

        public MyCloudSearch(string keyword)
        {
            Keyword = keyword;
        }

        public List<CloudImageInfo> Search()
        {
            // The call is synchronous, so it blocks the calling thread until the cloud answers.
            return TelvarenCloudApi.Instance.SearchImagesSync(Keyword);
        }

        public static IList<FrameworkElement> GetThumbnails(List<CloudImageInfo> rawresult)
        {
            return GetKThumbnails(rawresult);
        }

        public static IList<FrameworkElement> GetKThumbnails(List<CloudImageInfo> rawresult)
        {
            // The thumbnail URL is used when a thumbnail exists, else the full URL. The metadata
            // is passed through.
            return KThumbnailImage.CreateTiles(rawresult, info => new KThumbnailImage(info.Thumbnail != null ? info.Thumbnail.Url : info.Url, info.Url, info.Title, ImageType.Media, info.MetaData));
        }
    }
}
