using log4net;

namespace TELVAREN.WPF.Controls.Helpers
{
    /// <summary>
    /// Search keyword statistics: keywords are written to the log only
    /// </summary>
    public static class CloudStoreHelper
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(CloudStoreHelper));

        /// <summary>
        /// The tag names the content type, e.g. askeins-video.
        /// </summary>
        public static void PostKeywordToCloud(string keyword, string tag)
        {
            log.Info("Keyword " + tag + ": " + keyword);
        }
    }
}
