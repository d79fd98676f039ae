/*
 * Keeps the collaboration panel's list of session attendees, plus the switches shown beside it,
 * ready for a WPF view to bind to. PopulateClassUsers rebuilds the observable list from attendee
 * responses. The Update methods then find an entry by WelvitorId and change its speaking, joining,
 * online or hand-raised flags in place. The mute and draw commands change no state here; they
 * raise EnableUserMicClicked or EnableUserDrawingAccessClicked with the clicked user's ID and
 * current flag, and subscribers act on them.
 */
using TELVAREN.WPF.Controls.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using TELVAREN.Web.Flow.ApiModels;
using System.Net;
using System.Windows.Media.Imaging;

namespace TELVAREN.WPF.Controls.Composition
{
    public class KGoPanelCollabViewModel : ViewModelBase
    {
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(KGoPanelCollabViewModel));

        private bool collabSwitched = true;
        private bool muteAllSwitched = false;
        private bool isGoLiveOn = false;
        /// <summary>
        /// Starts with the same text the setter would build for a count of 0, so the header reads
        /// correctly before the first population.
        /// </summary>
        private String usersCountText = string.Format("Users List (0)");
        private ObservableCollection<CollabUserDetails> usersCollection;
        private bool noContents;
        private bool _isAllMuted;
        private bool _isCollabOn;

        /// <summary>
        /// Both events carry the clicked user's WelvitorId and the matching flag as it stands at
        /// the click.
        /// </summary>
        public event System.EventHandler<Player.UserAccessEvtData> EnableUserMicClicked;
        public event System.EventHandler<Player.UserAccessEvtData> EnableUserDrawingAccessClicked;

        public ICommand MuteUserCmd
        {
            // A new RelayCommand is built on every read, and the bound command parameter reaches
            // MuteUser as its sender. It has no predicate, so it can always execute.
            get { return new RelayCommand(MuteUser); }
        }

        public ICommand AllowDrawCmd
        {
            get { return new RelayCommand(AllowDrawUser); }
        }

        /// <summary>
        /// The parameter must be a CollabUserDetails, because its fields are read after the as-cast
        /// without a null check.
        /// </summary>
        void MuteUser(object sender)
        {
            System.Console.WriteLine("Mute user command");
            CollabUserDetails userDetail = sender as CollabUserDetails;

            // Enabled is filled directly from IsMicMuted; the subscriber decides what that value
            // means.
            if (EnableUserMicClicked != null)
                EnableUserMicClicked(this, new Player.UserAccessEvtData() { UserID = userDetail.WelvitorId, Enabled = userDetail.IsMicMuted });
        }

        void AllowDrawUser(object sender)
        {
            System.Console.WriteLine("Draw access command");
            CollabUserDetails userDetail = sender as CollabUserDetails;

            if (EnableUserDrawingAccessClicked != null)
                EnableUserDrawingAccessClicked(this, new Player.UserAccessEvtData() { UserID = userDetail.WelvitorId, Enabled = userDetail.HasDrawAccess });
        }

        public String UsersCountText
        {
            get { return this.usersCountText; }
            // The setter takes the bare count and stores the wrapped header, so the getter returns
            // the formatted text rather than the value assigned: assigning "3" yields "Users List
            // (3)".
            set { this.usersCountText = string.Format("Users List ({0})", value); OnPropertyChanged("UsersCountText"); }
        }

        public bool IsGoLiveOn
        {
            get { return this.isGoLiveOn; }
            set { this.isGoLiveOn = value; OnPropertyChanged("IsGoLiveOn"); }
        }

        public bool CollabSwitched
        {
            get { return this.collabSwitched; }
            set { this.collabSwitched = value; OnPropertyChanged("CollabSwitched"); }
        }

        public bool MuteAllSwitched
        {
            get { return this.muteAllSwitched; }
            set { this.muteAllSwitched = value; OnPropertyChanged("MuteAllSwitched"); }
        }

        public bool IsAllMuted
        {
            get { return this._isAllMuted; }
            set { this._isAllMuted = value; OnPropertyChanged("IsAllMuted"); }
        }

        public bool IsCollabOn
        {
            get { return this._isCollabOn; }
            set { this._isCollabOn = value; OnPropertyChanged("IsCollabOn"); }
        }

        public bool NoContents
        {
            get { return this.noContents; }
            set { this.noContents = value; OnPropertyChanged("NoContents"); }
        }

        public ObservableCollection<CollabUserDetails> ClassUsersCollection
        {
            get { return this.usersCollection; }
            set { this.usersCollection = value; OnPropertyChanged("ClassUsersCollection"); }
        }

        public KGoPanelCollabViewModel()
        {
            NoContents = false;
            ClassUsersCollection = new ObservableCollection<CollabUserDetails>();
        }

        /// <summary>
        /// Rebuilds the list from scratch. The body has no await, so it runs to completion on the
        /// calling thread.
        /// </summary>
        public async void PopulateClassUsers(List<LiveRoomAttendeeResp> liveRoomAttendees)
        {
            ClassUsersCollection.Clear();
            // The list is cleared before this check, so a null argument leaves it empty while
            // UsersCountText keeps its previous count.
            if (liveRoomAttendees == null) return;

            foreach (LiveRoomAttendeeResp user in liveRoomAttendees)
            {

                // Flags go through Convert.ToBoolean, where a null value becomes false. A missing
                // first or last name leaves the other part plus a space.
                CollabUserDetails classUser = new CollabUserDetails()
                {
                    UserName = user.firstName + " " + user.lastName,
                    HasDrawAccess = Convert.ToBoolean(user.hasDrawingAccess),
                    IsMicMuted = Convert.ToBoolean(user.isMuted),
                    WelvitorId = user.welvitorID,
                    ProfileUrl = user.profileUrl,
                    IsOnline = Convert.ToBoolean(user.isOnline)
                };

                // An image is built only when a profile URL is present; IsImageAvailable marks
                // which entries have one.
                if (classUser.ImageSource == null && !string.IsNullOrEmpty(classUser.ProfileUrl))
                {
                    // These ServicePointManager settings are process-wide and are set before the
                    // bitmap fetches the URL. Assigning Tls12 replaces the allowed protocol set
                    // rather than adding to it.
                    ServicePointManager.Expect100Continue = true;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    // A malformed URL makes the Uri constructor throw, which ends the loop with
                    // only the earlier users added.
                    classUser.ImageSource = new BitmapImage(new Uri(classUser.ProfileUrl, UriKind.RelativeOrAbsolute));
                    classUser.IsImageAvailable = true;
                }

                ClassUsersCollection.Add(classUser);
            }

            UsersCountText = ClassUsersCollection.Count.ToString();
        }

        internal void UpdateSpeakingState(SpeakingStatusModel speakingStatusModel)
        {
            Console.WriteLine("KGoPanelCollabViewModel UpdateSpeakingState:" + speakingStatusModel.ToString());
            // Entries are matched by WelvitorId and the first hit wins; status for a user not in
            // the list is ignored.
            var userDetail = ClassUsersCollection.Where(x => x.WelvitorId == speakingStatusModel.userID).FirstOrDefault();
            if(userDetail != null)
            {
                Console.WriteLine("KGoPanelCollabViewModel setting userDetail before muted:{0} speaking:{1} Id:{2}", userDetail.IsMicMuted, userDetail.IsSpeaking, userDetail.WelvitorId);
                // Both muted and talking are copied from the status, so a speaking update can also
                // change IsMicMuted.
                userDetail.IsMicMuted = speakingStatusModel.muted;
                userDetail.IsSpeaking = speakingStatusModel.talking;
            }
            

        }

        internal void UpdateJoiningState(MicJoiningStatusModel joiningStatusModel)
        {
            Console.WriteLine("KGoPanelCollabViewModel UpdateJoiningState:" + joiningStatusModel.ToString());
            var userDetail = ClassUsersCollection.Where(x => x.WelvitorId == joiningStatusModel.userID).FirstOrDefault();
            if (userDetail != null)
            {
               // Joining marks the user offline; UpdateMicState sets the reverse pair, IsJoining
               // false and IsOnline true.
               userDetail.IsJoining = true;
               userDetail.IsOnline = false;
            }

        }

        internal void UpdateMicState(MicJoiningStatusModel joiningStatusModel)
        {
            Console.WriteLine("KGoPanelCollabViewModel UpdateMicState:" + joiningStatusModel.ToString());
            var userDetail = ClassUsersCollection.Where(x => x.WelvitorId == joiningStatusModel.userID).FirstOrDefault();
            if (userDetail != null)
            {
                userDetail.IsJoining = false;
                userDetail.IsOnline = true;
            }

        }

        internal void UpdateUserHandRaisedState(string userHandRaisedModel)
        {
            // An empty value returns before logging; otherwise it is matched against WelvitorId
            // like the other updates.
            if (string.IsNullOrEmpty(userHandRaisedModel)) { return; }
            Console.WriteLine("KGoPanelCollabViewModel UpdateUserHandRaisedState:" + userHandRaisedModel);
            var userDetail = ClassUsersCollection.Where(x => x.WelvitorId == userHandRaisedModel).FirstOrDefault();
            if (userDetail != null)
            {
                userDetail.HasHandRaised = true;
            }

        }

        internal void UpdateUserHandUnRaisedState(string userWelvitorId)
        {
            Console.WriteLine("KGoPanelCollabViewModel UpdateUserHandUnRaisedState:" + userWelvitorId);
            if (string.IsNullOrEmpty(userWelvitorId)) { return; }
            var userDetail = ClassUsersCollection.Where(x => x.WelvitorId == userWelvitorId).FirstOrDefault();
            if (userDetail != null)
            {
                userDetail.HasHandRaised = false;
            }
        }
    }
}
