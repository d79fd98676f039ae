/*
 * A closable widget that hosts a CefSharp browser with an address bar, a progress indicator, and
 * screenshot, minimize and close buttons. Init wires the browser only when Cef is initialized. It
 * forwards touch and stylus presses and releases to the browser host as left mouse clicks and
 * turns vertical touch drags into wheel events. The host is fetched on each frame load end, so
 * input arriving before the first load is not forwarded. Text typed in the address bar is loaded
 * directly when it looks like a URL and otherwise sent as a web search.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

using CefSharp;

using System.Windows.Markup;
using System.IO;
using log4net;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Interfaces;

using TELVAREN.WPF.Controls.Buttons;

using System.Windows.Media.Effects;
using TELVAREN.WPF.Controls.Images;
using System.Text.RegularExpressions;
using TELVAREN.WPF.Controls.Player.PlaceHolder;
using TELVAREN.WPF.Controls.Player;
using TELVAREN.WPF.Controls.DropLayer;
using TELVAREN.WPF.Controls;
using TELVAREN.Utils.ScreenShot;
using System.Windows.Input.Manipulations;
using TELVAREN.Utils.Helpers;
using CefSharp.Wpf;
using CefSharp.Enums;
using CefSharp.Wpf.Internals;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Tools
{
    /// <summary>
    /// Interaction logic for Browser.xaml
    /// </summary>
    public partial class Browser : ClosableVideo, IHasInternalControls, IInitializable
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(Browser));
        /// <summary>
        /// True between a touch or stylus press and its release or leave. It gates drag scrolling
        /// and suppresses promoted mouse presses.
        /// </summary>
        bool IsTouchDown = false;
        /// <summary>
        /// Stays null until the first FrameLoadEnd, which is why every use is null-checked.
        /// </summary>
        IBrowserHost host;
        DateTime StartTime;
        DateTime EndTime;
        /// <summary>
        /// Previous drag position used for the wheel delta. It is reset to null at the end of each
        /// gesture.
        /// </summary>
        Point? LastSavedPoint = null;
        public event DropLayerEventHandler ScreenCaptured;

        public event EventHandler UnCheckEvent;

        public event EventHandler MinimizeEvent;

        /// <summary>
        /// The link goes to the base class; Browser_Loaded later navigates to this.Path.
        /// </summary>
        public Browser(string link)
            : base(link)
        {
            InitializeComponent();
            Init();
        }

        public void Init()
        {
            try
            {
                // When Cef is not initialized, no handlers are attached, including Loaded, so the
                // widget never navigates.
                if (Cef.IsInitialized)
                {
                    browser.BrowserSettings.Plugins = CefSharp.CefState.Enabled;
                    // Scales the frame to a fixed fraction of the screen, for example 1920 ×
                    // 0.8333… ≈ 1600 wide.
                    RootBorder.Width = StaticHelper.ScreenWidth * 0.8333333333333334;
                    RootBorder.Height = StaticHelper.ScreenHeight * 0.8333333333333334;


                    browser.Loaded += Browser_Loaded;
                    browser.AllowDrop = false;

                    browser.LoadError += Browser_LoadError;

                    var lifespan = new BrowserLifeSpanHandler();
                    browser.LifeSpanHandler = lifespan;

                    browser.PreviewTouchMove += Browser_PreviewTouchMove;
                    browser.PreviewMouseDown += Browser_PreviewMouseDown;
                    browser.PreviewTouchDown += Browser_PreviewTouchDown;
                    browser.PreviewStylusButtonDown += Browser_PreviewStylusButtonDown;

                    browser.FrameLoadEnd += (s, e) =>
                    {
                        host = browser.GetBrowserHost();
                    };

                    // Marking the right-button release handled stops it from going any further.
                    browser.PreviewMouseRightButtonUp += (s, e) =>
                    {
                        e.Handled = true;
                    };

                    // Leaving ends the gesture without sending a release to the host.
                    browser.TouchLeave += (s, e) =>
                    {
                        LastSavedPoint = null;
                        IsTouchDown = false;
                    };
                    browser.PreviewTouchUp += (s, e) =>
                    {
                        EndTime = DateTime.Now;
                        LastSavedPoint = null;
                        IsTouchDown = false;
                        // Sends the left-button release that pairs with the press from
                        // PerformDesiredAction, at the touch point in browser coordinates.
                        host?.SendMouseClickEvent((int)e.GetTouchPoint(browser).Position.X, (int)e.GetTouchPoint(browser).Position.Y, MouseButtonType.Left, true, 1, CefEventFlags.None);
                    };
                    
                    browser.PreviewStylusUp += (s, e) =>
                    {
                        EndTime = DateTime.Now;
                        LastSavedPoint = null;
                        IsTouchDown = false;
                        host?.SendMouseClickEvent((int)e.GetPosition(browser).X, (int)e.GetPosition(browser).Y, MouseButtonType.Left, true, 1, CefEventFlags.None);
                    };

                    this.browser.VirtualKeyboardRequested += Browser_VirtualKeyboardRequested;
                }
                else
                {
                    log.Debug("Cef not initialized!");
                }

            }
            catch (Exception)
            {
                // Any exception during setup replaces the content with a black panel showing an
                // error message.
                Grid errorGrid = new Grid()
                {
                    Background = System.Windows.Media.Brushes.Black,
                };
                TextBlock tb = new TextBlock()
                {
                    FontFamily = Application.Current.FindResource("Poppins") as System.Windows.Media.FontFamily,
                    Text = "Could not open this file!",
                    Foreground = System.Windows.Media.Brushes.White,
                    FontSize = 14.0,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center
                };

                errorGrid.Children.Add(tb);

                this.browserGrid.Children.Add(errorGrid);
            }

        }

        private void Browser_VirtualKeyboardRequested(object sender, VirtualKeyboardRequestedEventArgs e)
        {
            // TextInputMode.None means no text field needs input, so the on-screen keyboard is
            // hidden.
            if(e.TextInputMode == TextInputMode.None)
            {
                WinGadgetsHelper.HideOnScreenKeyboard();
                return;
            }

            // Focus is set through the Dispatcher so that it runs on the UI thread before the
            // keyboard is started.
            Dispatcher.Invoke(() =>
            {
                browser.Focus();
            });
            WinGadgetsHelper.StartOnScreenKeyboard();
        }

        private void Browser_PreviewStylusButtonDown(object sender, StylusButtonEventArgs e)
        {
            Point p = e.GetPosition(browser);
            PerformDesiredAction(p.X, p.Y);
        }

        private void Browser_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            TouchPoint tp = e.GetTouchPoint(browser);
            PerformDesiredAction(tp.Position.X, tp.Position.Y);
        }

        /// <summary>
        /// Shared by touch and stylus presses. The press is marked even when the host is still
        /// null, but then nothing is sent. After sending, the calling thread blocks for 120 ms.
        /// </summary>
        private void PerformDesiredAction(double x, double y)
        {
            StartTime = DateTime.Now;
            IsTouchDown = true;
            if (host != null)
            {

                host.SendMouseClickEvent((int)x, (int)y, MouseButtonType.Left, false, 1, CefEventFlags.None);
                System.Threading.Thread.Sleep(120);
            }
        }

        private void Browser_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // While a touch or stylus press is active, the mouse press WPF raises for the same
            // contact is dropped, so the host does not get a second press.
            if (IsTouchDown)
            {
                e.Handled = true;
            }
        }

        private void Browser_PreviewTouchMove(object sender, TouchEventArgs e)
        {
            // Positions here are taken relative to this control, while clicks use browser
            // coordinates. The first move saves the point, so its delta is 0.
            if (host != null && IsTouchDown && e.GetTouchPoint(browser).Action == TouchAction.Move)
            {
                var pt = e.GetTouchPoint(this).Position;

                if (!LastSavedPoint.HasValue)
                {
                    LastSavedPoint = pt;
                }

                var currentX = (int)pt.X;
                var currentY = (int)pt.Y;

                var diffY = (int)LastSavedPoint.Value.Y;
                Console.WriteLine("Delta:{0}", currentY - diffY);

                // Moving from Y 400 to Y 430 gives deltaY 30, sent as a vertical wheel delta at
                // the current point.
                var deltaY = currentY - diffY;

                host.SendMouseWheelEvent(currentX, currentY, 0, deltaY, CefEventFlags.MiddleMouseButton);

                LastSavedPoint = pt;
            }
        }


        void Browser_LoadError(object sender, LoadErrorEventArgs e)
        {
            // Updates the address bar immediately on the UI thread and otherwise queues the
            // update.
            if (Application.Current.Dispatcher.CheckAccess())
            {
                txtUrl.Text = e.FailedUrl;
                txtUrl.CaretIndex = txtUrl.Text.Length;
                return;
            }

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                txtUrl.Text = e.FailedUrl;
                txtUrl.CaretIndex = txtUrl.Text.Length;
            }));
        }

        /// <summary>
        /// Runs on every Loaded event, navigating to Path and placing the caret at the end of the
        /// address text.
        /// </summary>
        void Browser_Loaded(object sender, RoutedEventArgs e)
        {
            browser.Address = this.Path;
            txtUrl.Text = this.Path;

            txtUrl.CaretIndex = txtUrl.Text.Length;
        }

        /// <summary>
        /// Disposal errors are logged at debug level and swallowed.
        /// </summary>
        public override void OnDeleted()
        {
            try
            {
                browser.Dispose();
            }
            catch (Exception exc)
            {
                log.Debug(exc.Message);
                log.Debug(exc.StackTrace);
            }

        }


        protected override VideoPlaceHolder CreatePlaceHolder(string path)
        {
            return new WebWidgetPlaceHolder(path);
        }

        /// <summary>
        /// Raises UnCheckEvent with null arguments, then calls Close, then disposes the browser.
        /// </summary>
        public void CloseWebGadgets()
        {
            if (UnCheckEvent != null)
            {
                UnCheckEvent(this, null);
            }

            Close();
            browser?.Dispose();
        }

        private bool IsValidURL(string URL)
        {
            // Requires an optional http or https scheme, a host with at least one dot, and at
            // least one trailing allowed character. "example.com" matches, while "hello" or "cats
            // dogs" fall through to search.
            string Pattern = @"^(?:http(s)?:\/\/)?[\w.-]+(?:\.[\w\.-]+)+[\w\-\._~:/?#[\]@!\$&'\(\)\*\+,;=.]+$";

            Regex Rgx = new Regex(Pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);
            return Rgx.IsMatch(URL);
        }

        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                SearchString();
            }

        }

        private void Border_MouseUp(object sender, MouseButtonEventArgs e)
        {
            SearchString();

        }

        private void SearchString()
        {
            browserGrid.Visibility = System.Windows.Visibility.Visible;
            if (IsValidURL(txtUrl.Text))
            {
                browser.Load(txtUrl.Text);
            }
            else
            {
                // Splitting on spaces and rejoining each part with a leading space yields " " plus
                // the original text, for example "cats dogs" becomes " cats dogs".
                string[] arStr = txtUrl.Text.ToString().Split(' ');
                String Str = String.Empty;

                for (int i = 0; i < arStr.Length; i++)
                {
                    Str = Str + " " + arStr[i];
                }

                //ignore same string entered
                if (!Str.Equals(browser.Address))
                {
                    // The trimmed text is percent-encoded, for example "cats dogs" becomes
                    // "cats%20dogs".
                    browser.Load("https://www.google.com/search?q=" + Uri.EscapeDataString(Str.Trim()));
                }
            }
        }

        /// <summary>
        /// Both branches queue their UI work. Once loading finishes, the address bar shows the
        /// final address, which may differ from what was typed.
        /// </summary>
        private void browser_LoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
            if (!e.IsLoading)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    progressIndicator.IsIndeterminate = false;
                    progressIndicator.Visibility = Visibility.Hidden;
                    txtUrl.Text = browser.Address;
                    txtUrl.CaretIndex = txtUrl.Text.Length;
                    browserGrid.Visibility = System.Windows.Visibility.Visible;
                }));
            }
            else
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    progressIndicator.IsIndeterminate = true;
                    progressIndicator.Visibility = Visibility.Visible;
                }));
            }
        }

        /// <summary>
        /// A null screenshot raises nothing. Otherwise the bitmap is wrapped in an NRectImage and
        /// raised to ScreenCaptured listeners as drop arguments.
        /// </summary>
        private void ScreenShotBtn_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var bmp = ScreenshotHelper.GetWPFScreenShot(browser);
            if (bmp != null)
            {
                var rImg = new NRectImage(bmp);
                ScreenCaptured?.Invoke(this, new DropLayerEventArgs(rImg));
            }
        }

        private void MinimizeBtn_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            MinimizeBrowser();
        }

        private void CloseBtn_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            CloseWebGadgets();
        }

        /// <summary>
        /// Collapses the widget and raises MinimizeEvent with null arguments. Nothing shown here
        /// restores it.
        /// </summary>
        public void MinimizeBrowser()
        {
            this.Visibility = System.Windows.Visibility.Collapsed;
            MinimizeEvent?.Invoke(this, null);
        }
    }
}
