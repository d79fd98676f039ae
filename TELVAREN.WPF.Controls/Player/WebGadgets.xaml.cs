/*
 * Hosts a CefSharp Chromium browser in the player's content area, sized to about five sixths of
 * the screen, and loads the link given to the constructor. Touch and stylus presses are forwarded
 * to the browser host as a left-button press, and releases as a left-button release, so the page
 * sees them as mouse clicks. A flag set on each press makes the handler swallow the next
 * mouse-down that WPF raises. The host reference is refreshed on every press and whenever a frame
 * finishes loading. The screenshot button raises ScreenCaptured with an image of the player
 * content, and the close button closes the control and disposes the browser.
 */
using CefSharp;
using CefSharp.Wpf;
using TELVAREN.WPF.Controls.Buttons;
using TELVAREN.WPF.Controls.DropLayer;
using TELVAREN.WPF.Controls.Extensions;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Images;
using TELVAREN.WPF.Controls.Interfaces;
using TELVAREN.WPF.Controls.Player.PlaceHolder;
using TELVAREN.Utils.ScreenShot;
using log4net;
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace TELVAREN.WPF.Controls.Player
{
    /// <summary>
    /// Interaction logic for WebGadgets.xaml
    /// </summary>
    public partial class WebGadgets : ClosableVideo, IInitializable, IHasInternalControls
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(WebGadgets));
        /// <summary>
        /// Stays null when Cef is not initialized, so callers must allow for a missing browser.
        /// </summary>
        public ChromiumWebBrowser Browser;
        private bool IsTouchDown = false;
        /// <summary>
        /// Null until a frame has loaded or a press has fetched it; the release handlers use
        /// null-conditional calls, so a release before then is dropped.
        /// </summary>
        IBrowserHost host;
        private Point? LastSavedPoint = null;
        public event DropLayerEventHandler ScreenCaptured;
        /// <summary>
        /// Holds the coordinates of the most recent press that reached the host.
        /// </summary>
        private Point lastPoint = new Point();
        public WebGadgets(string link):base(link)
        {
            InitializeComponent();
            Init();
        }

        public void Init()
        {
            try
            {
                // When Cef is not initialized, nothing is created, PlayerObj keeps its current
                // content and the failure is only logged.
                if (Cef.IsInitialized)
                {
                    Browser = new ChromiumWebBrowser();
                    Browser.BrowserSettings.Plugins = CefState.Enabled;
                    // Example: a 1920x1080 screen gives a 1600x900 root grid.
                    RootGrid.Width = StaticHelper.ScreenWidth * 0.8333333333333334;
                    RootGrid.Height = StaticHelper.ScreenHeight * 0.8333333333333334;
                    Browser.Focusable = true;
                    var url = GetEmbedUrlFromLink(Path);
                    Browser.Address = url;
                    Browser.PreviewMouseRightButtonUp += Browser_PreviewMouseRightButtonUp;
                    Browser.PreviewMouseDown += Browser_PreviewMouseDown;
                    Browser.PreviewTouchDown += Browser_PreviewTouchDown;
                    Browser.PreviewStylusDown += Browser_PreviewStylusDown;
                    Browser.FrameLoadEnd += Browser_FrameLoadEnd;
                    // Leaving the browser clears the press state but sends no release to the page.
                    Browser.TouchLeave += (s, e) =>
                    {
                        LastSavedPoint = null;
                        IsTouchDown = false;
                    };
                    // Sends the button-up that matches the press sent by PerformDesiredAction at
                    // the touch position.
                    Browser.PreviewTouchUp += (s, e) =>
                    {
                        LastSavedPoint = null;
                        IsTouchDown = false;
                        TouchPoint point = e.GetTouchPoint(Browser);
                        host?.SendMouseClickEvent((int)point.Position.X, (int)point.Position.Y, MouseButtonType.Left, true, 1, CefEventFlags.None);
                    };
                    Browser.PreviewStylusUp += (s, e) =>
                    {
                        LastSavedPoint = null;
                        IsTouchDown = false;
                        host?.SendMouseClickEvent((int)e.GetPosition(Browser).X, (int)e.GetPosition(Browser).Y, MouseButtonType.Left, true, 1, CefEventFlags.None);
                    };

                    RenderOptions.SetBitmapScalingMode(Browser, BitmapScalingMode.HighQuality);
                    JsHandler customJsHandler = new JsHandler();
                    // Dialogs raised by page script go through JsHandler instead of the default
                    // handling.
                    Browser.JsDialogHandler = customJsHandler;
                    PlayerObj.Content = Browser;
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
                TextBlock errorMsgTxt = new TextBlock { FontFamily = System.Windows.Application.Current.FindResource("Poppins") as FontFamily, Text = "Could not open this file!", Foreground = Brushes.White, FontSize = 14, VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center };
                grid.Children.Add(errorMsgTxt);
                PlayerObj.Content = grid;
            }
        }

        private void Browser_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            // Runs for each frame that finishes loading, so the host is fetched again on every
            // page or subframe load.
            this.host = Browser.GetBrowserHost();
        }

        private void Browser_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Marking the right-button release handled stops it from reaching the browser.
            e.Handled = true;
        }

        private void Browser_PreviewStylusDown(object sender, StylusDownEventArgs e)
        {
            Point point = e.GetPosition(Browser);
            PerformDesiredAction(point.X, point.Y);
        }

        private void Browser_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            var point = e.GetTouchPoint(Browser);
            PerformDesiredAction(point.Position.X, point.Position.Y);
        }

        private void Browser_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Console.WriteLine("MOuse down");
            // WPF can promote an unhandled touch or stylus press to a mouse-down; this consumes
            // that one event after a forwarded press so the page does not get a second click.
            if (IsTouchDown)
            {
                e.Handled = true;
                IsTouchDown = false;
            }
        }

        /// <summary>
        /// Shared by the touch and stylus handlers: it sets the flag, fetches a fresh host and, if
        /// one exists, sends a left-button press at the given point.
        /// </summary>
        private void PerformDesiredAction(double x, double y)
        {
            Console.WriteLine("Touch down");
           
            IsTouchDown = true;
            host = Browser.GetBrowserHost();
            if (host != null)
            {
                host.SendMouseClickEvent((int)x, (int)y, MouseButtonType.Left, false, 1, CefEventFlags.None);
                // Blocks the calling handler for 120 ms before the press point is stored.
                Thread.Sleep(120);
                lastPoint.X = x;
                lastPoint.Y = y;
            }
        }
        /// <summary>
        /// Logs the link and returns it unchanged; the catch branch also returns the same link.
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
                // Throws if Browser was never created; the exception is caught and only logged.
                Browser.Dispose();
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                log.Debug(ex.StackTrace);
            }
        }

        protected override VideoPlaceHolder CreatePlaceHolder(string path)
        {
            return new Player.PlaceHolder.WebGadgetPlaceHolder(path);
        }

        public void CloseWebGadgets()
        {
            // Closes the control first, then disposes the browser if one exists.
            Close();
            Browser?.Dispose();            
        }

        private void ScreenShotBtn_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var screenShot = ScreenshotHelper.GetWPFScreenShot(PlayerObj);
            // A null capture raises no event.
            if (screenShot != null)
            {
                ScreenCaptured?.Invoke(this, new DropLayerEventArgs(new NRectImage(screenShot)));
            }
        }

        private void CloseBtn_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            CloseWebGadgets();
        }
    }
}
