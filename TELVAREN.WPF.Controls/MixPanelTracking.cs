using log4net;

namespace TELVAREN.WPF.Controls
{
    /// <summary>
    /// Usage tracking: events are written to the log only
    /// </summary>
    public static class MixPanelTracking
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(MixPanelTracking));

        public static void Track(string evt)
        {
            log.Info("Track: " + evt);
        }
    }
}
