using System;
using System.Collections.Generic;
using System.Windows;
using DailyMotionAPI;
using log4net;
using TELVAREN.WPF.Controls.Images;

namespace TELVAREN.WPF.Controls.SearchLogic
{
    /// <summary>
    /// Tiles for DailyMotion video results
    /// </summary>
    public static class DailyMotionSearch
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(DailyMotionSearch));

        public static IList<FrameworkElement> GetThumbnails(List<DailyMotionVideo> rawresult)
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
