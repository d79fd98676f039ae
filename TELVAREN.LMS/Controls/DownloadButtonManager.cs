/*
 * Wires a download button to an LMSFile so that online content can be saved locally. The
 * constructor decides once which kind of download applies. Online videos without a local copy get
 * a quoted argument string, which the click handler passes to an external FileCache.exe process.
 * Remote images get a click handler that downloads them in process with WebClient, updates a
 * progress bar and text, and then fetches the thumbnail. In every other case the button is left as
 * it was, and Dispose detaches both click handlers.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using TELVAREN.LMS.Logic;

namespace TELVAREN.LMS.Controls
{
    public class DownloadButtonManager : IDisposable
    {
        protected static readonly log4net.ILog log =
                                            log4net.LogManager.GetLogger(typeof(DownloadButtonManager));

        private Button DlBtn;
        /// <summary>
        /// Five quoted arguments for FileCache.exe. It stays null unless the file is an online
        /// video without a local path, and while it is null DlBtn_Click does nothing.
        /// </summary>
        private string Args;
        /// <summary>
        /// Progress bar whose Width is scaled against its MaxWidth.
        /// </summary>
        private Grid ProgressIndicator;
        private TextBlock ProgressText;
        private LMSFile File;

        public DownloadButtonManager(Button dlbtn, TextBlock progressText, Grid progressIndicator, LMSFile file)
        {
            // A null file leaves every field null and the button untouched, so no click handler is
            // attached.
            if (file == null) return;
            DlBtn = dlbtn;
            ProgressIndicator = progressIndicator;
            ProgressText = progressText;
            File = file;
            //Enable caching functionality for non-local videos
            if (file is LMSOnlineVideo && (file as LMSOnlineVideo).LocalPath == null)
            {
                LMSOnlineVideo v = (file as LMSOnlineVideo);
                string destfolder = Global.Instance.CacheFolder;
                bool cache = true;
                string thumbpath = null;
                //Decide and find all the options first, then call downloader app
                if (v.Path == null)
                {
                    destfolder = Global.Instance.UserLib + "/Downloads";
                    if (!Directory.Exists(destfolder))
                    {
                        Directory.CreateDirectory(destfolder);
                    }
                    cache = false;
                    thumbpath = v.ThumbPath;
                }
                // The argument order is URL, name with .mp4 appended, folder, cache flag as "True"
                // or "False", and thumbnail path. A null thumbnail becomes an empty quoted
                // argument.
                Args = QuoteArgument(v.VideoUrl) + " " + QuoteArgument(v.Name + ".mp4") + " " + QuoteArgument(destfolder) + " "
                                                + QuoteArgument(cache.ToString()) + " " + QuoteArgument(thumbpath);
                if (DlBtn != null)
                {
                    DlBtn.Visibility = Visibility.Visible;
                    DlBtn.Click += new RoutedEventHandler(DlBtn_Click);
                }
            }
            else if (file is LMSImage)
            {
                LMSImage s = (file as LMSImage);
                // Only non-file URIs get the button. new Uri throws on a relative path, which
                // would abort the constructor.
                if (s.Path !=null && !new Uri(s.Path).IsFile)
                {
                    if (DlBtn != null)
                    {
                        DlBtn.Visibility = Visibility.Visible;
                        DlBtn.Click += new RoutedEventHandler(DlBtn_Click2);
                    }
                }
                
            }

        }

        /// <summary>
        /// Wraps the value in double quotes after deleting any embedded quotes, so each value stays
        /// one command-line argument. For example, My "clip" becomes "My clip", and null becomes
        /// "".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            return "\"" + (value ?? "").Replace("\"", "") + "\"";
        }

        private void DlBtn_Click(object sender, RoutedEventArgs e)
        {
            if (Args != null)
            {
                string fileexe = "FileCache.exe";
                // The relative name resolves against the process's current directory, not the
                // executable's folder.
                if (System.IO.File.Exists(fileexe))
                {
                    System.Diagnostics.Process.Start(fileexe, Args);
                }
                else
                {
                    MessageBox.Show("Could not find cache tool!", "Error while downloading", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private void DlBtn_Click2(object sender, RoutedEventArgs e)
        {
            using (WebClient client = new WebClient())
            {
                ProgressIndicator.Width = 0;
                ProgressText.Text = "0%";
                string destination = Global.Instance.UserLib + "/Downloads";
                if (!Directory.Exists(destination))
                {
                    Directory.CreateDirectory(destination);
                }
                // Progress is mapped linearly: 40 percent with a MaxWidth of 200 gives a bar width
                // of 80.
                client.DownloadProgressChanged += (sender1, args) =>
                {
                    ProgressIndicator.Width = ((double)args.ProgressPercentage / 100) * ProgressIndicator.MaxWidth;
                    ProgressText.Text = args.ProgressPercentage + "%";
                };

                client.DownloadFileCompleted += (sender2, args) =>
                {
                    // A download cancelled without an error matches neither branch and leaves the
                    // text as the progress handler last set it.
                    if(!args.Cancelled && args.Error == null && File is LMSImage)
                    {
                        if (File.ThumbPath != null)
                        {
                            // The thumbnail uses its own client, which is disposed in its own
                            // completion handler, or at once if starting the download throws.
                            WebClient thumbClient = new WebClient();
                            thumbClient.DownloadFileCompleted += (sender3, thumbArgs) =>
                            {
                                if (thumbArgs.Error != null) log.Debug("Problem downloading thumbnail: " + thumbArgs.Error.Message);
                                thumbClient.Dispose();
                            };
                            try
                            {
                                thumbClient.DownloadFileAsync(new Uri((File as LMSImage).ThumbPath),
                                            destination + "/.th-" + StringHelper.StripForFileSystem(File.Name) + ".png");
                            }
                            catch (Exception ex)
                            {
                                log.Debug("Problem downloading thumbnail: " + ex.Message);
                                thumbClient.Dispose();
                            }
                        }
                        ProgressText.Text = "Download completed. Find the image in your User-Library.";
                    }
                    else if (args.Error != null)
                    {
                        ProgressText.Text = "An error occured: " + args.Error.Message;
                        log.Debug("Problem downloading image file: " + File.Path + " to " + destination + "/"
                            + StringHelper.StripForFileSystem(File.Name) 
                            + System.IO.Path.GetExtension(File.Path)
                            + args.Error.Message);
                        if (args.Error.InnerException != null) log.Debug(args.Error.InnerException.Message);
                    }
                    client.Dispose();
                };
                // The saved name is the stripped display name plus the extension of the source
                // path, so a source ending in .jpg is saved in Downloads with a .jpg extension.
                client.DownloadFileAsync(new Uri(File.Path), destination + "/" 
                    + StringHelper.StripForFileSystem(File.Name) 
                    + System.IO.Path.GetExtension(File.Path));
            }
        }

        public void Dispose()
        {
            // The new delegate instances compare equal to the attached ones because they wrap the
            // same method on this object. Removing a handler that was never attached does nothing.
            if (DlBtn != null)
            {
                DlBtn.Click -= new RoutedEventHandler(DlBtn_Click);
                DlBtn.Click -= new RoutedEventHandler(DlBtn_Click2);
            }
        }
    }
}
