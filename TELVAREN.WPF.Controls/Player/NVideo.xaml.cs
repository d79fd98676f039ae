/*
 * Plays a media file in a WPF MediaElement, with a footer of play/pause, stop, seek slider, skip
 * and screenshot controls. Loading is deferred: IsClosed starts true, so the first play assigns
 * the Source, and MediaOpened then records the duration and clears IsClosed. A 400 ms
 * DispatcherTimer copies the playback position into the slider as a 0–100 percentage while
 * playing. Slider changes from the user go back through MediaPlayerPostion as seeks, and the
 * IsTimer flag keeps the timer's own writes from being treated as seeks. Playback state lives in
 * the IsPlaying, Paused, Stopped and IsClosed flags, which the handlers update together.
 */
using TELVAREN.Utils;
using TELVAREN.Utils.ScreenShot;
using TELVAREN.WPF.Controls.DropLayer;
using TELVAREN.WPF.Controls.Images;
using TELVAREN.WPF.Controls.Interfaces;
using TELVAREN.WPF.Controls.Player.PlaceHolder;
using TELVAREN.WPF.Controls.SearchLogic;
using log4net;
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace TELVAREN.WPF.Controls.Player
{
    /// <summary>
    /// Interaction logic for NVideo.xaml
    /// </summary>
    public partial class NVideo : ClosableVideo, IInitializable, IHasInternalControls
    {

        /// <summary>
        /// Polls the player position; started in the constructor and by HandlePlayPause, stopped by
        /// Close and OnDeleted.
        /// </summary>
        private DispatcherTimer PositionRefresher;
        /// <summary>
        /// Media length in milliseconds, set in MediaOpened; it stays 0 until then, which keeps the
        /// timer tick from dividing by it.
        /// </summary>
        private double Duration;
        /// <summary>
        /// True only while the timer tick writes the slider, so MediaPlayerPostion ignores the
        /// ValueChanged that this write raises.
        /// </summary>
        private bool IsTimer = false;
        public bool IsPlaying;
        /// <summary>
        /// True until MediaOpened fires; while true, HandlePlayPause assigns the Source before
        /// playing and touch drags do not move the slider.
        /// </summary>
        private bool IsClosed = false;
        private bool Paused;
        private bool Stopped;
        /// <summary>
        /// Set when a touch lands on the slider and cleared on touch up; gates touch-drag seeking
        /// in NVideo_TouchMove.
        /// </summary>
        private bool IsMediaPositionChanging = false;
        private double LastValue;
        private Panel CurrentParent;

        public event DropLayerEventHandler ScreenCaptured;
        protected static readonly ILog log = LogManager.GetLogger(typeof(NVideo));

        public MetaDataInfo MetaData { get; set; }

        public NVideo(string source, MetaDataInfo metaData = null) : base(source)
        {
            InitializeComponent();

            try
            {
                // The default size is 400×225 device pixels, converted to display pixels for the
                // current screen scaling.
                var sizes = JSONParser.DispUtil.DevicePixelsToDisplayPixels(400, 225);
                this.Width = Convert.ToInt32(sizes.Item1);
                this.Height = Convert.ToInt32(sizes.Item2);
                if(metaData != null)
                {
                    // Copies only Key and Bucket into a new instance instead of keeping the
                    // caller's object.
                    MetaData = new MetaDataInfo()
                    {
                        Key = metaData.Key,
                        Bucket = metaData.Bucket
                    };
                }

                IsMediaPositionChanging = false;
                LastValue = double.NaN;

                // Marks the media as not yet opened; the Source is not set here, so nothing loads
                // until the first play.
                IsClosed = true;

                // Manual behavior is what lets Play, Pause and Stop be called from code on a
                // MediaElement.
                PlayerObj.LoadedBehavior = System.Windows.Controls.MediaState.Manual;
                PlayerObj.UnloadedBehavior = System.Windows.Controls.MediaState.Manual;

                PlayerObj.MediaOpened += PlayerObj_MediaOpened;
                PlayerObj.MediaEnded += PlayerObj_MediaEnded;
                PlayerObj.Loaded += PlayerObj_Loaded;

                PositionRefresher = new DispatcherTimer();
                PositionRefresher.Interval = new TimeSpan(0, 0, 0, 0, 400); // every 400ms
                PositionRefresher.Tick += PositionRefresher_Tick;
                // The tick does nothing until IsPlaying is set and Duration is known, so starting
                // it before any media is open only produces empty ticks.
                PositionRefresher.Start();

                this.TouchMove += NVideo_TouchMove;
                this.TouchUp += NVideo_TouchUp;

                this.MouseEnter += NVideo_MouseEnter;
                this.MouseLeave += NVideo_MouseLeave;

                MediaPosition.PreviewTouchDown += NVideo_PreviewTouchDown;

                VideoGrid.Children.Add(NotFoundText);
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                log.Debug(ex.StackTrace);
            }
        }

        /// <summary>
        /// The footer controls are shown only while the mouse is over the control.
        /// </summary>
        private void NVideo_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            FooterGrid.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void NVideo_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            FooterGrid.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Re-applies the recorded Stopped or Paused state to the MediaElement each time it raises
        /// Loaded.
        /// </summary>
        private void PlayerObj_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Stopped)
                {
                    PlayerObj.Stop();
                }

                if (Paused)
                {
                    PlayerObj.Pause();
                }
            }
            catch(Exception ex)
            {
                log.Debug(ex.Message);
                log.Debug(ex.StackTrace);
            }
        }

        private void NVideo_PreviewTouchDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            IsMediaPositionChanging = true;
        }

        /// <summary>
        /// Ends a touch seek and shows the footer again.
        /// </summary>
        private void NVideo_TouchUp(object sender, System.Windows.Input.TouchEventArgs e)
        {
            IsMediaPositionChanging = false;
            LastValue = double.NaN;
            FooterGrid.Visibility = System.Windows.Visibility.Visible;
        }

        private void NVideo_TouchMove(object sender, System.Windows.Input.TouchEventArgs e)
        {
            // Maps the touch X, measured against this control, to a slider value proportionally: X
            // = 150 on a 300-wide slider with Maximum 100 gives 50, which then seeks through
            // MediaPosition_ValueChanged.
            if(IsMediaPositionChanging && !IsClosed)
            {
                double change = e.GetTouchPoint(this).Position.X;
                this.MediaPosition.Value = (change * this.MediaPosition.Maximum) / this.MediaPosition.ActualWidth;
            }
        }

        /// <summary>
        /// On reaching the end, shows the play icon and rewinds to zero; IsPlaying is left
        /// unchanged.
        /// </summary>
        private void PlayerObj_MediaEnded(object sender, RoutedEventArgs e)
        {
            try
            {
                (PlayStopBtn.Content as System.Windows.Controls.ContentControl).ContentTemplate = System.Windows.Application.Current.FindResource("RoundedPlayIcon") as DataTemplate;
                PlayerObj.Stop();
                PlayerObj.Position = new TimeSpan(0);
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                log.Debug(ex.StackTrace);
            }
        }

        /// <summary>
        /// NaturalDuration.TimeSpan throws when the media has no known duration; the exception is
        /// logged and IsClosed is still cleared below.
        /// </summary>
        private void PlayerObj_MediaOpened(object sender, RoutedEventArgs e)
        {
            try
            {
                Duration = PlayerObj.NaturalDuration.TimeSpan.TotalMilliseconds;
                // Formats, for example, 95 seconds as 00:01:35.
                PlayerDurationTxt.Text = TimeSpan.FromSeconds(PlayerObj.NaturalDuration.TimeSpan.TotalSeconds).ToString(@"hh\:mm\:ss");
                this.PlayerPositionTxt.Text = MediaPosition.Value.ToString();
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                log.Debug(ex.StackTrace);
            }

            IsClosed = false;
        }

        private void PositionRefresher_Tick(object sender, EventArgs e)
        {
            try
            {
                // Converts the position to a percentage: 30 000 ms into a 120 000 ms file gives
                // 25.
                if (IsPlaying && Duration > 0)
                {
                    // Brackets the slider write so the resulting ValueChanged is not turned back
                    // into a seek.
                    IsTimer = true;
                    this.MediaPosition.Value = (double)(PlayerObj.Position.TotalMilliseconds / Duration * 100.0);
                    this.PlayerPositionTxt.Text = PlayerObj.Position.ToString(@"hh\:mm\:ss");
                    IsTimer = false;
                }
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                log.Debug(ex.StackTrace);
            }
        }

        private void PlayStopBtn_Click(object sender, RoutedEventArgs e)
        {
            HandlePlayPause();
        }

        private void StopBtn_Click(object sender, RoutedEventArgs e)
        {
            HandleStop();
        }

        private void MediaPosition_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            MediaPlayerPostion(e.NewValue);
        }

        /// <summary>
        /// Converts a 0–100 percentage into an absolute position: seek 25 on a 120 000 ms file
        /// gives 30 000 ms. Reading NaturalDuration before the media opens throws, and that
        /// exception is only logged.
        /// </summary>
        private void MediaPlayerPostion(double seek)
        {
            try
            {
                if (!IsTimer)
                {
                    PlayerObj.Position = new TimeSpan(0, 0, 0, 0, (int)(seek * PlayerObj.NaturalDuration.TimeSpan.TotalMilliseconds / 100.0));
                }
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                log.Debug(ex.StackTrace);
            }
        }

        private void PlayStopBtn_TouchDown(object sender, TouchEventArgs e)
        {
            HandlePlayPause();
        }

        /// <summary>
        /// Plays when not playing, stopped, paused or not yet opened, and otherwise pauses. Either
        /// way the button icon switches to show the next action, and Stopped is cleared.
        /// </summary>
        private void HandlePlayPause()
        {
            try
            {
                if (!IsPlaying || Stopped || Paused || IsClosed)
                {
                    if (IsClosed)
                    {
                        // On the first play after construction, assigns the Source from the base
                        // Path; MediaOpened will then clear IsClosed.
                        PlayerObj.Source = new Uri(Path);
                    }

                    PlayerObj.Play();
                    // Makes sure the position timer is running.
                    PositionRefresher.Start();
                    IsPlaying = true;
                    Paused = false;
                    (PlayStopBtn.Content as System.Windows.Controls.ContentControl).ContentTemplate = System.Windows.Application.Current.FindResource("RoundPauseIcon") as DataTemplate;
                }
                else
                {
                    PlayerObj.Pause();
                    Paused = true;
                    (PlayStopBtn.Content as System.Windows.Controls.ContentControl).ContentTemplate = System.Windows.Application.Current.FindResource("RoundedPlayIcon") as DataTemplate;
                }

                Stopped = false;
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                log.Debug(ex.StackTrace);
            }
        }

        /// <summary>
        /// Pauses from outside without touching IsPlaying, so the next HandlePlayPause resumes
        /// because Paused is true.
        /// </summary>
        public void PauseVideo()
        {
            PlayerObj.Pause();
            Paused = true;
            (PlayStopBtn.Content as System.Windows.Controls.ContentControl).ContentTemplate = System.Windows.Application.Current.FindResource("RoundedPlayIcon") as DataTemplate;
        }

        /// <summary>
        /// Resets to the start. Setting the slider to 0 raises ValueChanged, which seeks to 0 again
        /// through MediaPlayerPostion because IsTimer is false.
        /// </summary>
        private void HandleStop()
        {
            (PlayStopBtn.Content as System.Windows.Controls.ContentControl).ContentTemplate = System.Windows.Application.Current.FindResource("RoundedPlayIcon") as DataTemplate;
            PlayerObj.Stop();
            IsPlaying = false;
            PlayerObj.Position = new TimeSpan(0);
            MediaPosition.Value = 0;
            Stopped = true;
            Paused = false;
        }

        private void UserControl_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
        }

        /// <summary>
        /// Switching UnloadedBehavior to Close makes the MediaElement release the media when it is
        /// unloaded, which Manual does not do.
        /// </summary>
        public override void Close()
        {
            this.PlayerObj.UnloadedBehavior = System.Windows.Controls.MediaState.Close;
            HandleStop();
            PositionRefresher.Stop();
            base.Close();
        }

        /// <summary>
        /// Unlike Close, this releases the media right away with PlayerObj.Close and does not call
        /// base.Close.
        /// </summary>
        public override void OnDeleted()
        {
            HandleStop();
            PositionRefresher.Stop();
            this.PlayerObj.Close();
        }

        public void Init()
        {
        }

        protected override VideoPlaceHolder CreatePlaceHolder(string path)
        {
            return new NVideoPlaceHolder(path);
        }

        /// <summary>
        /// Marks slider touches as handled so they stop travelling further along the route.
        /// </summary>
        private void MediaPosition_TouchDown(object sender, TouchEventArgs e)
        {
            e.Handled = true;
        }

        private void FullScreenBtn_Click(object sender, RoutedEventArgs e)
        {
        }

        private void ScreenShotBtn_MouseEnter(object sender, MouseEventArgs e)
        {
            FooterGrid.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void ScreenShotBtn_TouchEnter(object sender, TouchEventArgs e)
        {
            FooterGrid.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void PlayStopBtn_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            HandlePlayPause();
        }

        /// <summary>
        /// Keeps mouse presses on the video surface from going further.
        /// </summary>
        private void PlayerObj_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Captures the screen area covered by the video: the rectangle starts at the parent's
        /// BasePosition shifted down 50 units and has the size of VideoGrid. The parent must be a
        /// Composition.GroupCanvas. The image is wrapped in an NRectImage and passed to
        /// ScreenCaptured subscribers.
        /// </summary>
        private void ScreenShotBtn_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            FooterGrid.Visibility = System.Windows.Visibility.Collapsed;
            var pointRelative = (Parent as Composition.GroupCanvas).BasePosition;
            var screenshotImage = new NRectImage(ScreenshotHelper.GetWPFScreenShot(
                new Rect(
                    pointRelative.X, 
                    pointRelative.Y + 50,                 
                    VideoGrid.ActualWidth, 
                    VideoGrid.ActualHeight)));

            ScreenCaptured?.Invoke(this, new DropLayerEventArgs(screenshotImage));

        }

        /// <summary>
        /// Skips ahead 10 slider units, which is 10 percent of the duration: at 40 on a 120 000 ms
        /// file this seeks to 60 000 ms.
        /// </summary>
        private void ForwardBtn_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            MediaPlayerPostion(MediaPosition.Value + 10);
        }

        /// <summary>
        /// Steps back 10 percent in the same way.
        /// </summary>
        private void BackwardBtn_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            MediaPlayerPostion(MediaPosition.Value - 10);
        }

        private void CloseBtn_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }
    }
}
