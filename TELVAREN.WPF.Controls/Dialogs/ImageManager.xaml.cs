/*
 * View-model and data classes for a collaboration session. CollabUserDetails describes one
 * participant: identity, profile image and live flags for drawing access, microphone, speaking,
 * joining, online and raised hand. Each of its setters stores the value and then raises a
 * property-change notification through ViewModelBase, so bound UI updates. BoardDetails is a
 * plain, non-notifying record of a board's name, id, visibility and whether it is online or local.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using TELVAREN.WPF.Controls.Composition;
using log4net;
using TELVAREN.WPF.Controls.Dialogs.EventArguments;

namespace TELVAREN.WPF.Controls.Dialogs
{
    /// <summary>
    /// Setters notify even when the new value equals the old one.
    /// </summary>
    public class CollabUserDetails : ViewModelBase
    {
        #region UserName

        private string userName;

        /// <summary>
        /// The string passed to OnPropertyChanged must match the property name exactly; renaming a
        /// property without renaming its string stops bindings from updating.
        /// </summary>
        public string UserName
        {
            get { return userName; }
            set
            {
                userName = value;
                OnPropertyChanged("UserName");
            }
        }

        #endregion UserName

        #region WelvitorId

        private string welvitorId;

        public string WelvitorId
        {
            get { return welvitorId; }
            set
            {
                welvitorId = value;
                OnPropertyChanged("WelvitorId");
            }
        }

        #endregion WelvitorId

        #region ProfileUrl

        private string profileUrl;

        public string ProfileUrl
        {
            get { return profileUrl; }
            set
            {
                profileUrl = value;
                OnPropertyChanged("ProfileUrl");
            }
        }

        #endregion ProfileUrl

        /// <summary>
        /// Held separately from ProfileUrl; nothing in this class loads the image from the URL or
        /// sets IsImageAvailable.
        /// </summary>
        private System.Windows.Media.Imaging.BitmapImage imageSource;

        public System.Windows.Media.Imaging.BitmapImage ImageSource
        {
            get { return imageSource; }
            set
            {
                imageSource = value;
                OnPropertyChanged("ImageSource");
            }
        }

        private bool isImageAvailable;

        public bool IsImageAvailable
        {
            get { return isImageAvailable; }
            set
            {
                isImageAvailable = value;
                OnPropertyChanged("IsImageAvailable");
            }
        }


        private bool hasDrawAccess;

        public bool HasDrawAccess
        {
            get { return hasDrawAccess; }
            set
            {
                hasDrawAccess = value;
                OnPropertyChanged("HasDrawAccess");
            }
        }

        private bool isMicMuted;

        public bool IsMicMuted
        {
            get { return isMicMuted; }
            set
            {
                isMicMuted = value;
                OnPropertyChanged("IsMicMuted");
            }
        }

        private bool isSpeaking;

        public bool IsSpeaking
        {
            get { return isSpeaking; }
            set
            {
                isSpeaking = value;
                OnPropertyChanged("IsSpeaking");
            }
        }

        private bool isJoining;

        public bool IsJoining
        {
            get { return isJoining; }
            set
            {
                isJoining = value;
                OnPropertyChanged("IsJoining");
            }
        }

        private bool isOnline;
        public bool IsOnline
        {
            get { return isOnline; }
            set
            {
                isOnline = value;
                OnPropertyChanged("IsOnline");
            }
        }

        private bool hasHandRaised;
        public bool HasHandRaised
        {
            get { return hasHandRaised; }
            set
            {
                hasHandRaised = value;
                OnPropertyChanged("HasHandRaised");
            }
        }

        /// <summary>
        /// A new participant starts with empty strings, drawing allowed, microphone muted and
        /// offline; the other flags keep their false defaults.
        /// </summary>
        public CollabUserDetails()
        {
            this.UserName = string.Empty;
            this.WelvitorId = string.Empty;
            this.ProfileUrl = string.Empty;
            this.HasDrawAccess = true;
            this.IsMicMuted = true;
            this.IsOnline = false;
        }
    }

    public class BoardDetails
    {
        public string BoardName { get; set; }

        public string BoardId { get; set; }

        /// <summary>
        /// Kept as a string, unlike the bool IsOnline and IsLocal.
        /// </summary>
        public string IsPublic { get; set; }

        public bool IsOnline { get; set; }

        public bool IsLocal { get; set; }

        public BoardDetails() { }
    }
}
