/*
 * Hosts a Chromium browser inside a player frame for a live session, sized to the full primary
 * screen or to a quarter-width side panel. Touch and stylus presses are turned into left mouse
 * clicks and sent through the browser host. The frame's toolbar buttons are re-raised as this
 * panel's own events, and public methods forward session state such as users, mics, speaking and
 * raised hands to the frame, some through the dispatcher and some after a null check. Pausing
 * loads a blank page and resuming loads the remembered address again; closing disposes the
 * browser.
 */
namespace TELVAREN.WPF.Controls.Player
{
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

using CefSharp;
using CefSharp.Wpf;
using TELVAREN.WPF.Controls.Dialogs;

using TELVAREN.Web.Flow.ApiModels;

/// <summary>
/// Interaction logic for GoLivePanel.xaml
/// </summary>
public partial class GoLivePanel : ClosableVideo, Interfaces.IInitializable, Interfaces.IHasInternalControls, Interfaces.INotDeleteable, Interfaces.ICanIgnoreTransform
{
    protected static readonly log4net.ILog log =
     log4net.LogManager.GetLogger(typeof(GoLivePanel));

    /// <summary>
    /// Null when Cef was not initialized, and again after disposal in Frame_Closed or OnDeleted,
    /// which is why most methods check it before use.
    /// </summary>
    public ChromiumWebBrowser VideoControl;
    private Point? LastSavedPoint;
    /// <summary>
    /// Browser host used to send synthetic mouse events; it is cached on each frame load and
    /// fetched again on every touch or stylus press.
    /// </summary>
    private IBrowserHost host;
    /// <summary>
    /// Set by a touch or stylus press so that the mouse-down WPF raises for the same press is
    /// swallowed once in PreviewMouseDown.
    /// </summary>
    private bool isTouchDown;
    private Point lastPoint;

    private int PlayerWidth { get; set; }
    private int PlayerHeight { get; set; }
    public bool IsTransformAllowed { get; set; }

    #region Button Clicks
    // Actions perfomed on every UI button
    public event EventHandler<bool> MinimizedEvt;
    public event EventHandler<bool> FullScreenEnabledEvt;
    public event EventHandler<bool> EnableDrawEvt;
    public event EventHandler<bool> EnableMicEvt;
    public event EventHandler<bool> EnableWebcamEvt;
    public event EventHandler<bool> EnableGlobalCollabEvt;
    public event EventHandler<bool> EnableGlobalMicEvt;
    public event EventHandler<UserAccessEvtData> EnableUserMicEvt;
    public event EventHandler<UserAccessEvtData> EnableUserDrawingAccessEvt;
    public event EventHandler<bool> EnableScreenShareEvt;
    public event EventHandler<bool> PollClickedEvt;
    public event EventHandler<LiveSessionTabType> WindowOpenEvt;
    #endregion
    /// <summary>
    /// Address to return to when PauseVideo(false) resumes; Init sets it from Path and SetUrl from
    /// its link, and pausing leaves it unchanged.
    /// </summary>
    private string CurrentAddress = BLANK_URL;
    private static string BLANK_URL = "about:blank";

    #region Constructor
    // Constructor with fullscreen panel option
    public GoLivePanel(string link, bool fullscreen) : base(link)
    {
        // Full screen takes the whole primary screen; otherwise the width is a quarter and the
        // height is full, e.g. 1920x1080 gives 1920x1080 or 480x1080. The sizes must be set before
        // Init, which reads them.
        if (fullscreen)
        {
            PlayerWidth = (int)SystemParameters.PrimaryScreenWidth;
            PlayerHeight = (int)SystemParameters.PrimaryScreenHeight;
        } else
        {
            PlayerWidth = (int)(SystemParameters.PrimaryScreenWidth * 0.25);
            PlayerHeight = (int)(SystemParameters.PrimaryScreenHeight);
        }
        InitializeComponent();
        Init();
        System.Console.WriteLine("GoLivePanel after frame size:{0}x{1}", Frame.ActualWidth, Frame.ActualHeight);
        System.Console.WriteLine("GoLivePanel after init videoctrl size:{0}x{1}", VideoControl?.Width, VideoControl?.Height);
    }
    #endregion

    #region Init Player

    // Inits CEFSharp and attaches necessary events
    public void Init()
    {
        try
        {
            // Without an initialized Cef no browser is created and VideoControl stays null, but
            // the frame events below are still subscribed.
            if (Cef.IsInitialized)
            {
                VideoControl = new ChromiumWebBrowser();
                VideoControl.BrowserSettings.Plugins = CefState.Enabled;

                // Set parameters like dimensions, focus, source and position
                VideoControl.Width = PlayerWidth;
                // The frame height includes its toolbar, so the browser gets the frame height
                // minus ToolbarHeight; e.g. 1080 with a 60 toolbar gives 1020.
                VideoControl.Height = PlayerHeight - Frame.ToolbarHeight;
                VideoControl.Focusable = true;
                CurrentAddress = Path;
                VideoControl.Address = CurrentAddress;

                // Right-button releases are marked handled so they do not reach the browser.
                VideoControl.PreviewMouseRightButtonUp += delegate (object s, MouseButtonEventArgs e)
                {
                    e.Handled = true;
                };
                // A press that started as touch or stylus has already been sent to the browser by
                // PerformDesiredAction, so the mouse-down that follows for it is handled here and
                // the flag is cleared.
                VideoControl.PreviewMouseDown += delegate (object s, MouseButtonEventArgs e)
                {
                    if (isTouchDown)
                    {
                        e.Handled = true;
                        isTouchDown = false;
                    }
                };
                VideoControl.PreviewTouchDown += delegate (object s, TouchEventArgs e) {
                    var point = e.GetTouchPoint(VideoControl);
                    PerformDesiredAction(point.Position.X, point.Position.Y);
                };
                VideoControl.PreviewStylusDown += delegate (object s, StylusDownEventArgs e) {
                    var point = e.GetPosition(VideoControl);
                    PerformDesiredAction(point.X, point.Y);
                };
                VideoControl.FrameLoadEnd += delegate (object s, FrameLoadEndEventArgs e) {
                    host = VideoControl.GetBrowserHost();
                };
                VideoControl.TouchLeave += delegate (object s, TouchEventArgs e)
                {
                    LastSavedPoint = null;
                    isTouchDown = false;
                };
                // A touch release completes the click begun in PerformDesiredAction by sending a
                // left-button up at the release point; nothing is sent until a host has been
                // obtained.
                VideoControl.PreviewTouchUp += delegate (object s, TouchEventArgs e)
                {
                    LastSavedPoint = null;
                    isTouchDown = false;
                    var point = e.GetTouchPoint(VideoControl);
                    if (host != null)
                    {
                        host.SendMouseClickEvent((int)point.Position.X, (int)point.Position.Y, MouseButtonType.Left, true, 1, CefEventFlags.None);
                    }
                };
                VideoControl.PreviewStylusUp += delegate (object s, StylusEventArgs e)
                {
                    LastSavedPoint = null;
                    isTouchDown = false;
                    var point = e.GetPosition(VideoControl);
                    if (host != null)
                    {
                        host.SendMouseClickEvent((int)point.X, (int)point.Y, MouseButtonType.Left, true, 1, CefEventFlags.None);
                    }
                };
                RenderOptions.SetBitmapScalingMode(VideoControl, BitmapScalingMode.HighQuality);
                Frame.Width = PlayerWidth;
                Frame.Height = PlayerHeight;
                Frame.PlayerContent.Children.Clear();
                Frame.PlayerContent.Children.Add(VideoControl);

                VideoControl.LoadingStateChanged += BrowserLoadingStateChanged;
            } else
            {
                log.Debug("Cef not initialized!");
            }
            
        }
        catch (Exception)
        {
            // Any exception while building the browser leaves a black panel of the player size
            // with an error message in place of the browser.
            var grid = new Grid();
            grid.Background = Brushes.Black;
            grid.Width = this.PlayerWidth;
            grid.Height = this.PlayerHeight;
            
            var tb = new TextBlock();
            tb.FontFamily = Application.Current.FindResource("Poppins") as FontFamily;
            tb.Text = "Could not open this URL!";
            tb.Foreground = Brushes.White;
            tb.FontSize = 14;
            tb.VerticalAlignment = VerticalAlignment.Center;
            tb.HorizontalAlignment = HorizontalAlignment.Center;

            grid.Children.Add(tb);

            Frame.PlayerContent.Children.Add(grid);
        }

        // Subscribed after the try/catch, so toolbar events are forwarded whether or not the
        // browser was created.
        Frame.Minimized += Frame_Minimized;
        Frame.FullScreenEnabled += Frame_FullScreenEnabled;
        Frame.PollClicked += Frame_PollClicked;
        Frame.EnableMicClicked += Frame_EnableMicClicked;
        Frame.EnableWebcamClicked += Frame_EnableWebcamClicked;
        Frame.EnableGlobalCollabClicked += Frame_EnableGlobalCollabClicked;
        Frame.EnableGlobalMicClicked += Frame_EnableGlobalMicClicked;
        Frame.EnableUserMicClicked += Frame_EnableUserMicClicked;
        Frame.EnableUserDrawingAccessClicked += Frame_EnableUserDrawingAccessClicked;
        Frame.EnableScreenShareClicked += Frame_EnableScreenShareClicked;
        Frame.EnableDrawClicked += Frame_EnableDrawClicked;
        Frame.WindowOpenEvt += Frame_WindowOpenEvt;
    }
    #endregion

    /// <summary>
    /// Perform action by sending mouse event to embedded video control
    /// </summary>
    /// <param name="x">X coordinate of mouse pointer</param>
    /// <param name="y">Y coordinate of mouse pointer</param>
    private void PerformDesiredAction(double x, double y)
    {
        System.Console.WriteLine("Touch down");
        isTouchDown = true;
        // The host is fetched on each press instead of waiting for FrameLoadEnd. Only the
        // button-down is sent here, with the coordinates truncated to ints; the matching up comes
        // from PreviewTouchUp or PreviewStylusUp. The calling thread then sleeps 120 ms.
        host = VideoControl.GetBrowserHost();
        if(host != null)
        {
            host.SendMouseClickEvent((int)x, (int)y, MouseButtonType.Left, false, 1, CefEventFlags.None);
            Thread.Sleep(120);

            lastPoint.X = x;
            lastPoint.Y = y;
        }
    }

    /// <summary>
    /// Each Frame_* toolbar handler re-raises the frame's event as this panel's own event, with the
    /// panel as sender and the same value; nothing happens when there are no subscribers.
    /// </summary>
    private void Frame_EnableDrawClicked(object sender, bool e)
    {
        if (EnableDrawEvt != null)
        {
            EnableDrawEvt(this, e);
        }
    }

    private void Frame_EnableWebcamClicked(object sender, bool e)
    {
        if (EnableWebcamEvt != null)
        {
            EnableWebcamEvt(this, e);
        }
    }

    private void Frame_EnableGlobalMicClicked(Object sender, bool e)
    {
        if (EnableGlobalMicEvt != null)
        {
            EnableGlobalMicEvt(this, e);
        }
    }
    
    private void Frame_EnableGlobalCollabClicked(object sender, bool e)
    {
        if (EnableGlobalCollabEvt != null)
        {
            EnableGlobalCollabEvt(this, e);
        }
    }

    private void Frame_EnableUserMicClicked(object sender, UserAccessEvtData e)
    {
        if (EnableUserMicEvt != null)
        {
            EnableUserMicEvt(this, e);
        }
    }

    private void Frame_EnableUserDrawingAccessClicked(object sender, UserAccessEvtData e)
    {
        if (EnableUserDrawingAccessEvt != null)
        {
            EnableUserDrawingAccessEvt(this, e);
        }
    }

    private void Frame_EnableMicClicked(object sender, bool e)
    {
        if (EnableMicEvt != null)
        {
            EnableMicEvt(this, e);
        }
    }

    private void Frame_EnableScreenShareClicked(object sender, bool e)
    {
        if (EnableScreenShareEvt != null)
        {
            EnableScreenShareEvt(this, e);
        }
    }

    private void Frame_PollClicked(object sender, bool e)
    {
        if (PollClickedEvt != null)
        {
            PollClickedEvt(this, e);
        }
    }

    private void Frame_WindowOpenEvt(object sender, LiveSessionTabType e)
    {
        if (WindowOpenEvt != null)
        {
            WindowOpenEvt(this, e);
        }
    }

    private void ResetUI(KGoLiveType confType)
    {
        // Invoke runs synchronously on the UI thread, so the buttons and the tab are set before
        // SetUrl changes the address. Radio_Conference hides the video and screen share buttons,
        // and every other type shows them.
        this.Dispatcher.Invoke(() =>
        {
            Frame.EnableVideoBtn.Visibility =
            confType == KGoLiveType.Radio_Conference ? Visibility.Collapsed : Visibility.Visible;

            Frame.EnableScreenShareBtn.Visibility =
            confType == KGoLiveType.Radio_Conference ? Visibility.Collapsed : Visibility.Visible;

            // By default, show the participants tab for users
            this.Frame.SwitchTab(LiveSessionTabType.USERS_TAB_EVT);
        });
    }

    /// <summary>
    /// Resets the panel for the given conference type and navigates the browser to the meeting address.
    /// </summary>
    /// <param name="link">Address of the meeting</param>
    public async Task SetUrl(string link, bool isfullscreen, KGoLiveType confType = KGoLiveType.GO_LIVE_VIRTUAL_TUTORING)
    {
        Console.WriteLine("SetURL link:" + link);
        // Reset UI of info page like view of panel, name, etc.
        ResetUI(confType);

        await this.Dispatcher.InvokeAsync(async () =>
        {
            // CurrentAddress is updated only when a live browser exists, so a later resume loads
            // this link; when there is no browser the link is dropped.
            if (VideoControl != null && !VideoControl.IsDisposed)
            {
                CurrentAddress = link;
                VideoControl.Address = link;
            }
        });
    }


    private void Frame_FullScreenEnabled(object sender, bool e)
    {
        if (FullScreenEnabledEvt != null)
        {
            FullScreenEnabledEvt(this, e);
        }
    }

    // Handle minimizing of this panel
    private void Frame_Minimized(object sender, bool isMinimize)
    {
        // IsChecked is the opposite of the minimized state, so a checked button means the content
        // is shown, which is also how ShowBBBPanel sets it.
        Frame.PlayerContentGrid.Visibility = isMinimize ? Visibility.Collapsed : Visibility.Visible;
        Frame.MinimizeBtn.IsChecked = !isMinimize;

        MinimizedEvt?.Invoke(this, isMinimize);
    }

    public void SwitchTab(LiveSessionTabType tab)
    {
        // Dispatcher.Invoke lets callers on other threads switch the tab; it blocks until the UI
        // thread has run the change.
        this.Dispatcher.Invoke(() =>
        {
            this.Frame.SwitchTab(tab);
        });
    }

    public void EnableRoomStatus(LiveRoomDeviceType roomDeviceType, bool enable)
    {
        this.Dispatcher.Invoke(() =>
        {
            this.Frame.EnableRoomStatus(roomDeviceType, enable);
        });
    }

    // Pauses the video by loading a blank page, resumes it by loading the current address again
    public async Task PauseVideo(bool pause)
    {        
        // Both branches set Address and then, after 100 ms, call Load with the same address in a
        // continuation. Pausing never changes CurrentAddress, so resuming returns to the last
        // address set by Init or SetUrl.
        if (pause)
        {
            if(VideoControl != null && !VideoControl.IsDisposed) {
                VideoControl.Address = "about:blank";
                await Task.Delay(100).ContinueWith(t =>
                {
                    VideoControl.Load("about:blank");
                });
            }
        }
        else
        {
            if(VideoControl != null && !VideoControl.IsDisposed) {
                VideoControl.Address = CurrentAddress;
                await Task.Delay(100).ContinueWith(t =>
                {
                    VideoControl.Load(CurrentAddress);
                });
            }
        }

    }
    public async void SwitchToFullscreen(bool fullscreen)
    {
        // Being async void, this cannot be awaited by callers. After a 100 ms delay it recomputes
        // the sizes by the same rule as the constructor, and it resizes the frame even when no
        // browser exists.
        await Task.Delay(100);
        if (fullscreen)
        {
            PlayerWidth = (int)SystemParameters.PrimaryScreenWidth;
            PlayerHeight = (int)SystemParameters.PrimaryScreenHeight;
        }
        else
        {
            PlayerWidth = (int)(SystemParameters.PrimaryScreenWidth * 0.25);
            PlayerHeight = (int)SystemParameters.PrimaryScreenHeight;
        }
        Frame.Width = PlayerWidth;
        Frame.Height = PlayerHeight;
        if(VideoControl != null && !VideoControl.IsDisposed) {
            VideoControl.Width = PlayerWidth;
            VideoControl.Height = PlayerHeight - Frame.ToolbarHeight;
        }
    }

    // Reloads CEF browser to be able to get updated settings
    public void Reload()
    {
        if(VideoControl != null && !VideoControl.IsDisposed) {
            // Passing true reloads while ignoring cached content.
            VideoControl.Reload(true);
        }
    }

    // CEF state changed, write it to log (just for info)
    static void BrowserLoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
    {
        // Being static, this handler works only from the sender; it logs when loading starts and
        // ends and prints the rendered size once loading ends.
        if (e.IsLoading)
        {
            log.Info("Cef browser is loading");
        }
        else
        {
            log.Info("Cef browser is loaded");
            if (sender is ChromiumWebBrowser)
            {
                Console.WriteLine("GoLivePanel onloaded actual size:{0}x{1}", (sender as ChromiumWebBrowser).ActualWidth, (sender as ChromiumWebBrowser).ActualHeight);
            }
        }
    }

    private void Frame_Closed(object sender, EventArgs e)
    {
        try
        {
            // The browser is disposed first and then Close removes the panel; when Close's
            // animation ends it calls OnDeleted, which finds VideoControl null and disposes
            // nothing. Dispose errors are logged at debug level and do not stop the close.
            if (VideoControl != null && !VideoControl.IsDisposed)
            {
                VideoControl.Dispose();
                VideoControl = null;
            }
        }
        catch (Exception ex)
        {

            log.Debug("Frame_Closed GoLivePanel dispose exception");
            log.Debug(ex.Message);
            log.Debug(ex.StackTrace);
        }
        Close();
    }

    public override void OnDeleted()
    {
        try
        {
            // Setting VideoControl to null after disposal makes repeated calls do nothing.
            if (VideoControl != null && !VideoControl.IsDisposed)
            {
                VideoControl.Dispose();
                VideoControl = null;
            }
        }
        catch (Exception ex)
        {

            log.Debug("Frame_Closed onDelete disposing exception");
            log.Debug(ex.Message);
            log.Debug(ex.StackTrace);
        }
    }

    public override void Release()
    {
        Frame.Release();
    }

    // Create YoutubePlaceHolder, if is player serialized
    protected override PlaceHolder.VideoPlaceHolder CreatePlaceHolder(string path)
    {
        // Used by the base PrepareForSerialization, which puts this placeholder, with the panel's
        // RenderTransform, in the panel's place.
        return new PlaceHolder.YoutubePlaceHolder(path);
    }

    public void ShowBBBPanel()
    {
        // Shows the content and checks the minimize button, the same state Frame_Minimized sets
        // when the panel is restored.
        Frame.PlayerContentGrid.Visibility = Visibility.Visible;
        Frame.MinimizeBtn.IsChecked = true;
        Frame.ShowPanel();
    }

    // Inits users to show them in users tab
    public void InitUsers(LiveRoomModel liveRoomModel)
    {
        // This method and the session-state methods after it forward to the frame only when it
        // exists, calling it directly and not through the dispatcher as SwitchTab and
        // EnableRoomStatus do.
        if(Frame != null)
        {
            Frame.InitUsers(liveRoomModel);
        }
    }

    public void SetLiveOn(bool isLive)
    {
        if(Frame != null)
        {
            Frame.SetLiveOn(isLive);
        }
    }

    public void StopGlobalMic()
    {
        if(Frame != null)
        {
            Frame.StopGlobalMic();
        }
    }

    public void HandleNewMessageEvt()
    {
        if(Frame != null)
        {
            Frame.HandleNewMessageEvt();
        }
    }

    // Handle incomming event of user setting status to speaking
    public void HandleUsersSpeakingState(SpeakingStatusModel speakingStatusModel)
    {
        if(Frame != null)
        {
            Frame.HandleUsersSpeakingState(speakingStatusModel);
        }
    }

    public void HandleUsersJoiningState(MicJoiningStatusModel joiningStatusModel)
    {
        if(Frame != null)
        {
            Frame.HandleUsersJoiningState(joiningStatusModel);
        }
    }
    
    public void HandleUsersMicState(MicJoiningStatusModel joiningStatusModel)
    {
        if(Frame != null)
        {
            Frame.HandleUsersMicState(joiningStatusModel);
        }
    }

    public void HandleUserHandRaisedState(string userHandRaisedModel)
    {
        if(Frame != null)
        {
            Frame.HandleUserHandRaisedState(userHandRaisedModel);
        }
    }

    public void HandleUserHandUnRaisedState(string userWelvitorId)
    {
        if (Frame != null)
        {
            Frame.HandleUserHandUnRaisedState(userWelvitorId);
        }
    }
}
}
