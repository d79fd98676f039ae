/*
 * Shows a PDF in an embedded Chromium browser and turns touch and stylus input into clicks and
 * wheel scrolling for it. A non-empty path at construction goes straight to Init. LoadDocument
 * instead downloads the URI to the temp folder, points Path at the local copy and calls Init when
 * the download completes. Init builds the browser at the requested size and wires the input
 * handlers. The browser host is recorded once a frame has loaded, and no synthetic click or scroll
 * is sent before then. Closing the border or deleting the viewer disposes the browser.
 */
using CefSharp;
using CefSharp.Wpf;
using TELVAREN.Utils.IO;
using TELVAREN.WPF.Controls.Buttons;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Interfaces;
using TELVAREN.WPF.Controls.Player.PlaceHolder;
using log4net;
using OfficeFilesViewer;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Xceed.Wpf.AvalonDock.Controls;

namespace TELVAREN.WPF.Controls.Player
{
    /// <summary>
    /// Interaction logic for PDFViewer.xaml
    /// </summary> 
    public partial class PDFViewer : ClosableVideo, IPersistent, IInitializable, IHasInternalControls
    {
        /// <summary>
        /// Browser size, set by the constructor (default 695x355) and applied when Init builds the
        /// browser.
        /// </summary>
        private int PlayerWidth { get; set; }
        private int PlayerHeight { get; set; }
        public PDFViewer(string link, int width =695, int height = 355) : base(link)
        {
            PlayerWidth = width;
            PlayerHeight = height;
            InitializeComponent();
            // Path comes from the base class; when it is empty, Init waits until LoadDocument's
            // download finishes.
            if (!string.IsNullOrEmpty(Path))
            {
                Init();
            }
        }

        protected static readonly ILog log = LogManager.GetLogger(typeof(PDFViewer));

        public ChromiumWebBrowser PdfViewer;
        /// <summary>
        /// Null until PdfViewer_FrameLoadEnd runs; every synthetic click or scroll checks it first.
        /// </summary>
        private IBrowserHost host;
        public void LoadDocument(string uri)
        {
            Path = uri;
            // new Uri throws for a string that is not an absolute URI, before any download starts.
            GetFileFromUri(new Uri(Path));

        }

        private void GetFileFromUri(Uri uri)
        {
            var fileName = System.IO.Path.GetFileName(uri.LocalPath);
            WebClient client = new WebClient();
            client.DownloadFileCompleted += WebClient_DownloadFileCompleted;
            client.DownloadProgressChanged += WebClient_DownloadProgressChanged;
            var temppath = ResLibHelper.TempDocPath;
            // Path now names the local copy, so Init later loads that file and not the remote URI.
            Path = temppath + @"\" + fileName;
            try
            {
                client.DownloadFileAsync(uri, Path);
            }
            catch (Exception)
            {
                // Errors from starting the download go back to LoadDocument's caller; failures
                // during the transfer reach only the completed event.
                throw;
            }

        }

        private void WebClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {

        }

        private void WebClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {

            // Init runs whatever the download outcome, since the event args are not read.
            Init();
        }
        public override void Release()
        {
            ViewBorder.Release();
        }
        private void ViewBorder_Closed(object sender, EventArgs e)
        {
            Close();
        }
        protected override VideoPlaceHolder CreatePlaceHolder(string path)
        {
            return new PDFViewerPlaceHolder(path);
        }
        public void Init()
        {

            try
            {
                // Init does not start CEF itself. Without CEF no browser exists, host stays null,
                // and touch input only sets IsTouchDown.
                if (CefSharp.Cef.IsInitialized)
                {
                    PdfViewer = new ChromiumWebBrowser();
                    PdfViewer.BrowserSettings.Plugins = CefSharp.CefState.Enabled;
                    PdfViewer.Width = PlayerWidth;
                    PdfViewer.Height = PlayerHeight;
                    PdfViewer.Focusable = true;
                    // Loads Path directly; after LoadDocument that is the local temp file.
                    PdfViewer.Address = Path;
                    // make graphics smooth
                    RenderOptions.SetBitmapScalingMode(PdfViewer, BitmapScalingMode.HighQuality);
                    // add chromium browser to content control
                    ViewBorder.PlayerContent.Children.Clear();
                    ViewBorder.PlayerContent.Children.Add(PdfViewer);
                    PdfViewer.LoadingStateChanged += BrowserLoadingStateChanged;
                    PdfViewer.PreviewTouchMove += VideoControl_PreviewTouchMove;
                    PdfViewer.PreviewMouseRightButtonUp += VideoControl_PreviewMouseRightButtonUp;
                    PdfViewer.PreviewMouseDown += PdfViewer_PreviewMouseDown;
                    PdfViewer.PreviewStylusDown += PdfViewer_PreviewStylusDown;
                    PdfViewer.PreviewTouchDown += PdfViewer_PreviewTouchDown;
                    // Leaving the browser or lifting a finger or pen clears the drag state. The
                    // next move then starts with a zero delta, and mouse presses pass through
                    // again.
                    PdfViewer.TouchLeave += (s, e)  => { LastSavedPoint = null; IsTouchDown = false; };
                    PdfViewer.PreviewTouchUp += (s, e) => { LastSavedPoint = null; IsTouchDown = false; };
                    PdfViewer.PreviewStylusUp += (s, e) => { LastSavedPoint = null; IsTouchDown = false; };

                    // the event you can attach to
                    PdfViewer.FrameLoadEnd += PdfViewer_FrameLoadEnd;


                }
                else
                {
                    log.Debug("Cef not initialized!");
                }


            }
            catch (Exception)
            {
                var box = new Grid
                {
                    Background = Brushes.Black,
                    Width = 320,
                    Height = 240
                };

                var errorText = new TextBlock
                {
                    FontFamily = Application.Current.FindResource(@"Poppins") as FontFamily,
                    Text = "Could not open this file!",
                    Foreground = Brushes.White,
                    FontSize = 14,
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center
                };

                box.Children.Add(errorText);
                ViewBorder.PlayerContent.Children.Add(box);


            }

            // Removing the handler first means a second Init, as after a download, leaves one
            // Closed handler instead of two.
            ViewBorder.Closed -= Frame_Closed;
            ViewBorder.Closed += Frame_Closed;

        }

        private void PdfViewer_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            // The tap position is taken relative to the browser and used as the synthetic click
            // point.
            TouchPoint point = e.GetTouchPoint(PdfViewer);
            PerformDesiredAction(point.Position.X, point.Position.Y);
        }

        private void PdfViewer_PreviewStylusDown(object sender, StylusDownEventArgs e)
        {
            var point = e.GetPosition(PdfViewer);
            PerformDesiredAction(point.X, point.Y);

        }

        /// <summary>
        /// Sets IsTouchDown even without a host. With a host, it sends a left press and, 120 ms
        /// later, a release at the same point, making one click. The sleep blocks the calling
        /// thread for that time.
        /// </summary>
        private void PerformDesiredAction(double x, double y)
        {
            IsTouchDown = true;
            if (host != null)
            {   //  Perform Selection Action to the Viewer
                host.SendMouseClickEvent((int)x, (int)y, MouseButtonType.Left, false, 1, CefEventFlags.None);
                Thread.Sleep(120);
                host.SendMouseClickEvent((int)x, (int)y, MouseButtonType.Left, true, 1, CefEventFlags.None);

            }

        }

        private void PdfViewer_FrameLoadEnd(object sender, FrameLoadEndEventArgs args)
        {
            // Runs after each frame load, fetching the host again each time and keeping it for
            // synthetic input.
            host = PdfViewer.GetBrowserHost();
        }

        private Point PrevPoint;
        private bool IsTouchDown;
        private Point? LastSavedPoint;

        private void PdfViewer_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // While a touch or pen is down, the mouse presses WPF raises for that input are
            // swallowed, so only the synthetic click reaches the page.
            if(IsTouchDown)
            {
                e.Handled = true;
            }
        }

        private void VideoControl_PreviewTouchMove(object sender, TouchEventArgs e)
        {
            if (host != null && IsTouchDown)
            {
                Point pos = e.GetTouchPoint(this).Position;
                // The first move after a press has no saved point, so it uses its own position and
                // sends a wheel delta of 0.
                if (!LastSavedPoint.HasValue)
                {
                    LastSavedPoint = pos;
                }
                
                int currentX = (int)pos.X;
                int currentY = (int)pos.Y;
                int previousX =(int) LastSavedPoint.Value.X;
                int previousY =(int) LastSavedPoint.Value.Y;
                Console.WriteLine("Delta:{0}", currentY - previousY);
                // The vertical change becomes the wheel delta at the current point, measured
                // relative to this control: moving from Y 200 to Y 180 sends -20.
                host.SendMouseWheelEvent(currentX , currentY , 0, (currentY - previousY), CefSharp.CefEventFlags.LeftMouseButton);
                // Saved so the next move measures only its own step.
                LastSavedPoint = pos;
            }
        }

        private void VideoControl_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Marked handled so the browser never receives the right-button release.
            e.Handled = true;
        }

        private static void BrowserLoadingStateChanged(object sender, CefSharp.LoadingStateChangedEventArgs e)
        {
            if (e.IsLoading) log.Info("Cef browser is loading");
            else log.Info("Cef browser is loaded");
        }

        private void Frame_Closed(object sender, EventArgs e)
        {
            try
            {
                if (PdfViewer != null)
                {
                    // The IsDisposed check and nulling the field make a later close or OnDeleted
                    // skip disposal.
                    if (!PdfViewer.IsDisposed)
                    {
                        PdfViewer.Dispose();
                        PdfViewer = null;
                    }
                }
            }
            catch (Exception ee)
            {
                log.Debug("Frame_Closed YoutubeVideo dispose exception");
                log.Debug(ee.Message);
                log.Debug(ee.StackTrace);
            }

            // Close runs even when disposal threw, since the catch only logs.
            Close();
        }

        public override void OnDeleted()
        {
            try
            {
                // Same guarded disposal as Frame_Closed, so running both, in either order,
                // disposes the browser once.
                if (PdfViewer != null )
                {
                    if (!PdfViewer.IsDisposed)
                    {
                        PdfViewer.Dispose();
                        PdfViewer = null;
                    }
                }
            }
            catch (Exception ee)
            {
                log.Debug("Frame_Closed onDelete disposing exception");
                log.Debug(ee.Message);
                log.Debug(ee.StackTrace);
            }
        }
    }
}
