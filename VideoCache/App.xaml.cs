using System.Windows;
using TELVAREN.YoutubeDownloader.Properties;

namespace TELVAREN.YoutubeDownloader
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        public static string InfoFile;
        public static string CacheFolder;

        /// <summary>
        /// Handles the Startup event of the Application control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.StartupEventArgs"/> instance containing the event data.</param>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // With fewer than two arguments both fields stay null; arguments past the second are
            // ignored.
            if (e.Args.Length > 1)
            {
                // Order matters: the info file path comes first, the cache folder second.
                InfoFile = e.Args[0];
                CacheFolder = e.Args[1];
            }
        }

    }
}
