/*
 * Downloads a YouTube video into a local cache folder, using the values App read from the command
 * line. The constructor gets the video's sources on a BackgroundWorker. On the UI thread it then
 * does one of two things: it starts downloading the first mp4 or 3gp source of medium width, or it
 * lists every source for the user to pick. StartBtn_Click starts an asynchronous WebClient
 * download to a .dl file, and the progress and completion handlers update the window from it. On
 * error or cancel the completion handler deletes the file. On success with a thumbnail URL it
 * renames the file and fetches the thumbnail.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using TELVAREN.LMS.Logic;
using TELVAREN.LMS.Logic.Youtube;
using DownloadProgressChangedEventArgs = System.Net.DownloadProgressChangedEventArgs;
using DownloadProgressChangedEventHandler = System.Net.DownloadProgressChangedEventHandler;

namespace TELVAREN.YoutubeDownloader
{
    public partial class MainWindow : Window
    {
        private bool IsPaused;
        private DateTime Stamp;
        /// <summary>
        /// Full path of the .dl file being written, set in StartBtn_Click and used later to delete,
        /// rename or reveal the file.
        /// </summary>
        private String DownloadPath;
        /// <summary>
        /// Kept so CancelBtn_Click can cancel the download started in StartBtn_Click.
        /// </summary>
        private WebClient Client;

        public MainWindow()
        {
            InitializeComponent();

            // Nothing is fetched unless App received at least four arguments, so an empty window
            // opens otherwise.
            if (App.VideoUrl != null && App.Filename != null && App.Destination != null)
            {
                string url = App.VideoUrl;

                if (url == null) {
                    MessageBox.Show("Invalid URL!", "Download failed!", MessageBoxButton.OK, MessageBoxImage.Hand);
                    this.Close();
                }

                this.VideoTitleLabel.Text = "Fetching cache options...";

                // Parsing the video page runs off the UI thread; every control access inside goes
                // through Dispatcher.Invoke.
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += delegate(object s, DoWorkEventArgs args)
                {
                    try
                    {
                        var infos = YoutubeUrlParser.GetYouTubeVideoUrls(url);

                        // Keeps mp4 or 3gp sources with width from 320 up to 799; for example a
                        // 640-wide mp4 passes, while a 1280-wide one or a 240-wide 3gp does not.
                        var filtered = from re in infos
                                                    where
                                                        ((re.Extention.Contains("mp4") ||
                                                        re.Extention.Contains("3gp"))
                                                        && re.Dimension.Width >= 320 && re.Dimension.Width < 800)
                                                    select re;

                        if (filtered.Count() > 0) {
                            // Only the first match is added and the download starts at once
                            // through StartBtn_Click, with no user choice.
                            Dispatcher.Invoke((Action)(() =>
                            {
                                this.QualityList.Items.Add(filtered.First());
                                this.QualityList.SelectedIndex = 0;
                                this.DlProgress.IsIndeterminate = false;
                                this.StartBtn_Click(null, null);
                            }));
                        }

                        // Dispatcher.Invoke waits, so any auto-selected item is already in the
                        // list; the count is read on the UI thread because the worker thread
                        // cannot touch controls.
                        if((int)Dispatcher.Invoke(new Func<int>(() => this.QualityList.Items.Count)) == 0)
                        {
                            Dispatcher.Invoke((Action)(() =>
                            {                                
                                this.DlProgress.IsIndeterminate = false;

                                // Fallback when nothing matched the filter: every source is
                                // offered, whatever its format or size.
                                foreach (var dl in infos)
                                {
                                    this.QualityList.Items.Add(dl);
                                }

                                if (this.QualityList.Items.Count > 0)
                                {
                                    this.QualityList.SelectedIndex = 0;
                                }
                                else
                                {
                                    // No sources at all means the window reports failure and
                                    // closes.
                                    MessageBox.Show("Failed to retreived options. Please try again.", "Download failed!", MessageBoxButton.OK, MessageBoxImage.Hand);
                                    this.Close();
                                }

                                this.VideoTitleLabel.Text = "Please select an option:";
                                this.ListContainer.Visibility = System.Windows.Visibility.Visible;
                                
                            }));
                        }
                    }
                    catch (Exception e)
                    {
                        // Any exception from fetching or filtering is shown on the UI thread, and
                        // then the window closes.
                        this.Dispatcher.Invoke((Action)(() =>
                        {
                            MessageBox.Show(e.Message, "Download failed!", MessageBoxButton.OK, MessageBoxImage.Hand);
                            this.Close();
                        }));
                    }
                };
                
                worker.RunWorkerAsync();
            }
        }

        private void downloader_DownloadCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // The UI update is queued on the dispatcher, so it runs on the UI thread whichever
            // thread raised the event.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                this.DlProgress.Value = 100;

                // An error also produces the "Cancelled!" text before the error message box is
                // shown.
                if (!args.Cancelled && args.Error == null)
                {
                    VideoTitleLabel.Text = "Completed! This video plays from your local hard drive.";
                }
                else
                {
                    VideoTitleLabel.Text = "Cancelled!";
                }

                this.ButtonContainer.Visibility = System.Windows.Visibility.Hidden;
                this.ButtonContainer2.Visibility = System.Windows.Visibility.Visible;

                // On error the partially written file is deleted; a failed delete is ignored and
                // the window still closes.
                if (args.Error != null)
                {
                    MessageBox.Show(args.Error.Message, "Download failed!", MessageBoxButton.OK, MessageBoxImage.Hand);

                    try
                    {
                        System.IO.File.Delete(DownloadPath);
                    }
                    catch (Exception e)
                    {
                    }

                    this.Close();
                }

                // CancelBtn_Click ends up here with Cancelled set; the partial file is removed the
                // same way as on error.
                if (args.Cancelled)
                {
                    
                    try
                    {
                        System.IO.File.Delete(DownloadPath);
                    }
                    catch (Exception e)
                    {
                    }

                    this.Close();
                }

                // Runs only for a successful download when a thumbnail URL was given; exceptions
                // from the move or the thumbnail fetch are ignored.
                if (!args.Cancelled && args.Error == null && !string.IsNullOrEmpty(App.ThumbPath))
                {

                    try
                    {
                        // Renames the .dl file to its own base name plus the extension of
                        // App.Filename, e.g. Filename "lesson.mp4" with Encode false turns
                        // "dest/lesson.dl" into "dest/lesson.mp4".
                        System.IO.File.Move(DownloadPath, System.IO.Path.GetDirectoryName(DownloadPath) + "/" + System.IO.Path.GetFileNameWithoutExtension(DownloadPath) + System.IO.Path.GetExtension(App.Filename));

                        // The thumbnail goes next to the video as ".th-" plus the base name of
                        // App.Filename plus ".png", e.g. "dest/.th-lesson.png".
                        String thumbfile = App.Destination + "/.th-" + System.IO.Path.GetFileNameWithoutExtension(App.Filename) + ".png";
                        using (WebClient client = new WebClient())
                        {
                            client.DownloadFile(App.ThumbPath, thumbfile);
                        }
                    }
                    catch (Exception e)
                    {
                    }

                }

            }));
        }

        private void downloader_ProgressChanged(object sender, DownloadProgressChangedEventArgs args)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    // ProgressPercentage is 0 to 100, which matches the bar's range since
                    // completion sets Value to 100.
                    DlProgress.Value = args.ProgressPercentage;
                    String str = args.ProgressPercentage + "%";

                    Stamp = DateTime.Now;
                    this.InfoLabel.Text = str;
                }));            
        }

        private void StartBtn_Click(object sender, RoutedEventArgs e)
        {
            this.ListContainer.Visibility = System.Windows.Visibility.Hidden;
            this.ButtonContainer.Visibility = System.Windows.Visibility.Visible;


            // The selected item must be a YoutubeVideoInfo whose DownloadUrl is an absolute URI,
            // or the Uri constructor throws.
            Uri url = new Uri((this.QualityList.SelectedItem as YoutubeVideoInfo).DownloadUrl);

            using (WebClient client = Client = new WebClient())
            {
                client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(downloader_ProgressChanged);
                client.DownloadFileCompleted += new AsyncCompletedEventHandler(downloader_DownloadCompleted);


                // With Encode true the base name of App.Filename is passed through
                // StringHelper.EncodeToMD5. With Encode false the plain base name is used instead.
                // Either way the file gets the temporary ".dl" extension.
                string file = App.Destination + "/" + StringHelper.EncodeToMD5(System.IO.Path.GetFileNameWithoutExtension(App.Filename)) + ".dl";

                if (!App.Encode)
                {
                    file = App.Destination + "/" + System.IO.Path.GetFileNameWithoutExtension(App.Filename) + ".dl";
                }

                DownloadPath = file;

                // Returns at once; progress and completion arrive through the two handlers
                // attached above.
                client.DownloadFileAsync(url, file);

                VideoTitleLabel.Text = "Caching: " + (this.QualityList.SelectedItem as YoutubeVideoInfo).VideoTitle;
            }
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // WebClient then raises DownloadFileCompleted with Cancelled set, which deletes the
            // partial file and closes the window.
            Client.CancelAsync();
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OpenBtn_Click(object sender, RoutedEventArgs e)
        {
            Process MyProcess = new Process();
            MyProcess.StartInfo.FileName = "explorer.exe";
            // Explorer's /select opens the folder with the file highlighted; doubled backslashes
            // in the local path are collapsed to single ones first.
            MyProcess.StartInfo.Arguments = "/select, \"" + (new Uri(this.DownloadPath).LocalPath).Replace("\\\\", "\\") + "\"";
            MyProcess.Start();
        }
    }
}
