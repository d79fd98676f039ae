/*
 * Runs the live-session and search features of the main window. The go-live handlers open selector
 * dialogs that start or stop either a LiveBroadcastMgr stream or a FlowMan-managed session, and
 * they keep goLiveDropWidget and the lazily created GoLivePanel in step with the running state.
 * Panel toggles are forwarded to FlowMan as live-room socket messages, and FlowMan room events are
 * passed back to the panel. Every dialog is an EmptyDialog added to TopGrid before Show is called.
 * The search windows (CALRARO, AskEins, online media) are held in fields that their Closed
 * handlers reset, so a new one opens only after the previous one has closed, and their results
 * reach the canvas through Item_Dropped.
 */
using TELVAREN.QUATELOR.ScratchPad.EventManager;
using TELVAREN.QUATELOR.ScratchPad.Language;
using LangSource = TELVAREN.QUATELOR.ScratchPad.Language.LangSource;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Controls;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Controls.EventArguments;
using TELVAREN.Utils.IO;
using TELVAREN.WPF.Controls;
using TELVAREN.WPF.Controls.Buttons;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.WPF.Controls.Dialogs;
using TELVAREN.WPF.Controls.DropLayer;
using TELVAREN.WPF.Controls.EinsHandler;
using TELVAREN.WPF.Controls.EventArguments;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Images;
using TELVAREN.WPF.Controls.Player;
using TELVAREN.Web.Flow.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using System.Windows.Xps.Packaging;
using TELVAREN.QUATELOR.ScratchPad.Toolbars;
using TELVAREN.QUATELOR.ScratchPad.Composition;
using TELVAREN.Web.Flow.ApiUtils;
using TELVAREN.Web.Flow.ApiModels;

namespace TELVAREN.QUATELOR.ScratchPad
{
    /// <summary>   TELVAREN ScratchPad Main Window implementing IDisposable interface. 
    ///             
    /// Class containing TELVAREN main window with all subviews. Mainwindow derived from from WPF Window class.
    ///             
    /// </summary>
    public partial class MainWindow : System.Windows.Window, System.IDisposable
    {
        #region Handle collabration events
        /// <summary>
        /// Handle go-live required events from bottom menu bar
        /// </summary>
        /// <param name="start"></param>
        private async void HandleBroadcastGoLive(bool start)
        {
            // A true argument opens the stream selector dialog; a false argument stops the current
            // broadcast at once without showing any dialog.
            if (start) //Go-Live enable
            {
                // The icons are rearranged from the widget's current live flag before the dialog
                // is shown.
                RearrangeIcons(goLiveDropWidget.IsLiveEnabled);

                // The close control is hidden, so the cancel event handled below is the path this
                // code gives for dismissing the dialog.
                var dialogHolder = new EmptyDialog
                {
                    ShowCloseControl = false
                };
                var goLiveSelectorDlg = new KLiveBroadcastDlg(dialogHolder);
                // The dialog's stream details are handed to LiveBroadcastMgr.Start. The widget
                // state is refreshed later by the Closed handler and by the LiveBroadcastMgr_
                // handlers further down.
                goLiveSelectorDlg.LiveBroadcastEvent += (s, streamDetails) =>
                {
                    LiveBroadcastMgr.Start(streamDetails);
                };
                // The lambda is async but awaits nothing; it only closes the host dialog.
                goLiveSelectorDlg.LiveCancelledEvt += async (s, ea) =>
                {
                    dialogHolder.Close();
                };
                goLiveSelectorDlg.ToDesktopRequested += (s, e) =>
                {
                    BottomMenu.ToDesktop();
                };
                // On close, the widget is set from the manager's real session state rather than
                // from the toggle the user clicked. For example, after a cancel
                // IsLiveSessionRunning is false, so the widget turns off again.
                dialogHolder.Closed += (c, d) =>
                {
                    goLiveDropWidget.IsLiveEnabled = LiveBroadcastMgr.IsLiveSessionRunning;
                    goLiveSelectorDlg = null;
                };

                // The selector must be set as the host's child before the host joins TopGrid and
                // is shown.
                dialogHolder.SetMainAreaChild(goLiveSelectorDlg);

                TopGrid.Children.Add(dialogHolder);
                dialogHolder.Show();
            }
            else
            {
                LiveBroadcastMgr.Stop();
            }
        }

        private void LiveBroadcastMgr_BroadcastStopped(object sender, EventArgs e)
        {
            Console.WriteLine("LiveBroadcastMgr_BroadcastStopped");
            // The UI work is marshalled through Dispatcher.Invoke, because it creates dialog
            // elements and sets a widget property, and this works even when the stop event is
            // raised off the UI thread.
            this.Dispatcher.Invoke(() =>
            {
                goLiveDropWidget.IsLiveEnabled = LiveBroadcastMgr.IsLiveSessionRunning;

                // This end-of-session dialog keeps the default close control, unlike the selector
                // dialogs.
                var dialogHolder = new EmptyDialog();
                var LiveSessionEndDlg = new KLiveSessionEndDlg(dialogHolder);
                dialogHolder.Closed += (c, d) =>
                {
                    LiveSessionEndDlg = null;
                };

                dialogHolder.SetMainAreaChild(LiveSessionEndDlg);

                TopGrid.Children.Add(dialogHolder);
                dialogHolder.Show();
            });
        }

        /// <summary>
        /// Brings the widget back in line with the manager's session state, then reports the
        /// failure in a modal message box.
        /// </summary>
        private void LiveBroadcastMgr_BroadcastException(object sender, EventArgs e)
        {
            Console.WriteLine("LiveBroadcastMgr_BroadcastException");
            goLiveDropWidget.IsLiveEnabled = LiveBroadcastMgr.IsLiveSessionRunning;

            MessageBox.Show("Live broadcast exception occured.", "Live Broadcast", MessageBoxButton.OK);
        }

        /// <summary>
        /// Only updates the widget from the manager's running flag once the stream has started.
        /// </summary>
        private void LiveBroadcastMgr_BroadcastStarted(object sender, EventArgs e)
        {
            Console.WriteLine("LiveBroadcastMgr_BroadcastStarted");
            goLiveDropWidget.IsLiveEnabled = LiveBroadcastMgr.IsLiveSessionRunning;
        }


        /// <summary>
        /// Handles only the start case; a false argument does nothing here. The dialog collects a
        /// meeting link and password for an external video conference.
        /// </summary>
        private async void HandleOtherVCGoLive(bool start)
        {
            if (start) //Go-Live enable
            {
                RearrangeIcons(goLiveDropWidget.IsLiveEnabled);

                EmptyDialog dialogHolder = new EmptyDialog();
                dialogHolder.ShowCloseControl = false;
                var otherVCInputDlg = new KOtherVCDlg(dialogHolder);
                otherVCInputDlg.MeetingConfirmEvent += async (s, meetingDetails) =>
                {
                    // Sends the link using the first element of the ClassID, UserWelvitorID and
                    // InstitutionWelvitorID arrays, so each array must hold at least one entry.
                    // The confirm handler does not itself close the dialog.
                    ExtendedAPIResponse apiResp = await WelvitorLoginViewModel.sendConferenceLink(WelvitorAcademyViewModel.AccessToken,
                        WelvitorAcademyViewModel.ClassID[0], WelvitorAcademyViewModel.UserWelvitorID[0],
                            WelvitorAcademyViewModel.InstitutionWelvitorID[0],
                                meetingDetails.MeetingLink, meetingDetails.MeetingPasswd);
                    // The outcome is only written to the console; the user is shown nothing on
                    // either success or failure.
                    if (apiResp.IsSuccessStatusCode)
                    {
                        WelvitorSendConfLinkResponse sendConfLinkResp = apiResp.Content as WelvitorSendConfLinkResponse;
                        Console.WriteLine("SendConfLink response message: " + sendConfLinkResp.message);
                    }

                    else
                    {
                        Console.WriteLine("SendConfLink: Error while processing your request!!!");
                    }
                };
                otherVCInputDlg.MeetingCancelledEvt += async (s, ea) =>
                {
                    dialogHolder.Close();
                };
                dialogHolder.Closed += (c, d) =>
                {
                    otherVCInputDlg = null;
                };

                dialogHolder.SetMainAreaChild(otherVCInputDlg);

                TopGrid.Children.Add(dialogHolder);
                dialogHolder.Show();
            }
        }


        /// <summary>
        /// Handle go-live required events from bottom menu bar
        /// </summary>
        /// <param name="start"></param>
        private async void HandleWelvitorGoLive(bool start)
        {
            // A true argument opens the conference-type selector; a false argument awaits
            // StopRunningLive, which ends the FlowMan session and shows its summary.
            if (start) //Go-Live enable
            {
                RearrangeIcons(goLiveDropWidget.IsLiveEnabled);

                EmptyDialog dialogHolder = new EmptyDialog();
                dialogHolder.ShowCloseControl = false;
                var goLiveSelectorDlg = new KGoLiveSelectorDlg(dialogHolder);
                goLiveSelectorDlg.LiveSelectedEvt += (s, confType) =>
                {
                    // The chosen conference type drives ShowLiveSessionWindow, which fetches the
                    // meeting URL and loads it into the live panel.
                    ShowLiveSessionWindow(confType);
                };
                goLiveSelectorDlg.LiveCancelledEvt += async (s, ea) =>
                {
                    dialogHolder.Close();
                };
                dialogHolder.Closed += (c, d) =>
                {
                    // The widget follows FlowMan's running flag here, not LiveBroadcastMgr's,
                    // because this path is managed by FlowMan.
                    goLiveDropWidget.IsLiveEnabled = FlowMan.IsLiveSessionRunning;
                    goLiveSelectorDlg = null;
                };

                dialogHolder.SetMainAreaChild(goLiveSelectorDlg);

                TopGrid.Children.Add(dialogHolder);
                dialogHolder.Show();
            }
            else
            {
                await StopRunningLive();
            }
        }

        /// <summary>
        /// Before ending the meeting, the global mic is stopped and the panel goes back to the
        /// conference-link tab. HandleEndLiveMeeting returns a pair: Item1 is success, and Item2 is
        /// the session id used for the summary.
        /// </summary>
        private async Task StopRunningLive()
        {
            if (goLivePanel != null)
            {
                goLivePanel.StopGlobalMic();
                goLivePanel.SwitchTab(LiveSessionTabType.KConfLink);
            }

            Tuple<bool, string> m_endliveResp = await FlowMan.HandleEndLiveMeeting(WelvitorAcademyViewModel.AccessToken, WelvitorAcademyViewModel.UserWelvitorID[0]);
            if (m_endliveResp.Item1)
            {
                if (goLivePanel != null)
                    goLivePanel.SetLiveOn(false);
                goLiveDropWidget.IsLiveEnabled = false;
                // Inside this branch Item1 is true, so RearrangeIcons is always called with false
                // here.
                RearrangeIcons(!m_endliveResp.Item1);

                // Show End Live summary as modal.                    
                ShowLiveSessionSummary(m_endliveResp.Item2);
            }
            else
            {
                // On failure the widget is put back to live, since the session is treated as still
                // running, and the user is told.
                goLiveDropWidget.IsLiveEnabled = true;
                MessageBox.Show("End Live failed.", "Go Live", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Fetches the summary for the given session id. If the request fails, no dialog is shown.
        /// </summary>
        private async void ShowLiveSessionSummary(string sessionId)
        {
            ExtendedAPIResponse livesessionResp = await WelvitorGoLiveViewModel.Instance.GetLiveSessionSummary(sessionId, WelvitorAcademyViewModel.AccessToken);

            if (livesessionResp.IsSuccessStatusCode)
            {
                // The summary sits at Content → message → summary. Its duration, audio and video
                // minutes, and student counts are logged, then passed to the summary dialog.
                Summary liveSessionSummary = (livesessionResp.Content as LiveSessionSummaryResponse).message.summary;
                Console.WriteLine("summary resp recvd {0} {1} {2} {3} {4}", liveSessionSummary.duration, liveSessionSummary.audioMinutes,
                    liveSessionSummary.videoMinutes, liveSessionSummary.presentStudents, liveSessionSummary.totalStudents);

                var dialogHolder = new EmptyDialog();
                var LiveSessionSummaryDlg = new KLiveSessionEndSummaryDlg(dialogHolder, liveSessionSummary);
                dialogHolder.Closed += (c, d) =>
                {
                    LiveSessionSummaryDlg = null;
                };

                dialogHolder.SetMainAreaChild(LiveSessionSummaryDlg);

                TopGrid.Children.Add(dialogHolder);
                dialogHolder.Show();
            }
        }

        /// <summary>
        /// Builds the panel once and wires its events. Later calls only reveal the existing panel
        /// through ShowBBBPanel, so event handlers are never subscribed twice.
        /// </summary>
        private void InitLivePanel()
        {
            if (goLivePanel == null)
            {
                // The panel is created with a fixed base address and false as its second argument.
                // It opens on the conference-link tab.
                goLivePanel = new GoLivePanel("https://liveclass.example", false);
                goLivePanel.SwitchTab(LiveSessionTabType.KConfLink);
                goLivePanel.FullScreenEnabledEvt += GoLivePanel_FullScreenEnabledEvt;
                // When the panel is collapsed, the maximize button appears and the icons are
                // arranged as if nothing were published. When it is expanded, the reverse applies.
                goLivePanel.MinimizedEvt += (object sender, bool isCollapsed) =>
                {
                    BBBMaximizeMBtn.Visibility = isCollapsed ? Visibility.Visible : Visibility.Collapsed;
                    RearrangeIcons(!isCollapsed);
                };
                // Each device toggle is forwarded to FlowMan as a room-wide socket message, with
                // an empty user id.
                goLivePanel.EnableMicEvt += (object sender, bool args) =>
                {
                    FlowMan.HandleLiveRoomSocketSend(LiveRoomDeviceType.Mic, args, "");
                };
                goLivePanel.EnableScreenShareEvt += (object sender, bool args) =>
                {
                    FlowMan.HandleLiveRoomSocketSend(LiveRoomDeviceType.ScreenShare, args, "");
                };
                goLivePanel.EnableWebcamEvt += (object sender, bool args) =>
                {
                    FlowMan.HandleLiveRoomSocketSend(LiveRoomDeviceType.Webcam, args, "");
                };
                goLivePanel.EnableGlobalCollabEvt += (object sender, bool args) =>
                {
                    FlowMan.HandleLiveRoomSocketSend(LiveRoomDeviceType.GlobalCollab, args, "");
                    // Turning global collaboration on or off also updates the mouse pointer
                    // handling for the whole room.
                    HandleMousePointerOnGlobalCollabStateChange(args);
                };
                goLivePanel.EnableGlobalMicEvt += (object sender, bool args) =>
                {
                    FlowMan.HandleLiveRoomSocketSend(LiveRoomDeviceType.GlobalMic, args, "");
                };
                goLivePanel.EnableUserDrawingAccessEvt += (object sender, UserAccessEvtData args) =>
                {
                    // Per-user toggles carry the target user's id, so access is changed for that
                    // participant only.
                    FlowMan.HandleLiveRoomSocketSend(LiveRoomDeviceType.UserDrawingAccess, args.Enabled, args.UserID);
                    HandleMousePointerOnUserCollabStateChange(args.UserID, args.Enabled);
                };
                goLivePanel.EnableUserMicEvt += (object sender, UserAccessEvtData args) =>
                {
                    FlowMan.HandleLiveRoomSocketSend(LiveRoomDeviceType.UserMic, args.Enabled, args.UserID);
                };
                // Tab changes in the panel are reported to FlowMan, so the remote room can follow
                // the active tab.
                goLivePanel.WindowOpenEvt += (object sender, LiveSessionTabType args) =>
                {
                    FlowMan.HandleLiveRoomTabChange(args);
                };
            }
            else
            {
                goLivePanel.ShowBBBPanel();
            }

            // The panel is added only while BBBGrid is empty, which stops repeated calls from
            // adding it a second time.
            if (BBBGrid.Children.Count == 0)
            {
                BBBGrid.Children.Add(goLivePanel);

            }
        }

        private void GoLivePanel_FullScreenEnabledEvt(object sender, bool isFullScreen)
        {
            Console.WriteLine("GoLive fullscreen:" + isFullScreen.ToString());
            // In fullscreen the login toolbar is collapsed, so the panel can use the space;
            // leaving fullscreen restores the toolbar.
            if (isFullScreen)
            {
                goLivePanel.SwitchToFullscreen(true);
                LoginToolbar.Visibility = Visibility.Collapsed;
            }
            else
            {
                goLivePanel.SwitchToFullscreen(false);
                LoginToolbar.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// This and the following FlowMan handlers check for a null panel, because the panel exists
        /// only after InitLivePanel has run. Events that arrive before then are dropped.
        /// </summary>
        private void FlowMan_LiveSessionPanelOpenedEvt(object sender, LiveSessionTabType evtType)
        {
            if (goLivePanel != null)
            {
                goLivePanel.SwitchTab(evtType);
            }
        }

        private void FlowMan_LiveRoomPanelOpenedEvt(object sender, LiveSessionTabType evtType)
        {
            if (goLivePanel != null)
            {
                goLivePanel.SwitchTab(evtType);
            }
        }

        /// <summary>
        /// Applies a remote device state change, such as a mic or webcam turned on or off, to the
        /// panel's room status display.
        /// </summary>
        private void FlowMan_LiveRoomDeviceStatusEvt(object sender, LiveRoomDeviceStatus deviceStatus)
        {
            if (goLivePanel != null)
            {
                goLivePanel.EnableRoomStatus(deviceStatus.DeviceType, deviceStatus.IsEnabled);
            }
        }

        /// <summary>
        /// Rebuilds the panel's participant list from the updated room model.
        /// </summary>
        private void FlowMan_LiveRoomUpdatedEvt(object sender, LiveRoomModel liveRoomModel)
        {
            if (goLivePanel != null)
            {
                goLivePanel.InitUsers(liveRoomModel);
            }
        }

        /// <summary>
        /// Passes speaking indicators for room users on to the panel.
        /// </summary>
        private void FlowMan_SpeakingStatusUpdated(object sender, SpeakingStatusModel speakingStatusModel)
        {
            if (goLivePanel != null)
            {
                goLivePanel.HandleUsersSpeakingState(speakingStatusModel);
            }
        }

        /// <summary>
        /// Passes mic join states for users on to the panel.
        /// </summary>
        private void FlowMan_JoiningStatusUpdated(object sender, MicJoiningStatusModel joiningStatusModel)
        {
            if (goLivePanel != null)
            {
                goLivePanel.HandleUsersJoiningState(joiningStatusModel);
            }
        }

        private void FlowMan_MicStatusUpdated(object sender, MicJoiningStatusModel joiningStatusModel)
        {
            if (goLivePanel != null)
            {
                goLivePanel.HandleUsersMicState(joiningStatusModel);
            }
        }

        /// <summary>
        /// The hand-raise event carries a plain string, which is passed to the panel unchanged.
        /// </summary>
        private void FlowMan_UserHandRaisedEvt(object sender, string handRaisedModel)
        {
            if (goLivePanel != null)
            {
                goLivePanel.HandleUserHandRaisedState(handRaisedModel);
            }
        }

        /// <summary>
        /// The lowered-hand event carries the user's id.
        /// </summary>
        private void FlowMan_UserHandUnRaisedEvt(object sender, string userWelvitorId)
        {
            if (goLivePanel != null)
            {
                goLivePanel.HandleUserHandUnRaisedState(userWelvitorId);
            }
        }

        /// <summary>
        /// Lets the panel signal that a new chat message has arrived; the event arguments are not
        /// used.
        /// </summary>
        private void FlowMan_LiveRoomNewMsgEvt(object sender, EventArgs args)
        {
            if (goLivePanel != null)
            {
                goLivePanel.HandleNewMessageEvt();
            }
        }

        /// <summary>
        /// Loads about:blank to clear the conference page and marks the panel as not live. The
        /// widget is switched off whether or not a panel exists.
        /// </summary>
        internal async Task HideLiveSessionWindow()
        {
            await Dispatcher.InvokeAsync(async () =>
            {
                //empty the BBB webpage
                if (goLivePanel != null)
                {
                    await goLivePanel.SetUrl("about:blank", false);
                    goLivePanel.SetLiveOn(false);
                }
                goLiveDropWidget.IsLiveEnabled = false;
            });
        }

        /// <summary>
        /// The panel is used without a null check, so InitLivePanel, for example through
        /// ShowCollaborationWindow, must have run first. The URL is requested from FlowMan for the
        /// chosen type.
        /// </summary>
        private async void ShowLiveSessionWindow(KGoLiveType confType)
        {
            await Dispatcher.InvokeAsync(async () =>
            {
                // Get the conference url with token
                string meetingUrl = await FlowMan.GetGoLiveUrl(confType);

                await goLivePanel.SetUrl(meetingUrl, false, confType);

                goLivePanel.SetLiveOn(true);
                // The widget follows FlowMan's flag rather than being forced on, so it shows the
                // actual session state.
                goLiveDropWidget.IsLiveEnabled = FlowMan.IsLiveSessionRunning;

                goLivePanel.SwitchTab(LiveSessionTabType.BBB);
                // The conference tab is selected before the grid is made visible, so the meeting
                // page is what appears.
                BBBGrid.Visibility = Visibility.Visible;
            });
        }

        private async void ShowCollaborationWindow(bool isPublished)
        {
            // Saves the published flag in a field, makes sure the panel exists, and shows the grid
            // only when published. The maximize button is hidden in both cases.
            await Dispatcher.InvokeAsync(async () =>
            {
                isPubished = isPublished;
                InitLivePanel();

                BBBGrid.Visibility = isPublished ? Visibility.Visible : Visibility.Collapsed;
                RearrangeIcons(isPublished);
                BBBMaximizeMBtn.Visibility = Visibility.Collapsed;
            });


        }


        /// <summary>
        /// Launch CALRARO function
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void ksarwidget_Clicked(object sender, RoutedEventArgs e)
        {
            MixPanelTracking.Track("CALRARO Clicked");

            // Without internet access the event is marked handled and the method returns before
            // any login or window work.
            if (!NetworkHelper.GetIsInternetAccessAvailable())
            {
                MessageBox.Show(LangSource.Get("NoInternet"), LangSource.Get("NoInternetCaption"), MessageBoxButton.OK);
                e.Handled = true;
                return;
            }
            else
            {
                // Opens a new window only when none is open. Clicking again while one is open only
                // marks the event handled.
                if (CALRAROSearchWnd == null)
                {
                    // The loading animation covers the possible default login. It is hidden again
                    // after both success and failure.
                    ShowOrHideLoadingAnimation(this, new LoadingModel { IsLoading = true });
                    bool status = false;
                    // An empty default token starts a default login. An existing token counts as
                    // already logged in.
                    if (String.IsNullOrEmpty(WelvitorAcademyViewModel.DefaultAccessToken))
                    {
                        status = await WelvitorAcademyViewModel.getInstance().performDefaultLogin();
                    }
                    else
                    {
                        status = true;
                    }
                    if (!status)
                        MessageBox.Show(LangSource.Get("FatalError"), LangSource.Get("ErrorCaption"), MessageBoxButton.OK);
                    else
                    {

                        var dialogHolder = new EmptyDialog();
                        // The Closed handler closes the window, clears the field and switches the
                        // HTTP client back, which allows a later click to open a fresh window.
                        dialogHolder.Closed += CALRAROSearchdialogHolder_Closed;
                        CALRAROSearchWnd = new CALRAROSearchWindow(dialogHolder, this, null);
                        dialogHolder.SetMainAreaChild(CALRAROSearchWnd);

                        // Items dragged out of the search window go onto the canvas through the
                        // shared Item_Dropped handler.
                        CALRAROSearchWnd.Dropped += Item_Dropped;
                        CALRAROSearchWnd.ToDesktopRequested += (c, d) =>
                        {
                            BottomMenu.ToDesktop();
                        };

                        TopGrid.Children.Add(dialogHolder);
                        dialogHolder.Show();
                    }
                    ShowOrHideLoadingAnimation(this, new LoadingModel { IsLoading = false });
                }
            }
            e.Handled = true;
        }


        /// <summary>
        /// CALRARO Handler for deleting image search widget
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void ksarwidget_ImageSearchStarted(object sender, ImageSearchStartedEventArgs args)
        {
            // The text widget that started the search is removed from the canvas. If it sits
            // inside a GroupCanvas, the topmost enclosing group is removed instead, so a text
            // inside a group inside another group takes the outer group with it.
            FrameworkElement tmp = args.Text;
            if (tmp.Parent != null && tmp.Parent is GroupCanvas)
            {
                tmp = GroupCanvas.GetTopMostGroupParent(tmp.Parent as GroupCanvas);
            }
            QUATELORCanvas.Remove(tmp);
        }

        /// <summary>
        /// CALRARO Handler for getting image search widget result
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void ksarwidget_ImageResultDropped(object sender, ImageResultDroppedEventArgs args)
        {
            // Opens a search window pre-filled with the keyword and results, with the MyCloud
            // source checked. If a window is already open, these results are ignored.
            if (CALRAROSearchWnd == null)
            {
                var dialogHolder = new EmptyDialog();
                dialogHolder.Closed += CALRAROSearchdialogHolder_Closed;
                CALRAROSearchWnd = new CALRAROSearchWindow(dialogHolder, this, args.Keyword);
                dialogHolder.SetMainAreaChild(CALRAROSearchWnd);

                CALRAROSearchWnd.SetResult(args.Results);
                CALRAROSearchWnd.CALRAROChecked = false;
                CALRAROSearchWnd.MyCloudChecked = true;

                CALRAROSearchWnd.Dropped += Item_Dropped;
                CALRAROSearchWnd.ToDesktopRequested += (c, d) =>
                {
                    BottomMenu.ToDesktop();
                };

                TopGrid.Children.Add(dialogHolder);
                dialogHolder.Show();
            }
        }

        /// <summary>
        /// Launch AskEin function
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void einstarget_DoubleClicked(object sender, MouseButtonEventArgs e)
        {
            // Only one AskEins window can be open at a time; askEinsdialogHolder_Closed clears the
            // field again.
            if (AskEinsSearch == null)
            {
                var dialogHolder = new EmptyDialog();
                dialogHolder.Closed += askEinsdialogHolder_Closed;
                AskEinsSearch = new AskEinsChatWindow(dialogHolder, this);
                dialogHolder.SetMainAreaChild(AskEinsSearch);
                // The chat window is offset to 100,100, so it does not sit on the same margin as
                // the help link.
                dialogHolder.SetMainAreaChildPosition(new Thickness(100, 100, 0, 0));//for askeins tab, because the help content is on the same Margin as GroupCanvas bottom menu link.

                AskEinsSearch.PostPinEventHandler += askEinsPinPosted;
                AskEinsSearch.ErrorEventHandler += askEinsErrorOccured;

                TopGrid.Children.Add(dialogHolder);
                dialogHolder.Show();
            }
        }

        /// <summary>
        /// AskEins Handler for deleting item search widget
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void einstarget_ItemSearchStarted(object sender, ImageSearchStartedEventArgs args)
        {
            // Works the same way as the CALRARO handler above: the triggering widget, or its
            // topmost group, is removed from the canvas.
            FrameworkElement tmp = args.Text;
            if (tmp.Parent != null && tmp.Parent is GroupCanvas)
            {
                tmp = GroupCanvas.GetTopMostGroupParent(tmp.Parent as GroupCanvas);
            }
            QUATELORCanvas.Remove(tmp);
        }

        /// <summary>
        /// AskEins Handler for getting item search widget result
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void einstarget_ItemResultDropped(object sender, ImageResultDroppedEventArgs args)
        {
            // A null result list means nothing was found, which is the case when askEinsPinPosted
            // collected no items.
            if (args.Results != null)
            {
                List<FrameworkElement> itemList = args.Results as List<FrameworkElement>;
                // Each item gets its own GroupCanvas and is placed diagonally, starting at 100,100
                // and moving 50 each time, so the third item lands at 200,200. Each iteration also
                // pauses the calling thread for 100 ms.
                int i=100;
                int j=100;
                foreach (FrameworkElement item in itemList)
                {
                    GroupCanvas GC = new GroupCanvas();
                    GC.Add(item);
                    TransformHelper.Transform(item, i, j);
                    Item_Dropped(this, new DropLayerEventArgs(GC));
                    i += 50;
                    j += 50;
                    Thread.Sleep(100);
                }
            }
            else
            {
                MessageBox.Show("No corresponding content found!", "AskEins", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// This function is called when close event is received from AskInstruction window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CALRAROSearchdialogHolder_Closed(object sender, System.EventArgs e)
        {
            // Clearing the field lets the launch handlers create a new window. The HTTP client is
            // switched back with false when the window closes.
            if (CALRAROSearchWnd != null)
            {
                CALRAROSearchWnd.Close();
                CALRAROSearchWnd = null;
                WelvitorLoginViewModel.changeHttpClient(false);
            }
        }

        /// <summary>
        /// This function is called when close event is received from AskEins window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void askEinsdialogHolder_Closed(object sender, System.EventArgs e)
        {
            if (AskEinsSearch != null)
            {
                // Closes the chat window and clears the field, which lets a later double-click
                // open a new one.
                AskEinsSearch.Close();
                AskEinsSearch = null;
            }
        }

        /// <summary>
        /// This function is called when user clicks on drag icon received from AskEins window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventargs"></param>
        private void askEinsPinPosted(object sender, AskEinsPostPinEventArgs args)
        {
            // The item pin is used as a node id. The node content is fetched synchronously after a
            // notice is shown, and status code 0 counts as success.
            if (args != null && args.ItemPin != null)
            {
                string id = args.ItemPin;
                MessageBox.Show("Preparing notes to show on canvas!", "AskEins", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                NodeResult nodeResult = AskEinsFacade.GetNodeContent(id);
                EinsResultInfo result;
                // The list is created only when the first result arrives. If there are no image,
                // video or text results, it stays null, and einstarget_ItemResultDropped then
                // shows its not-found message.
                List<FrameworkElement> list = null;
                if (nodeResult != null && nodeResult.status.code == 0)
                {
                    result = nodeResult.result;
                    var finalImageResult = result.getImageResult();
                    for (int i = 0; finalImageResult != null && i < finalImageResult.Count; i++)
                    {
                        if (list == null)
                            list = new List<FrameworkElement>();

                        // Images become NRectImage elements of size 400, and videos become 320 by
                        // 240 YoutubeVideo elements.
                        FrameworkElement nRectimage = new NRectImage(finalImageResult[i].getUrl(), 400);
                        list.Add(nRectimage);
                    }

                    var finalVideoResult = result.getVideoResult();
                    for (int i = 0; finalVideoResult != null && i < finalVideoResult.Count; i++)
                    {
                        if (list == null)
                            list = new List<FrameworkElement>();

                        YoutubeVideo youtubeVideo = new YoutubeVideo(finalVideoResult[i].getUrl(), 320, 240);
                        list.Add(youtubeVideo);
                    }

                    var finalTextResult = result.getTextResult();
                    for (int i = 0; finalTextResult != null && i < finalTextResult.Count; i++)
                    {
                        if (list == null)
                            list = new List<FrameworkElement>();
                        string content = finalTextResult[i].getText();
                        // Empty text entries are skipped, although the list itself is still
                        // created for them.
                        if (!string.IsNullOrEmpty(content))
                        {
                            TextBlock block = new TextBlock();
                            block.LineStackingStrategy = LineStackingStrategy.BlockLineHeight;
                            block.LineHeight = 16;
                            block.Text = content;
                            block.FontSize = 16;
                            block.FontFamily = Application.Current.FindResource("Poppins") as FontFamily;
                            // Measuring with infinite space gives the unwrapped width, which is
                            // then capped at 70 percent of the screen. On a 1920-wide screen, text
                            // wider than 1344 is fixed at 1344 and wraps.
                            block.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                            double maxWidth = StaticHelper.ScreenWidth * 0.7;
                            if (block.DesiredSize.Width > maxWidth)
                            {
                                block.Width = maxWidth;
                            }
                            block.TextWrapping = TextWrapping.Wrap;
                            list.Add(block);
                        }
                    }

                    // The node's name is passed as the keyword, and the items reach the canvas
                    // through the same path as a drop from the item search.
                    ImageResultDroppedEventArgs eventargs = new ImageResultDroppedEventArgs(list, result.name);
                    einstarget_ItemResultDropped(this, eventargs);
                }
                else
                {
                    MessageBox.Show("AskEins fetch content failed!", "AskEins", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
        }

        /// <summary>
        /// This function is called when error is received from AskEins window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventargs"></param>
        private void askEinsErrorOccured(object sender, AskEinsErrorEventArgs args)
        {
            if (args != null)
            {
                // The error message from the event is used as the box caption, and the body text
                // stays fixed.
                MessageBox.Show("AskEins encountered error. Try again!", args.ErrorMessage, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }


        /// <summary>
        /// Unified search will lauch here through double click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cloudtarget_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only one media search window is allowed; dialogHolder_Closed clears UniSearch again.
            if (UniSearch == null)
            {
                var dialogHolder = new EmptyDialog();
                dialogHolder.Closed += dialogHolder_Closed;
                UniSearch = new OnlineMediaSearch(dialogHolder, this);
                dialogHolder.SetMainAreaChild(UniSearch);

                UniSearch.Dropped += Item_Dropped;

                TopGrid.Children.Add(dialogHolder);
                dialogHolder.Show();
            }
        }

        /// <summary>
        /// dialog holder close event handler.
        /// </summary>
        /// <param name="sender">   Source of the event. </param>
        /// <param name="e">        Event information. </param>
        private void dialogHolder_Closed(object sender, System.EventArgs e)
        {
            // Clearing UniSearch lets the next double-click open a new search window.
            UniSearch = null;
        }
        #endregion
    }
}
