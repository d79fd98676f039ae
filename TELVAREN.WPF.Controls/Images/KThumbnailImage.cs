using System;
using System.Collections.Generic;
using System.Windows;
using log4net;
using TELVAREN.WPF.Controls.SearchLogic;

namespace TELVAREN.WPF.Controls.Images
{
    /// <summary>
    /// Search result tile: a thumbnail that knows its cloud object
    /// </summary>
    public class KThumbnailImage : ThumbnailImage
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(KThumbnailImage));

        public MetaDataInfo MetaData { get; set; }

        public KThumbnailImage(string src, string original, string description, ImageType type, MetaDataInfo metaData)
            : base(src, original, description, type)
        {
            MetaData = metaData;
        }

        /// <summary>
        /// Builds one tile per raw result. If create throws for a result, that result is logged at
        /// debug level and skipped, so the list can be shorter than the input and one failed item
        /// does not stop the rest.
        /// </summary>
        internal static IList<FrameworkElement> CreateTiles<T>(IEnumerable<T> rawresult, Func<T, KThumbnailImage> create)
        {
            IList<FrameworkElement> returnResult = new List<FrameworkElement>();

            foreach (var result in rawresult)
            {
                try
                {
                    returnResult.Add(create(result));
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
