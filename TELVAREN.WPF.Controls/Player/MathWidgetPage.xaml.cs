/*
 * Hosts a Chromium browser showing the page's link inside a 640x480 frame. The constructor sizes
 * the frame and then calls Init. Init builds the browser only when CEF is already initialized;
 * otherwise it only logs. If setup throws, Init shows a black box with error text instead. Init
 * subscribes to the frame's Closed event on both paths, and that handler disposes any browser and
 * closes the page. Deletion disposes the browser directly, and the page's placeholder is a
 * YoutubePlaceHolder.
 */
using CefSharp.Wpf;
using TELVAREN.Utils.IO;
using TELVAREN.WPF.Controls.Interfaces;
using TELVAREN.WPF.Controls.Player.PlaceHolder;
using log4net;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TELVAREN.WPF.Controls.Player
{
    /// <summary>
    /// Interaction logic for MathWidgetPage.xaml
    /// </summary> 
    public partial class MathWidgetPage :ClosableVideo, IPersistent, IInitializable, IHasInternalControls
    {
        /// <summary>
        /// The frame is fixed at 640x480, matching the browser size set in Init. Init runs
        /// immediately, so the browser or the error box exists once construction returns.
        /// </summary>
        public MathWidgetPage(string link) :base(link)
        {
            InitializeComponent();
            Frame.Width = 640;
            Frame.Height = 480;

            Init();
        }

        protected static readonly ILog log = LogManager.GetLogger(typeof(MathWidgetPage));

        /// <summary>
        /// Null until Init creates it, and stays null when CEF was not initialized; Frame_Closed
        /// guards for that with ?. before disposing.
        /// </summary>
        public ChromiumWebBrowser VideoControl;

        public void Init()
        {
            
            try
            {
                // Init does not start CEF itself; when CEF is not running, nothing is added to the
                // frame and only a debug line is written.
                if (CefSharp.Cef.IsInitialized)
                {
                    VideoControl = new ChromiumWebBrowser();
                    VideoControl.BrowserSettings.Plugins = CefSharp.CefState.Enabled;
                    VideoControl.Width = 640;
                    VideoControl.Height = 480;
                    VideoControl.Focusable = true;
                    // Path comes from the base class; GetEmbedUrlFromLink hands it back unchanged,
                    // so the browser opens exactly the link given to the constructor.
                    VideoControl.Address = GetEmbedUrlFromLink(Path);
                    // make graphics smooth
                    RenderOptions.SetBitmapScalingMode(VideoControl, BitmapScalingMode.HighQuality);
                    // add chromium browser to content control
                    Frame.PlayerContent.Children.Clear();
                    // The content was cleared just above, so the browser becomes the frame's only
                    // child.
                    Frame.PlayerContent.Children.Add(VideoControl);

                    // the event you can attach to
                    VideoControl.LoadingStateChanged += BrowserLoadingStateChanged;


                }
                else
                {
                    log.Debug("Cef not initialized!");
                }


            }
            catch (Exception)
            {
                // Any exception while building the browser lands here; the 320x240 box with
                // centred white text is added to whatever the frame already holds, since this
                // branch clears nothing.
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
                Frame.PlayerContent.Children.Add(box);


            }
            
            // Subscribed after both branches, so closing the frame still closes the page when no
            // browser was made.
            Frame.Closed += Frame_Closed;

        }

        private static void BrowserLoadingStateChanged(object sender, CefSharp.LoadingStateChangedEventArgs e)
        {
            if (e.IsLoading) log.Info("Cef browser is loading");
            else log.Info("Cef browser is loaded");
        }

        private void Frame_Closed(object sender, EventArgs e)
        {
            VideoControl?.Dispose();
            Close();


        }

        /// <summary>
        /// Returns the link as given after logging it; the catch hands back the same value.
        /// </summary>
        private string GetEmbedUrlFromLink(string link)
        {
            try
            {
                string result = link;
                log.Debug("EmbedUrl:" + result);
                return result;
            }
            catch
            {
                return link;
            }



        }

        public void InitAfterDeserialization()
        {
            
        }

        /// <summary>
        /// Disposes without a null check; when Init made no browser, the resulting exception is
        /// caught and only its message and stack trace are logged.
        /// </summary>
        public override void OnDeleted()
        {
            try
            {
                VideoControl.Dispose();
            }
            catch (Exception ee)
            {
                log.Debug(ee.Message);
                log.Debug(ee.StackTrace);
            }
        }


        public override void Release()
        {
            Frame.Release();
        }

        protected override VideoPlaceHolder CreatePlaceHolder(string path)
        {
            return new YoutubePlaceHolder(path);
        }
    }
}
