/*
 * Caches one online video locally for the video whose info file path App holds, reading its URL
 * from that file and fetching the available quality options on a background worker. If an mp4 or
 * 3gp option between 320 and 799 pixels wide exists, the first one is selected and downloaded at
 * once; otherwise every option is listed for the user to pick and start. Downloader events update
 * the progress bar and labels on the UI thread, and the Cancel, Pause and OK buttons act on the
 * same shared Downloader, so they rely on the constructor having created it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using TELVAREN.LMS.Logic;
using TELVAREN.LMS.Logic.Youtube;
using System.IO;

namespace TELVAREN.YoutubeDownloader
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Assigned only after a URL was read, so it stays null when there is no info file or no
        /// URL.
        /// </summary>
        TELVAREN.LMS.Logic.Youtube.YoutubeDownloader Downloader;

        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindow"/> class.
        /// </summary>
        public MainWindow()
        {
            this.InitializeComponent();

            // Without an info file path the window shows its initial layout and no options are
            // fetched.
            if (App.InfoFile != null)
            {

                string url = LMSOnlineVideo.ReadUrl(App.InfoFile);

                // A null URL closes the window and returns before the downloader exists.
                if (url == null)
                {
                    MessageBox.Show("Invalid URL!", "Download failed!", MessageBoxButton.OK, MessageBoxImage.Error);
                    Close();
                    return;
                }

                Downloader = new TELVAREN.LMS.Logic.Youtube.YoutubeDownloader();
                // Both handlers are attached before StartBtn_Click can call Download, so progress
                // and completion of the first download reach the window.
                Downloader.ProgressChanged += new DownloadProgressChangedEventHandler(downloader_ProgressChanged);
                Downloader.DownloadCompleted += new DownloadCompletedEventHandler(downloader_DownloadCompleted);
                VideoTitleLabel.Text = "Fetching cache options...";

                BackgroundWorker bw = new BackgroundWorker();

                // Runs off the UI thread, so every control read or write below goes through
                // Dispatcher.Invoke.
                bw.DoWork += (sender, args) =>
                {
                    try
                    {
                        IList<YoutubeVideoInfo> infos = Downloader.GetQualityList(url);
                        var filtered = infos.Where(re =>
                        {
                            // Width bounds: 320 passes, 640 passes, 800 and 854 fail; the
                            // extension must contain mp4 or 3gp.
                            return (re.Extention.Contains("mp4") || re.Extention.Contains("3gp")) && re.Dimension.Width >= 320 && re.Dimension.Width < 800;
                        });

                        // The query is lazy, so Count and First each re-run the filter over infos.
                        if (filtered.Count() > 0)
                        {
                            Dispatcher.Invoke(new Action(() =>
                            {
                                QualityList.Items.Add(filtered.First());
                                QualityList.SelectedIndex = 0;
                                DlProgress.IsIndeterminate = false;
                                // Null arguments start the download of the single added option
                                // with no user click.
                                StartBtn_Click(null, null);
                            }));
                        }

                        // The count is read on the UI thread; it is zero only when no filtered
                        // option was added above, which switches to manual choice from the full
                        // list.
                        if ((int)Dispatcher.Invoke(new Func<int>(() => QualityList.Items.Count)) == 0)
                        {

                            Dispatcher.Invoke(new Action(() =>
                            {
                                DlProgress.IsIndeterminate = false;

                                foreach (var info in infos)
                                {
                                    QualityList.Items.Add(info);
                                }

                                if (QualityList.Items.Count > 0)
                                {
                                    QualityList.SelectedIndex = 0;
                                }
                                else
                                {
                                    // Reached when the quality list had no options at all.
                                    MessageBox.Show("Failed to retreived options. Please try again.", "Download failed!", MessageBoxButton.OK, MessageBoxImage.Error);
                                    Close();
                                }

                                VideoTitleLabel.Text = "Please select an option:";
                                ListContainer.Visibility = Visibility.Visible;
                            }));
                        }
                    }
                    catch (Exception e)
                    {
                        Dispatcher.Invoke(new Action(() =>
                        {
                            MessageBox.Show(e.Message, "Download failed!", MessageBoxButton.OK, MessageBoxImage.Error);
                            Close();
                        }));

                        return;
                    }
                };

                bw.RunWorkerAsync();
            }
        }

        void downloader_DownloadCompleted(object sender, DownloadCompletedEventArgs args)
        {
            // Queued on the UI thread without blocking the raiser; the bar is set to 100 whatever
            // the outcome.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                DlProgress.Value = 100;
                if (!args.IsCancelled)
                {
                    VideoTitleLabel.Text = "Completed! This video plays from your local hard drive.";
                }
                else
                {
                    VideoTitleLabel.Text = "Cancelled!";
                }
                ButtonContainer.Visibility = Visibility.Hidden;
                ButtonContainer2.Visibility = Visibility.Visible;

                // Errors and cancellation close the window, while a normal finish leaves
                // ButtonContainer2 visible for OkBtn_Click.
                if (args.Error != null)
                {
                    MessageBox.Show(args.Error.Message, "Download failed!", MessageBoxButton.OK, MessageBoxImage.Error);
                    Close();
                }

                if (args.IsCancelled)
                {
                    Close();
                }

            }));
        }

        DateTime Stamp;
        void downloader_ProgressChanged(object sender, DownloadProgressChangedEventArgs args)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                DlProgress.Value = args.Percent;
                // A Percent of 42 shows "42%".
                string info = args.Percent + "%";

                InfoLabel.Text = info;

                Stamp = DateTime.Now;
            }));
        }

        private void StartBtn_Click(object sender, RoutedEventArgs e)
        {
            ListContainer.Visibility = Visibility.Hidden;
            ButtonContainer.Visibility = Visibility.Visible;

            // Saved under the info file's name without extension, e.g. "lesson.info" becomes
            // "lesson", in App.CacheFolder.
            Downloader.Download(QualityList.SelectedItem as YoutubeVideoInfo, App.CacheFolder, System.IO.Path.GetFileNameWithoutExtension(App.InfoFile));
            VideoTitleLabel.Text = "Caching: " + (QualityList.SelectedItem as YoutubeVideoInfo).VideoTitle;
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            Downloader.Cancel();
        }

        /// <summary>
        /// Starts false, so the first click pauses and the next continues.
        /// </summary>
        bool IsPaused;
        private void PauseBtn_Click(object sender, RoutedEventArgs e)
        {
            // The label, button text and flag are updated together so the next click makes the
            // opposite downloader call.
            if (!IsPaused)
            {
                Downloader.Pause();
                VideoTitleLabel.Text = "Paused: " + (QualityList.SelectedItem as YoutubeVideoInfo).VideoTitle;
                PauseBtn.Content = "Continue";
                IsPaused = true;
            }
            else
            {
                Downloader.Continue();
                VideoTitleLabel.Text = "Caching: " + (QualityList.SelectedItem as YoutubeVideoInfo).VideoTitle;
                PauseBtn.Content = "Pause";
                IsPaused = false;
            }
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
