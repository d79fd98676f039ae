/*
 * Hosts a Chromium browser at a fixed 1280x720 size in the frame's player content on a white
 * background, and turns raw touch input into browser input. Touch down sends a left-button press,
 * a drag while pressed sends vertical wheel events so the page scrolls, and touch up or leave
 * sends the release and clears the drag state. The browser host is fetched lazily on the first
 * touch. When the frame closes, the browser is disposed, the control closes and UnCheckEvent is
 * raised.
 */
using CefSharp;
using CefSharp.Wpf;
using TELVAREN.WPF.Controls.Extensions;
using TELVAREN.WPF.Controls.Interfaces;
using log4net;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace TELVAREN.WPF.Controls.Player
{
    /// <summary>
    /// Interaction logic for WebWidgets.xaml
    /// </summary>
    public partial class WebWidgets : ClosableVideo, IInitializable, IHasInternalControls
    {
        public event EventHandler UnCheckEvent;

        protected static readonly ILog log = LogManager.GetLogger(typeof(WebWidgets));
        public ChromiumWebBrowser VideoControl;        
        /// <summary>
        /// True between a touch down and the matching up or leave; it gates move and release
        /// handling.
        /// </summary>
        private bool IsMouseDown = false;
        /// <summary>
        /// The previous touch point during a drag, used to work out the scroll delta; null when no
        /// drag is active.
        /// </summary>
        private Point? LastSavedPoint = null;
        IBrowserHost host;
        public WebWidgets(string link):base(link)
        {
            InitializeComponent();
            Init();
        }

        public void Init()
        {
            try
            {
                if (Cef.IsInitialized)
                {
                    VideoControl = new ChromiumWebBrowser();
                    VideoControl.BrowserSettings.Plugins = CefState.Enabled;
                    VideoControl.Width = 1280;
                    VideoControl.Height = 720;
                    VideoControl.Focusable = true;
                    var uri = GetEmbedUrlFromLink(Path);
                    VideoControl.Address = uri;
                    VideoControl.TouchDown += this.browser_TouchDown;
                    VideoControl.TouchMove += this.browser_TouchMove;
                    VideoControl.TouchUp += this.browser_TouchUp;
                    VideoControl.TouchLeave += this.browser_TouchLeave;
                
                    RenderOptions.SetBitmapScalingMode(VideoControl, BitmapScalingMode.HighQuality);
                    JsHandler customJsHandler = new JsHandler();
                    VideoControl.JsDialogHandler = customJsHandler;
                    // Clears the frame's content so the browser is the only child.
                    Frame.PlayerContent.Children.Clear();
                    Frame.PlayerContent.Children.Add(VideoControl);
                    Frame.PlayerContent.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 255, 255));
                    VideoControl.LoadingStateChanged += BrowserLoadingStateChanged;
                }
                else
                {
                    log.Debug("Cef not initialized!");
                }
            }
            catch (Exception ex)
            {
                var grid = new Grid();
                grid.Background = Brushes.Black;
                grid.Width = 1280;
                grid.Height = 720;
                TextBlock errorMsgTxt = new TextBlock { FontFamily = System.Windows.Application.Current.FindResource("Poppins") as FontFamily, Text = "Could not open this file!", Foreground = Brushes.White, FontSize = 14, VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center };
                grid.Children.Add(errorMsgTxt);
                Frame.PlayerContent.Children.Add(grid);
            }
            // Subscribed whether or not setup succeeded, so closing the frame still closes the
            // control and raises UnCheckEvent.
            Frame.Closed += Frame_Closed;

        }
        /// <summary>
        /// Coordinates come from this control rather than the browser, so any offset between the
        /// two is included in what the host receives.
        /// </summary>
        void browser_TouchMove(object sender, TouchEventArgs e)
        {
            if (this.host != null && this.IsMouseDown)
            {
                Point point = e.GetTouchPoint(this).Position;
                // On the first move of a drag the saved point equals the current one, so the delta
                // is zero.
                if (!LastSavedPoint.HasValue)
                    LastSavedPoint = point;
                int x = (int)point.X;
                int y = (int)point.Y;
                int horizontal = (int)LastSavedPoint.Value.Y;

                // Example: previous Y 300, current Y 280 gives a vertical delta of -20; horizontal
                // holds the previous Y despite its name.
                this.host.SendMouseWheelEvent(x, y, 0, y - horizontal, CefEventFlags.MiddleMouseButton);
                this.LastSavedPoint = new Point?(point);
            }
        }
        void browser_TouchDown(object sender, TouchEventArgs e)
        {
            // Fetches the host on first use; if the underlying browser does not exist yet, host
            // stays null and no press is sent.
            if (this.host == null)
            {
                IBrowser browser = (this.VideoControl as IWebBrowser).GetBrowser();
                if (browser != null)
                    this.host = browser.GetHost();
            }
            // A second touch while already pressed sends no new press, but IsMouseDown is still
            // set afterwards.
            if (this.host != null && !this.IsMouseDown)
            {
                Point point = e.GetTouchPoint(this).Position;
                int x = (int)point.X;
                int y = (int)point.Y;
                this.host.SendMouseClickEvent(x, y, MouseButtonType.Left, false, 1, CefEventFlags.None);
            }
            this.IsMouseDown = true;
        }
        /// <summary>
        /// Treats leaving the browser like a release so the page does not stay in a pressed state.
        /// </summary>
        void browser_TouchLeave(object sender, TouchEventArgs e)
        {
            if (this.host != null && this.IsMouseDown)
            {
                Point point = e.GetTouchPoint(this).Position;
                int x = (int)point.X;
                int y = (int)point.Y;
                this.host.SendMouseClickEvent(x, y, MouseButtonType.Left, true, 1, CefEventFlags.None);
            }
            this.IsMouseDown = false;
            LastSavedPoint = null;
        }
        void browser_TouchUp(object sender, TouchEventArgs e)
        {
            if (this.host != null && this.IsMouseDown)
            {
                Point point = e.GetTouchPoint(this).Position;
                this.host.SendMouseClickEvent((int)point.X, (int)point.Y, MouseButtonType.Left, true, 1, CefEventFlags.None);
            }
            this.IsMouseDown = false;
            LastSavedPoint = null;
        }
        /// <summary>
        /// Only logs loading transitions; it touches no instance state, which is why it can be
        /// static.
        /// </summary>
        private static void BrowserLoadingStateChanged(Object sender, LoadingStateChangedEventArgs e)
        {
            if (e.IsLoading)
                log.Info("Cef browser is loading");
            else
                log.Info("Cef browser is loaded");
        }
        private void Frame_Closed(object sender, EventArgs e)
        {
            // Disposes the browser before closing, then notifies listeners with null event
            // arguments.
            VideoControl?.Dispose();
            Close();
            UnCheckEvent?.Invoke(this, null);
        }

        /// <summary>
        /// Logs the link and returns it unchanged.
        /// </summary>
        private string GetEmbedUrlFromLink(string link)
        {
            try
            {
                string embedUrl = link;
                log.Debug("EmbedUrl:" + embedUrl);
                return embedUrl;
            }
            catch
            {
                return link;
            }
        }

        public override void OnDeleted()
        {
            try
            {
                // Throws if VideoControl was never created; the exception is caught and only
                // logged.
                VideoControl.Dispose();
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                log.Debug(ex.StackTrace);
            }
        }

        public override void Release()
        {
            // Hands release entirely to the frame.
            Frame.Release();
        }

        protected override Player.PlaceHolder.VideoPlaceHolder CreatePlaceHolder(string path)
        {
            return new Player.PlaceHolder.WebWidgetPlaceHolder(path);
        }
    }
}
