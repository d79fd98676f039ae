using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using TELVAREN.Web.Flow.ApiModels;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.WPF.Controls.Dialogs;

namespace TELVAREN.WPF.Controls.Player
{
    /// <summary>
    /// Frame of the live class panel: device and room toggles, tabs, and the users list
    /// </summary>
    public partial class GoLivePanelBorder : UserControl
    {
        /// <summary>
        /// Backs UsersPanel. Its per-user access events are re-raised from this control.
        /// </summary>
        private KGoPanelCollabViewModel CollabViewModel;

        public event EventHandler<bool> Minimized;
        public event EventHandler<bool> FullScreenEnabled;
        public event EventHandler<bool> PollClicked;
        public event EventHandler<bool> EnableMicClicked;
        public event EventHandler<bool> EnableWebcamClicked;
        public event EventHandler<bool> EnableGlobalCollabClicked;
        public event EventHandler<bool> EnableGlobalMicClicked;
        public event EventHandler<bool> EnableScreenShareClicked;
        public event EventHandler<bool> EnableDrawClicked;
        public event EventHandler<UserAccessEvtData> EnableUserMicClicked;
        public event EventHandler<UserAccessEvtData> EnableUserDrawingAccessClicked;
        public event EventHandler<LiveSessionTabType> WindowOpenEvt;

        public double ToolbarHeight
        {
            // ActualHeight is 0 before the first layout pass, so MinHeight gives callers sizing
            // early (such as GoLivePanel.Init) a non-zero height.
            get { return Toolbar.ActualHeight > 0 ? Toolbar.ActualHeight : Toolbar.MinHeight; }
        }

        public GoLivePanelBorder()
        {
            InitializeComponent();

            CollabViewModel = new KGoPanelCollabViewModel();
            CollabViewModel.EnableUserMicClicked += (s, e) => EnableUserMicClicked?.Invoke(this, e);
            CollabViewModel.EnableUserDrawingAccessClicked += (s, e) => EnableUserDrawingAccessClicked?.Invoke(this, e);
            UsersPanel.DataContext = CollabViewModel;
        }

        private void MinimizeBtn_Click(object sender, RoutedEventArgs e)
        {
            // True means minimize; a checked button is the expanded state.
            Minimized?.Invoke(this, MinimizeBtn.IsChecked != true);
        }

        private void Toggle_Click(object sender, RoutedEventArgs e)
        {
            // Every sender must be a ToggleButton, or the cast yields null and this throws.
            // Toggles not listed below raise nothing.
            bool on = (sender as ToggleButton).IsChecked == true;
            if (sender == EnableMicBtn) EnableMicClicked?.Invoke(this, on);
            else if (sender == EnableVideoBtn) EnableWebcamClicked?.Invoke(this, on);
            else if (sender == EnableScreenShareBtn) EnableScreenShareClicked?.Invoke(this, on);
            else if (sender == EnableGlobalMicBtn) EnableGlobalMicClicked?.Invoke(this, on);
            else if (sender == EnableGlobalCollabBtn) EnableGlobalCollabClicked?.Invoke(this, on);
            else if (sender == EnableDrawBtn) EnableDrawClicked?.Invoke(this, on);
            else if (sender == PollBtn) PollClicked?.Invoke(this, on);
            else if (sender == FullScreenBtn) FullScreenEnabled?.Invoke(this, on);
        }

        private void Tab_Click(object sender, RoutedEventArgs e)
        {
            // Any tab button other than users or chat opens the whiteboard.
            LiveSessionTabType tab = LiveSessionTabType.Whiteboard;
            if (sender == UsersTabBtn)
            {
                tab = LiveSessionTabType.Students;
            }
            else if (sender == ChatTabBtn)
            {
                tab = LiveSessionTabType.KChat;
                // Opening chat clears the bold mark set by HandleNewMessageEvt.
                ChatTabBtn.FontWeight = FontWeights.Normal;
            }
            // The panel switches locally before listeners are told.
            SwitchTab(tab);
            WindowOpenEvt?.Invoke(this, tab);
        }

        // Users tab shows the users list, every other tab the conference view
        public void SwitchTab(LiveSessionTabType tab)
        {
            // USERS_TAB_EVT comes from GoLivePanel.ResetUI and Students from the users tab button;
            // both show the users list.
            UsersPanel.Visibility = tab == LiveSessionTabType.USERS_TAB_EVT || tab == LiveSessionTabType.Students ? Visibility.Visible : Visibility.Collapsed;
        }

        // Shows the state of a device or room switch without raising its event
        public void EnableRoomStatus(LiveRoomDeviceType roomDeviceType, bool enable)
        {
            switch (roomDeviceType)
            {
                case LiveRoomDeviceType.MICROPHONE:
                    EnableMicBtn.IsChecked = enable;
                    break;
                case LiveRoomDeviceType.WEBCAM:
                    EnableVideoBtn.IsChecked = enable;
                    break;
                case LiveRoomDeviceType.SCREENSHARE:
                    EnableScreenShareBtn.IsChecked = enable;
                    break;
                case LiveRoomDeviceType.GLOBAL_MIC:
                    EnableGlobalMicBtn.IsChecked = enable;
                    break;
                case LiveRoomDeviceType.GLOBAL_COLLAB:
                    EnableGlobalCollabBtn.IsChecked = enable;
                    // Only the global collaboration switch also updates the view model. Device
                    // types not listed are ignored.
                    CollabViewModel.IsCollabOn = enable;
                    break;
                case LiveRoomDeviceType.Drawing:
                    EnableDrawBtn.IsChecked = enable;
                    break;
            }
        }

        public void ShowPanel()
        {
            Visibility = Visibility.Visible;
        }

        public void Release()
        {
            // Detaches the content without disposing it.
            PlayerContent.Children.Clear();
        }

        public void InitUsers(LiveRoomModel liveRoomModel)
        {
            // A null model passes null attendees to the view model.
            CollabViewModel.PopulateClassUsers(liveRoomModel != null ? liveRoomModel.attendees : null);
        }

        public void SetLiveOn(bool isLive)
        {
            CollabViewModel.IsGoLiveOn = isLive;
        }

        public void StopGlobalMic()
        {
            // Unchecks the button without raising EnableGlobalMicClicked and marks everyone muted.
            EnableGlobalMicBtn.IsChecked = false;
            CollabViewModel.IsAllMuted = true;
        }

        // Marks the chat tab until it is opened
        public void HandleNewMessageEvt()
        {
            ChatTabBtn.FontWeight = FontWeights.Bold;
        }

        public void HandleUsersSpeakingState(SpeakingStatusModel speakingStatusModel)
        {
            CollabViewModel.UpdateSpeakingState(speakingStatusModel);
        }

        public void HandleUsersJoiningState(MicJoiningStatusModel joiningStatusModel)
        {
            CollabViewModel.UpdateJoiningState(joiningStatusModel);
        }

        public void HandleUsersMicState(MicJoiningStatusModel joiningStatusModel)
        {
            CollabViewModel.UpdateMicState(joiningStatusModel);
        }

        public void HandleUserHandRaisedState(string userHandRaisedModel)
        {
            CollabViewModel.UpdateUserHandRaisedState(userHandRaisedModel);
        }

        public void HandleUserHandUnRaisedState(string userWelvitorId)
        {
            CollabViewModel.UpdateUserHandUnRaisedState(userWelvitorId);
        }
    }
}
