/*
 * Plays a local SWF file inside a Chromium browser control by writing an HTML page that embeds it.
 * The constructor calls Init, which builds the ChromiumWebBrowser, places it and NotFoundText in
 * the frame's content panel and hooks the frame-close and load-end events; LoadSWF then writes the
 * page to a temp file and points the browser at it. The temp page is deleted once a frame finishes
 * loading, and again in OnDeleted. The play and stop buttons drive the embedded object through
 * JavaScript calls on the element with id player.
 */
using CefSharp;
using CefSharp.Wpf;
using TELVAREN.WPF.Controls.Buttons;
using TELVAREN.WPF.Controls.Player.PlaceHolder;
using TELVAREN.WPF.Controls.Interfaces;
using TELVAREN.Utils.IO;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Windows.Threading;
using TELVAREN.WPF.Controls.Helpers;

namespace TELVAREN.WPF.Controls.Player
{
    /// <summary>
    /// Interaction logic for WPFFlashPlayer.xaml
    /// </summary>
    public partial class WPFFlashPlayer : ClosableVideo, IHasInternalControls, IInitializable
    {

        ChromiumWebBrowser VideoControl;
        string tempHtmlFile;
         /// <summary>
         /// Template with two tokens: ##VID## receives the SWF path and ##BASE## its folder, in
         /// both the object params and the embed tag. The embed id "player" is the element the
         /// button handlers call.
         /// </summary>
         public static string FlashEmbedHtml = @"<html> <body bgcolor=""#ffffff"" ><center><object width=""97%"" height=""97%"" AllowScriptAccess=""always""><param name=""base"" value=""##BASE##""/> <param name=""movie"" value=""##VID##""/> <param name=""bgcolor"" value=""#ffffff"" /> <embed base=""##BASE##"" id=""player"" src=""##VID##"" width=""97%"" height=""97%"" swliveconnect=""true"" AllowScriptAccess=""always"" type=""application/x-shockwave-flash""> </embed> </object> </center> </body> </html>";
        public WPFFlashPlayer(string source) : base(source)
        {
            InitializeComponent();

            Init();
           
           
        
        }

        void Frame_Closed(object sender, EventArgs e)
        {
            // Closing the frame closes the whole player.
            Close();
        }

        /// <summary>
        /// Only the frame is released here; the browser is disposed in OnDeleted.
        /// </summary>
        public override void Release()
        {
            this.Frame.Release();
         
        }
        /// <summary>
        /// The base is the path minus its last segment after splitting on both slash kinds:
        /// "C:\\m\\intro.swf" gives "C:\\m\\".
        /// </summary>
        public static string GetEmbeddedFlashHtml(string filepath)
        {

            var EmbeddedHTML = FlashEmbedHtml.Replace("##VID##", filepath);


            var tmp = filepath.Split('/', '\\');

            if (tmp.Length > 0)
            {
                var baseurl = filepath.Replace(tmp[tmp.Length-1], "");
                EmbeddedHTML = EmbeddedHTML.Replace("##BASE##", baseurl);
            }


            return EmbeddedHTML;
        }
      
        void LoadSWF()
        {
            var js = GetEmbeddedFlashHtml(this.Path);
            // ChangeExtension replaces the .html suffix with a new GUID plus .html, so each load
            // writes its own file and two players don't share a page.
            tempHtmlFile = System.IO.Path.ChangeExtension(ResLibHelper.ProgramData + "/hsdfa3223lj.html", Guid.NewGuid().ToString("N") + ".html");
            File.WriteAllText(tempHtmlFile, js);
            VideoControl.Address = "file:///" + tempHtmlFile;
        }

        /// <summary>
        /// Removes the temp page once a frame has loaded; File.Delete does not throw for a missing
        /// file, and any other IO error is ignored.
        /// </summary>
        void VideoBrowser_LoadCompleted(object sender, FrameLoadEndEventArgs e)
        {
            
            try
            {
                File.Delete(tempHtmlFile);
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Given a script, runs it in every new JavaScript context of each frame; given null, it
        /// does nothing. The three other callbacks are left empty.
        /// </summary>
        public class RenderProcessMessageHandler : IRenderProcessMessageHandler
        {
            string execScript;
            public RenderProcessMessageHandler(string script)
            {
                execScript = script;
            }


            void IRenderProcessMessageHandler.OnContextCreated(IWebBrowser browserControl, IBrowser browser, IFrame frame)
            {
                // about:blank and 1 are only the script URL and start line that errors report.
                if (execScript != null)
                    frame.ExecuteJavaScriptAsync(execScript, "about:blank", 1);

            }

            public void OnContextReleased(IWebBrowser browserControl, IBrowser browser, IFrame frame)
            {
                
            }

            public void OnFocusedNodeChanged(IWebBrowser browserControl, IBrowser browser, IFrame frame, IDomNode node)
            {
                
            }

            public void OnUncaughtException(IWebBrowser browserControl, IBrowser browser, IFrame frame, JavascriptException exception)
            {
                
            }
        }

        private void StopBtn_Click(object sender, RoutedEventArgs e)
        {
            // Calls StopPlay on the embedded object through the id set in FlashEmbedHtml.
            this.VideoControl.GetBrowser().MainFrame.ExecuteJavaScriptAsync("document.getElementById(\"player\").StopPlay()");

        }

      
        private void PlayBtn_Click(object sender, RoutedEventArgs e)
        {
            // Calls Play on the same embedded object.
            this.VideoControl.GetBrowser().MainFrame.ExecuteJavaScriptAsync("document.getElementById(\"player\").Play()");
           

        }

        private void RewindBtn_Click(object sender, RoutedEventArgs e)
        {
            
        }

        public override void OnDeleted()
        {
            try
            {
                // Loading an empty address before Dispose, then deleting the page, covers the case
                // where no load-end event removed it; any error is swallowed.
                VideoControl.Load("");
                VideoControl.Dispose();
                File.Delete(tempHtmlFile);
            }
            catch (Exception)
            {

            }
        }
      
      
        /// <summary>
        /// Marks the touch handled so WPF does not promote it to mouse input.
        /// </summary>
        private void PlayBtn_TouchDown(object sender, TouchEventArgs e)
        {
            PlayBtn_Click(null, null);
            e.Handled = true;
        }

        /// <summary>
        /// Touch on stop closes the player, while a click on stop only calls StopPlay.
        /// </summary>
        private void StopBtn_TouchDown(object sender, TouchEventArgs e)
        {
            Close();
            e.Handled = true;
        }

       
        /// <summary>
        /// Returns the placeholder type whose CreatePlayerInstance builds a WPFFlashPlayer for the
        /// same path.
        /// </summary>
        protected override VideoPlaceHolder CreatePlaceHolder(string path)
        {
            return new FlashPlaceHolder(path);
        }

        /// <summary>
        /// Fixed 650 by 515 browser. The panel is cleared before the browser and then NotFoundText
        /// are added, and the load-end handler is attached before LoadSWF sets the address, so the
        /// temp-page cleanup cannot miss the first load.
        /// </summary>
        public void Init()
        {
            VideoControl = new ChromiumWebBrowser();

            VideoControl.Width = 650;
            VideoControl.Height = 515;
            VideoControl.Focusable = true;
            VideoControl.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            VideoControl.VerticalAlignment = System.Windows.VerticalAlignment.Center;

            Frame.PlayerContent.Children.Clear();
            Frame.Closed += new EventHandler(Frame_Closed);
            Frame.PlayerContent.Children.Add(VideoControl);
            Frame.PlayerContent.Children.Add(this.NotFoundText);
            this.NotFoundText.Foreground = Brushes.Black;

            this.VideoControl.FrameLoadEnd += new EventHandler<FrameLoadEndEventArgs>(VideoBrowser_LoadCompleted);

            LoadSWF();
        }

        
    }
}
