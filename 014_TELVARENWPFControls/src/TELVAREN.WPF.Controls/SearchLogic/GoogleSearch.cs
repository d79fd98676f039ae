using System;
using System.Collections.Generic;
using System.Windows;
using Google.API.Search;
using log4net;
using TELVAREN.WPF.Controls.Images;

namespace TELVAREN.WPF.Controls.SearchLogic
{
    /// <summary>
    /// Tiles for Google image results
    /// </summary>
    public static class GoogleSearch
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(GoogleSearch));

        public static IList<FrameworkElement> GetThumbnails(IList<IImageResult> rawresult)
        {
            IList<FrameworkElement> returnResult = new List<FrameworkElement>();

            foreach (var image in rawresult)
            {
                try
                {
                    returnResult.Add(new KThumbnailImage(image.TbImage.Url, image.Url, image.Title, ImageType.Media, null));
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
