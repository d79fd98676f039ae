/*
 * Reads the command line at startup into static fields that MainWindow reads: video URL, file
 * name, destination folder, encode flag and an optional thumbnail URL.
 */
using System;
using System.Windows;

namespace TELVAREN.YoutubeDownloader
{
    public partial class App : Application
    {
        public static string VideoUrl;
        public static string Destination;
        public static string Filename;
        public static bool Encode;

        public static string ThumbPath;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // At least four arguments are required, and the fourth must be "true" or "false" or
            // Boolean.Parse throws.
            if (e.Args.Length > 3)
            {
                VideoUrl = e.Args[0];
                Filename = e.Args[1];
                Destination = e.Args[2];
                Encode = Boolean.Parse(e.Args[3]);
            }

            if (e.Args.Length > 4)
            {
                ThumbPath = e.Args[4];
            }
        }
    }
}
