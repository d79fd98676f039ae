/*
 * Hosts a VLC-backed video player inside a closable canvas item, with a footer of playback, seek
 * and screenshot controls. The constructor sizes the control, picks the native libvlc folder that
 * matches the process bitness, and calls Init, which creates the player, loads Path and subscribes
 * to the player's events. Those events arrive off the UI thread, so each handler marshals onto the
 * Dispatcher to update the time labels, the 0–100 position slider and the play/pause icon. The
 * IsTimer flag keeps the slider updates made by code from being read back as a user seek.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using TELVAREN.Utils.IO;
using TELVAREN.Utils.ScreenShot;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.WPF.Controls.DropLayer;
using TELVAREN.WPF.Controls.Interfaces;
using TELVAREN.WPF.Controls.Player.PlaceHolder;
using TELVAREN.WPF.Controls.SearchLogic;
using log4net;
using Vlc.DotNet.Core;
using Vlc.DotNet.Wpf;
using Point = System.Windows.Point;
namespace TELVAREN.WPF.Controls.Player {
	public partial class HttpsVideo : ClosableVideo, IPersistent, IHasInternalControls {
		protected static readonly ILog log = LogManager.GetLogger(typeof(HttpsVideo));
		private readonly DirectoryInfo vlcLibDirectory;
		private VlcControl videoControl;
		/// <summary>
		/// Set only while MediaPlayer_PositionChanged writes the slider, so
		/// MediaPosition_ValueChanged can tell programmatic moves from user drags.
		/// </summary>
		private bool IsTimer;
		public HttpsVideo(string link, MetaDataInfo metaData = null) : base(link) {
			InitializeComponent();
			// 400×225 device pixels (16:9) are converted to display units before they become the
			// control's size.
			var dims = TELVAREN.WPF.Controls.JSONParser.DispUtil.DevicePixelsToDisplayPixels(400,225); 
			this.Width = Convert.ToInt32(dims.Item1);
			this.Height = Convert.ToInt32(dims.Item2);
			var currentAssemblyDirectoryName = new FileInfo(Assembly.GetEntryAssembly().Location).DirectoryName;
			// IntPtr.Size is 4 in a 32-bit process, so the win-x86 native libraries are loaded
			// there and win-x64 otherwise.
			vlcLibDirectory = new DirectoryInfo(System.IO.Path.Combine(currentAssemblyDirectoryName, "libvlc", IntPtr.Size == 4 ? "win-x86" : "win-x64"));
			videoControl = new VlcControl();
			mediaControl.Content = videoControl;
			this.MouseEnter += HttpsVideo_MouseEnter;
			this.MouseLeave += HttpsVideo_MouseLeave;
			this.TouchUp += HttpsVideo_TouchUp;
			if (metaData != null)
				MetaData = metaData;
			Init();
		}
		public MetaDataInfo MetaData { get; set; }
		public event DropLayerEventHandler ScreenCaptured;
		private void HttpsVideo_TouchUp(object sender, TouchEventArgs e) {
			FooterGrid.Visibility = Visibility.Visible;
		}
		private void HttpsVideo_MouseLeave(object sender, MouseEventArgs e) {
			FooterGrid.Visibility = Visibility.Hidden;
		}
		private void HttpsVideo_MouseEnter(object sender, MouseEventArgs e) {
			FooterGrid.Visibility = Visibility.Visible;
		}
		/// <summary>
		/// Puts the UI back in its start state. Then Path is loaded again on a thread-pool thread
		/// rather than inside the player's own event callback, so the next Play starts from the
		/// beginning.
		/// </summary>
		private void MediaPlayer_EndReached(object sender, VlcMediaPlayerEndReachedEventArgs e) {
			this.Dispatcher.Invoke(() =>
			{
				VlcVideoPosition.Text = TimeSpan.FromSeconds(0).ToString(@"hh\:mm\:ss");
				MediaPosition.Value = 0;
				((PlayPauseBtn.Content as System.Windows.Controls.Border).Child as System.Windows.Controls.ContentControl).ContentTemplate = Application.Current.FindResource("RoundedPlayIcon") as DataTemplate;
			});
			var player = videoControl.SourceProvider.MediaPlayer;
			var path = Path;
			if (!string.IsNullOrEmpty(path))
				System.Threading.ThreadPool.QueueUserWorkItem(_ => player.SetMedia(new Uri(path)));
		}
		/// <summary>
		/// Length is in milliseconds and Position is a 0–1 fraction. For a 120000 ms clip at
		/// position 0.25, length is 120 s, the label shows 00:00:30 and the slider gets 25.
		/// </summary>
		private void MediaPlayer_PositionChanged(object sender, VlcMediaPlayerPositionChangedEventArgs e) {
			long length = videoControl.SourceProvider.MediaPlayer.Length / 1000;
			
			var seconds = Math.Ceiling((double)(length * videoControl.SourceProvider.MediaPlayer.Position));
			IsTimer = true;
			// Invoke is synchronous, so any ValueChanged raised by setting the slider runs while
			// IsTimer is still true and does not seek.
			this.Dispatcher.Invoke(() =>
			{
				VlcVideoPosition.Text = TimeSpan.FromSeconds(seconds).ToString(@"hh\:mm\:ss");
				MediaPosition.Value = Math.Ceiling(videoControl.SourceProvider.MediaPlayer.Position * 100);
			});
			IsTimer = false;
		}
		private void MediaPlayer_Playing(object sender, VlcMediaPlayerPlayingEventArgs e) {
			
			this.Dispatcher.BeginInvoke(new Action(() =>
			{
				VlcVideoLength.Text = TimeSpan.FromSeconds(videoControl.SourceProvider.MediaPlayer.Length / 1000).ToString(@"hh\:mm\:ss");
			}));
		}
		/// <summary>
		/// Must run after the constructor builds videoControl and vlcLibDirectory, because every
		/// other player call goes through the MediaPlayer created here.
		/// </summary>
		private void Init() {
			videoControl.SourceProvider.CreatePlayer(vlcLibDirectory);
			if (!string.IsNullOrEmpty(Path))
				videoControl.SourceProvider.MediaPlayer.SetMedia(new Uri(Path));
			videoControl.SourceProvider.MediaPlayer.Playing += MediaPlayer_Playing;
			videoControl.SourceProvider.MediaPlayer.PositionChanged += MediaPlayer_PositionChanged;
			videoControl.SourceProvider.MediaPlayer.EndReached += MediaPlayer_EndReached;
		}
		public void SetMedia(string uri) {
			if (!string.IsNullOrEmpty(uri)) {
				Path = uri;
				videoControl.SourceProvider.MediaPlayer.SetMedia(new Uri(Path));
			}
		}
		/// <summary>
		/// Acts as a toggle for the footer button. It pauses when the player is playing, and
		/// otherwise plays and shows the pause icon. Nothing happens when no media path is set.
		/// </summary>
		public void Play() {
			if (Path == null) return;
			if (!videoControl.SourceProvider.MediaPlayer.IsPlaying()) {
				videoControl.SourceProvider.MediaPlayer.Play();
				((PlayPauseBtn.Content as System.Windows.Controls.Border).Child as System.Windows.Controls.ContentControl).ContentTemplate = Application.Current.FindResource("RoundPauseIcon") as DataTemplate;
			} else {
				videoControl.SourceProvider.MediaPlayer.Pause();
				((PlayPauseBtn.Content as System.Windows.Controls.Border).Child as System.Windows.Controls.ContentControl).ContentTemplate = Application.Current.FindResource("RoundedPlayIcon") as DataTemplate;
			}
		}
		/// <summary>
		/// Unlike Play, this only ever pauses and does nothing when playback is already stopped or
		/// paused.
		/// </summary>
		public void Pause() {
			if (videoControl.SourceProvider.MediaPlayer.IsPlaying()) {
				videoControl.SourceProvider.MediaPlayer.Pause();
				((PlayPauseBtn.Content as System.Windows.Controls.Border).Child as System.Windows.Controls.ContentControl).ContentTemplate = Application.Current.FindResource("RoundedPlayIcon") as DataTemplate;
			}
		}
		private void Stop() {
			videoControl.SourceProvider.MediaPlayer.Stop();
		}
		public override void Close() {
			base.Close();
		}
		/// <summary>
		/// Releases the VLC control and clears the reference. Disposal failures are only logged, so
		/// deletion continues.
		/// </summary>
		public override void OnDeleted() {
			try {
				if (this.videoControl != null) {
					this.videoControl.Dispose();
					this.videoControl = null;
				}
			} catch (Exception err) {
				log.Debug("Frame_Closed onDelete disposing exception");
				log.Debug(err.Message);
				log.Debug(err.StackTrace);
			}
		}
		protected override VideoPlaceHolder CreatePlaceHolder(string path) {
			return new YoutubePlaceHolder(path);
		}
		/// <summary>
		/// Maps the 0–100 slider value back to the player's 0–1 Position. Example: 40 becomes 0.4.
		/// The labels are then refreshed immediately.
		/// </summary>
		private void MediaPosition_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
			var newValue = (float)e.NewValue / 100;
			if (IsTimer == false) {
				videoControl.SourceProvider.MediaPlayer.Position = newValue;
				MediaPlayer_PositionChanged(this, null);
			}
		}
		/// <summary>
		/// The footer is hidden first so it does not appear in the capture. The capture rectangle
		/// starts at the parent GroupCanvas's BasePosition, so this assumes the control's direct
		/// parent is a GroupCanvas.
		/// </summary>
		private void TakeScreenShot() {
			FooterGrid.Visibility = Visibility.Hidden;
			Point basePosition = (this.Parent as GroupCanvas).BasePosition;
			var bit = ScreenshotHelper.GetWPFScreenShot(new Rect(basePosition.X, basePosition.Y + 50, VideoGrid.ActualWidth, VideoGrid.ActualHeight));
			var nrg = new Images.NRectImage(bit);
			ScreenCaptured?.Invoke(this, new DropLayerEventArgs(nrg));
		}
		/// <summary>
		/// Marks the touch as handled so it does not bubble past the slider to the surrounding
		/// control.
		/// </summary>
		private void MediaPosition_TouchDown(object sender, TouchEventArgs e) {
			e.Handled = true;
		}
		private void ScreenShotBtn_MouseEnter(object sender, MouseEventArgs e) {
			FooterGrid.Visibility = Visibility.Hidden;
		}
		private void ScreenShotBtn_TouchEnter(object sender, TouchEventArgs e) {
			FooterGrid.Visibility = Visibility.Hidden;
		}
		private void ScreenShotBtn_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
			TakeScreenShot();
		}
		/// <summary>
		/// Marks mouse-down on the video surface as handled during the preview phase, so later
		/// handlers do not act on it.
		/// </summary>
		private void VideoGrid_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
			e.Handled = true;
		}
		private void PlayPauseBtn_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
			Play();
		}
		private void ForwardBtn_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
			// Moves forward by a tenth of the clip's length, since Position is a fraction. The
			// labels are then refreshed by hand.
			videoControl.SourceProvider.MediaPlayer.Position += 0.1f;
			MediaPlayer_PositionChanged(this, null);
		}
		private void BackwardBtn_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
			videoControl.SourceProvider.MediaPlayer.Position -= 0.1f;
			MediaPlayer_PositionChanged(this, null);
		}
		private void CloseBtn_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
			base.Close();
		}
	}
}
