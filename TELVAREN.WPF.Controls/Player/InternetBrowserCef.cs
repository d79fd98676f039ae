using System;
using System.Windows.Media;
using CefSharp.Wpf;
using log4net;
using TELVAREN.WPF.Controls.Interfaces;
using TELVAREN.WPF.Controls.Player.PlaceHolder;

namespace TELVAREN.WPF.Controls.Player
{
    /// <summary>
    /// Web browser panel on the board
    /// </summary>
    public class InternetBrowserCef : ClosableVideo, IInitializable, IHasInternalControls
    {
        /// <summary>
        /// Browser panel. The page lives in a ChromiumWebBrowser inside a fixed 800 x 600
        /// PlayerBorder.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(typeof(InternetBrowserCef));

        private PlayerBorder Frame;
        public ChromiumWebBrowser VideoControl;

        public InternetBrowserCef(string url) : base(url)
        {
            Frame = new PlayerBorder();
            Frame.Width = 800;
            Frame.Height = 600;
            Content = Frame;
            Frame.Closed += Frame_Closed;

            Init();
        }

        public void Init()
        {
            // The browser is built only once Cef is initialized. Otherwise VideoControl stays
            // null, and OnDeleted allows for that.
            if (CefSharp.Cef.IsInitialized)
            {
                VideoControl = new ChromiumWebBrowser();
                VideoControl.Focusable = true;
                VideoControl.Address = Path;
                RenderOptions.SetBitmapScalingMode(VideoControl, BitmapScalingMode.HighQuality);
                // Clearing first means a repeated Init replaces the browser instead of stacking
                // another one.
                Frame.PlayerContent.Children.Clear();
                Frame.PlayerContent.Children.Add(VideoControl);
            }
            else
            {
                log.Debug("Cef not initialized!");
            }
        }

        private void Frame_Closed(object sender, EventArgs e)
        {
            Close();
        }

        public override void OnDeleted()
        {
            VideoControl?.Dispose();
        }

        public override void Release()
        {
            Frame.Release();
        }

        protected override VideoPlaceHolder CreatePlaceHolder(string path)
        {
            return new InternetBrowserPlaceHolder(path);
        }
    }
}
