/*
 * Shows a web video in an embedded CefSharp Chromium browser, pointed at an embed URL built from
 * the link the control was created with. Init creates the browser only when Cef is already
 * initialized, sizes it to the control less 50 units of height, and adds it to VideoGrid. Touch
 * and stylus presses are turned into synthetic left clicks through the browser host, and vertical
 * touch drags into wheel events. The IsTouchDown and IsMouseDown flags coordinate these with the
 * mouse events WPF raises for the same input. Becoming visible or hidden reloads the page, and
 * OnDeleted disposes the browser, which a later touch recreates.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using TELVAREN.WPF.Controls.Player.PlaceHolder;
using System.Windows;
using TELVAREN.Utils.IO;
using CefSharp;
using Newtonsoft.Json;
using CefSharp.Wpf;
using System.Windows.Input;
using System.Threading.Tasks;
using log4net;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Timers;
using System.Windows.Shapes;
using TELVAREN.WPF.Controls.Interfaces;
using TELVAREN.WPF.Controls.SearchLogic;

namespace TELVAREN.WPF.Controls.Player
{
    /// <summary>
    /// Interaction logic for YoutubeVideo.xaml
    /// </summary>
    public partial class YoutubeVideo : ClosableVideo, IPersistent, IInitializable, IHasInternalControls
    {
        public MetaDataInfo MetaData { get; set; }
        /// <summary>
        /// Null until Init succeeds, and null again after OnDeleted.
        /// </summary>
        public ChromiumWebBrowser VideoControl;
        /// <summary>
        /// True from browser_TouchDown until touch up or leave; during that time a left button is
        /// held down in the browser.
        /// </summary>
        private bool IsMouseDown = false;
        private Point? LastSavedPoint = null;
        private IBrowserHost host;
        /// <summary>
        /// Set by PerformDesiredAction so that the next mouse down WPF raises for the same touch is
        /// swallowed once.
        /// </summary>
        private bool IsTouchDown = false;
        /// <summary>
        /// The address PauseVideo sends the browser back to; Init replaces it with the embed URL.
        /// </summary>
        private string CurrentAddress = BLANK_URL;

        protected static readonly ILog log = LogManager.GetLogger(typeof(YoutubeVideo));
        private static string BLANK_URL = "about:blank";

        public YoutubeVideo(string link, int width = 320, int height = 240, MetaDataInfo metaData = null) : base(link)
        {
            // Size is set before Init runs because Init copies Width and Height onto the browser.
            var sizes = JSONParser.DispUtil.DevicePixelsToDisplayPixels(400, 225);
            this.Width = Convert.ToInt32(sizes.Item1);
            this.Height = Convert.ToInt32(sizes.Item2);
            InitializeComponent();
            if(metaData != null)
            {
                MetaData = new MetaDataInfo()
                {                  
                    Key = metaData.Key,
                    Bucket = metaData.Bucket
                };
            }
            Init();
        }

        public void Init()
        {
            try
            {
                if (CefSharp.Cef.IsInitialized)
                {
                    VideoControl = new ChromiumWebBrowser();
                    VideoControl.BrowserSettings.Plugins = CefState.Enabled;
                    VideoControl.Focusable = true;
                    CurrentAddress = GetEmbedUrlFromLink(Path);
                    VideoControl.Address = CurrentAddress;
                    VideoControl.PreviewMouseDown += VideoControl_PreviewMouseDown;
                    VideoControl.PreviewTouchDown += VideoControl_PreviewTouchDown;
                    VideoControl.PreviewStylusDown += VideoControl_PreviewStylusDown;


                    RenderOptions.SetBitmapScalingMode(VideoControl, BitmapScalingMode.HighQuality);
                    VideoControl.LoadingStateChanged += BrowserLoadingStateChanged;

                    VideoControl.Width = this.Width;
                    // Keeps 50 units of the control's height outside the browser.
                    VideoControl.Height = this.Height - 50;

                    VideoGrid.Children.Add(VideoControl);
                }
                else
                {
                    log.Debug("Cef not initialized!");
                }

            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                log.Debug(ex.StackTrace);
            }
        }

        private void VideoControl_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            var touchPos = e.GetTouchPoint(VideoControl);
            PerformDesiredAction(touchPos.Position.X, touchPos.Position.Y);
            e.Handled = true;
        }

        private void VideoControl_PreviewStylusDown(object sender, StylusDownEventArgs e)
        {
            var x = e.GetPosition(VideoControl);
            PerformDesiredAction(x.X, x.Y);
            e.Handled = true;
        }

        /// <summary>
        /// Clicks at the given point by sending left down, waiting 120 ms on the calling thread,
        /// then sending left up; coordinates are truncated to whole pixels.
        /// </summary>
        private void PerformDesiredAction(double x, double y)
        {
            IsTouchDown = true;
            host = VideoControl.GetBrowserHost();
            host.SendMouseClickEvent((int)x, (int)y, MouseButtonType.Left, false, 1, CefEventFlags.None);
            System.Threading.Thread.Sleep(120);
            host.SendMouseClickEvent((int)x, (int)y, MouseButtonType.Left, true, 1, CefEventFlags.None);
        }

        /// <summary>
        /// Swallows the mouse down that follows a touch already delivered as a click, so the
        /// browser does not get a second click; a plain mouse press passes through.
        /// </summary>
        private void VideoControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (IsTouchDown)
            {
                e.Handled = true;
                IsTouchDown = false;
            }
        }

        /// <summary>
        /// Both branches reload the page through PauseVideo and differ only in the argument and the
        /// log line.
        /// </summary>
        private void Frame_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Console.WriteLine("Visible changed old:" + e.OldValue?.ToString() +" new:" + e.NewValue?.ToString());
            if (this.IsVisible)
            {
                Console.WriteLine("is visible resume video");
                PauseVideo(false);
                return;
            }
            Console.WriteLine("is not visible pause video");
            PauseVideo(true);

        }

        /// <summary>
        /// Reloads the current embed page by clearing Address and assigning CurrentAddress again;
        /// the pause argument does not change what happens. Nothing is done when the browser is
        /// missing or disposed.
        /// </summary>
        public async Task PauseVideo(bool pause)
        {
            if(VideoControl != null && !VideoControl.IsDisposed)
            {
                VideoControl.Address = string.Empty;
                VideoControl.Address = CurrentAddress;
            }
        }

        /// <summary>
        /// Converts a vertical drag into wheel deltas: moving from Y 200 to Y 180 sends -20. The
        /// first move only records the point, so its delta is 0.
        /// </summary>
        private void browser_TouchMove(object sender, TouchEventArgs e)
        {
            if (host != null && IsMouseDown == true)
            {
                var pos = e.GetTouchPoint(this).Position;

                if (LastSavedPoint == null)
                {
                    LastSavedPoint = pos;
                }

                var x = (int)pos.X;
                var y = (int)pos.Y;
                var scrollX = (int)pos.X;
                var scrollY = (int)pos.Y - (int)LastSavedPoint.Value.Y;

                host.SendMouseWheelEvent(x, y, 0, scrollY, CefEventFlags.MiddleMouseButton);

                LastSavedPoint = pos;
            }
        }

        /// <summary>
        /// Recreates the browser if it was disposed or never made, then presses the left button at
        /// the touch point unless one is already held.
        /// </summary>
        private void browser_TouchDown(object sender, TouchEventArgs e)
        {
            if (VideoControl == null || VideoControl.IsDisposed)
            {
                Init();
            }

            host = VideoControl.GetBrowserHost();

            if (host != null && IsMouseDown == false)
            {
                var pos = e.GetTouchPoint(this).Position;
                var x = (int)pos.X;
                var y = (int)pos.Y;

                host.SendMouseClickEvent(x, y, MouseButtonType.Left, false, 1, CefEventFlags.None);
            }

            IsMouseDown = true;
        }

        /// <summary>
        /// Releases the left button at the point where the touch left the control and clears the
        /// drag state.
        /// </summary>
        private void browser_TouchLeave(object sender, TouchEventArgs e)
        {
            if (host != null && IsMouseDown == true)
            {
                var pos = e.GetTouchPoint(this).Position;

                var x = (int)pos.X;
                var y = (int)pos.Y;

                host.SendMouseClickEvent(x, y, MouseButtonType.Left, true, 1, CefEventFlags.None);
            }

            IsMouseDown = false;
            LastSavedPoint = null;
        }

        /// <summary>
        /// Clears the drag state without sending a button-up to the browser.
        /// </summary>
        private void browser_TouchUp(object sender, TouchEventArgs e)
        {
            IsMouseDown = false;
            LastSavedPoint = null;
        }

        private static void BrowserLoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
            if (e.IsLoading)
            {
                log.Info("Cef browser is loading");
            }
            else
            {
                log.Info("Cef browser is loaded");
            }
        }

        /// <summary>
        /// Links containing vimeo or dailymotion are returned unchanged. Otherwise a watch link
        /// becomes an embed link, everything from the first &amp; is dropped, and fs=0 and
        /// modestbranding=1 are appended: youtube.com/watch?v=abc&amp;t=5 becomes
        /// youtube.com/embed/abc?fs=0&amp;modestbranding=1. Any exception, such as from a null
        /// link, returns the link as given.
        /// </summary>
        private string GetEmbedUrlFromLink(string link)
        {
            try
            {
                string url = link;
                if (!link.Contains("vimeo") && !link.Contains("dailymotion"))
                {
                    if(link.Contains("watch"))
                    {
                        url = link.Replace("watch?v=", "embed/");
                        if(url.Contains("&"))
                        {
                            url = url.Substring(0, url.IndexOf("&"));
                        }
                    }
                    // A link without watch still gets these parameters appended, even if it
                    // already has a query string.
                    url += "?fs=0";
                    url += "&modestbranding=1";                 
                }

                log.Debug("EmbedUrl:" + url);
                return url;
            }
            catch
            {
                return link;
            }
        }

        /// <summary>
        /// Disposes the browser and clears the field so that browser_TouchDown will call Init
        /// again.
        /// </summary>
        public override void OnDeleted()
        {
            if (VideoControl != null)
            {
                VideoControl.Dispose();
                VideoControl = null;
            }
        }

        public void InitAfterDeserialization()
        {
        }


        protected override VideoPlaceHolder CreatePlaceHolder(string path)
        {
            return new YoutubePlaceHolder(path);
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void CloseBtn_PreviewStylusDown(object sender, StylusDownEventArgs e)
        {
            Close();
        }

        private void CloseBtn_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            Close();
        }
    }
}
