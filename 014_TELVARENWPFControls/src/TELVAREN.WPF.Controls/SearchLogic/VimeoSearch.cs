using System;
using System.Collections.Generic;
using System.Windows;
using log4net;
using TELVAREN.WPF.Controls.Images;
using VimeoAPI.BusinessObject;

namespace TELVAREN.WPF.Controls.SearchLogic
{
    /// <summary>
    /// Tiles for Vimeo video results
    /// </summary>
    public static class VimeoSearch
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(VimeoSearch));

        public static IList<FrameworkElement> GetThumbnails(List<VideoExtracted> rawresult)
        {
            IList<FrameworkElement> returnResult = new List<FrameworkElement>();

            foreach (var video in rawresult)
            {
                try
                {
                    returnResult.Add(new KThumbnailImage(video.ThumbnailUrl, video.Url, video.Title, ImageType.CloudVideo, null));
                }
                catch (Exception ex)
                {
                    log.Debug(ex.Message);
                }
            }

            return returnResult;
        }
    }
}
