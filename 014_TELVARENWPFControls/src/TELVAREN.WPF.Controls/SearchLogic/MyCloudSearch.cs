using System;
using System.Collections.Generic;
using System.Windows;
using log4net;
using TELVAREN.WPF.Controls.Images;

namespace TELVAREN.WPF.Controls.SearchLogic
{
    /// <summary>
    /// Image search in the TELVAREN cloud
    /// </summary>
    public class MyCloudSearch
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(MyCloudSearch));

        private string Keyword;

        public MyCloudSearch(string keyword)
        {
            Keyword = keyword;
        }

        public List<CloudImageInfo> Search()
        {
            return TelvarenCloudApi.Instance.SearchImagesSync(Keyword);
        }

        public static IList<FrameworkElement> GetThumbnails(List<CloudImageInfo> rawresult)
        {
            return GetKThumbnails(rawresult);
        }

        public static IList<FrameworkElement> GetKThumbnails(List<CloudImageInfo> rawresult)
        {
            IList<FrameworkElement> returnResult = new List<FrameworkElement>();

            foreach (var info in rawresult)
            {
                try
                {
                    string thumb = info.Thumbnail != null ? info.Thumbnail.Url : info.Url;
                    returnResult.Add(new KThumbnailImage(thumb, info.Url, info.Title, ImageType.Media, info.MetaData));
                }
                catch (Exception ex)
                {
                    log.Debug(ex.Message);
                    log.Debug(ex.StackTrace);
                }
            }

            return returnResult;
        }
    }
}
