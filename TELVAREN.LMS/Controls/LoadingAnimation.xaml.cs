/*
 * Shows a looping GIF while an action runs on a BackgroundWorker, then hides itself and runs an
 * optional completion callback. Each Load call creates a new MediaElement, adds it to
 * AnimContainer and plays it, and once the new element opens, older children are removed.
 * StopLooping is shared by Load, the MediaEnded handler and Dispose. The worker's completion sets
 * it, so the GIF is not replayed the next time it ends. Dispose stops the current player and
 * detaches its handlers.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.ComponentModel;
using System.Windows.Media;
using TELVAREN.LMS.Controls.Abstract;

namespace TELVAREN.LMS.Controls
{
    public partial class LoadingAnimation : IDisposable
    {
        /// <summary>
        /// The most recently created player. Earlier ones are dropped from the container in
        /// Player_MediaOpened.
        /// </summary>
        private MediaElement Player;
        private bool StopLooping = true;
        protected static readonly log4net.ILog log =
                                            log4net.LogManager.GetLogger(typeof(LoadingAnimation));

        public LoadingAnimation()
        {
            InitializeComponent();
            MakePlayer();
        }

        public void Load(Action toLoad)
        {
            Load(toLoad, true);
        }

        public void Load(Action toLoad, bool onUI)
        {
            Load(toLoad, null, onUI);
        }

        /// <summary>
        /// With onUI true, toLoad is queued on the dispatcher with BeginInvoke, so the worker does
        /// not wait for it. With onUI false, toLoad runs on the worker thread, and completed fires
        /// after it returns.
        /// </summary>
        public void Load(Action toLoad, Action completed, bool onUI)
        {
            try
            {
                Player = new MediaElement();
                Player.LoadedBehavior = MediaState.Manual;
                Player.UnloadedBehavior = MediaState.Manual;
                Player.Source = new Uri("Resources/loader.gif", UriKind.Relative);
                Player.MediaOpened += new RoutedEventHandler(Player_MediaOpened);
                Player.LoadedBehavior = MediaState.Play;
                Player.MediaEnded += new RoutedEventHandler(Gif_MediaEnded);
                Player.Stretch = Stretch.None;
                AnimContainer.Children.Add(Player);
                StopLooping = false;
                Player.Play();
                Visibility = Visibility.Visible;

                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += delegate(object b, DoWorkEventArgs e)
                {
                    Thread.Sleep(50);
                    if (onUI)
                    {
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            toLoad();
                        }));
                    }
                    else
                    {
                        toLoad();
                    }
                };
                worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(delegate(object b,
                                                                    RunWorkerCompletedEventArgs e)
                {
                    // RunWorkerCompleted is raised on the thread that started the worker, normally
                    // the UI thread, so Visibility and completed are handled there.
                    Visibility = Visibility.Collapsed;
                    if (completed != null) completed();
                    StopLooping = true;
                    worker.Dispose();
                });
                worker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                log.Debug(ex.StackTrace);
            }
        }

        /// <summary>
        /// Replays the GIF each time it ends, until StopLooping is set.
        /// </summary>
        private void Gif_MediaEnded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!StopLooping)
                {
                    MakePlayer();
                    Player.Play();
                }
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                log.Debug(ex.StackTrace);
            }
        }

        private void MakePlayer()
        {
        }

        private void Player_MediaOpened(object sender, RoutedEventArgs e)
        {
            // Removes children other than the current Player, so older animations from earlier
            // Load calls leave the container.
            for (int n = 0; n < AnimContainer.Children.Count; n++)
            {
                UIElement el = AnimContainer.Children[n];
                if (el != null && el != Player)
                {
                    AnimContainer.Children.Remove(el);
                }
            }
        }

        public void Dispose()
        {
            try
            {
                // Set first so that a MediaEnded arriving during teardown does not restart
                // playback.
                StopLooping = true;
                if (Player != null)
                {
                    Player.MediaOpened -= new RoutedEventHandler(Player_MediaOpened);
                    Player.MediaEnded -= new RoutedEventHandler(Gif_MediaEnded);
                    Player.Stop();
                }
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                log.Debug(ex.StackTrace);
            }
        }
    }
}
