/*
 * Holds the stream URL and key entered in a live-broadcast dialog and stores them in application
 * settings, one pair per stream type. Each assignment to StreamURL or StreamKey recomputes
 * IsConfirmEnabled, so confirm is enabled only when both are non-empty. PopulateStreamUrl loads
 * the pair for a chosen type, and the paste commands fill either value from clipboard text.
 * StreamUrlChanged and StreamKeyChanged write the current value back under the given type and
 * save. The constructor starts from the YouTube pair.
 */
using TELVAREN.Web.Flow.ApiModels;
using System;
using System.Windows.Input;

namespace TELVAREN.WPF.Controls.Composition
{
  
    public class KLiveBroadcastViewModel : ViewModelBase
    {
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(KLiveBroadcastViewModel));

        /// <summary>
        /// Both start empty, so IsConfirmEnabled stays false until both values are set.
        /// </summary>
        private string streamURL = string.Empty;
        private string streamKey = string.Empty;
        private bool _isConfirmEnabled;
 

        public String StreamURL
        {
            get { return this.streamURL; }
            // Every assignment, whether from the constructor, a paste command or
            // PopulateStreamUrl, re-evaluates the confirm button after notifying the view.
            set { this.streamURL = value; OnPropertyChanged("StreamURL"); EnableConfirmBtn(); }
        }

        public String StreamKey
        {
            get { return this.streamKey; }
            set { this.streamKey = value; OnPropertyChanged("StreamKey"); EnableConfirmBtn(); }
        }

        public bool IsConfirmEnabled
        {
            get { return this._isConfirmEnabled; }
            set { this._isConfirmEnabled = value; OnPropertyChanged("IsConfirmEnabled"); }
        }

        public ICommand StreamUrlPasteCommand
        {
            get { return new RelayCommand(PerformStreamUrlPaste); }
        }

        public ICommand StreamKeyPasteCommand
        {
            get { return new RelayCommand(PerformStreamKeyPaste); }
        }
  

        public KLiveBroadcastViewModel()
        {
            // The URL is set first, so confirm is evaluated once with an empty key and then again
            // with both values.
            StreamURL = Properties.Settings.Default.YTStreamURL;
            StreamKey = Properties.Settings.Default.YTStreamKey;
        }

        void PerformStreamUrlPaste(object obj)
        {
            System.Console.WriteLine("PerformStreamUrlPaste");
            String txte = System.Windows.Clipboard.GetText();
            // An empty clipboard result leaves the current value unchanged.
            if (!String.IsNullOrEmpty(txte))
            {
                StreamURL = txte;
            }
        }

        void PerformStreamKeyPaste(object obj)
        {
            System.Console.WriteLine("PerformStreamKeyPaste");
            String txte = System.Windows.Clipboard.GetText();
            if (!String.IsNullOrEmpty(txte))
            {
                StreamKey = txte;
            }
        }
      
        public void EnableConfirmBtn()
        {
            IsConfirmEnabled = !string.IsNullOrEmpty(StreamURL) && !string.IsNullOrEmpty(StreamKey);
        }
       
        /// <summary>
        /// Stores the current StreamURL under the chosen type's setting. Save persists all
        /// settings, and a type with no case here writes nothing.
        /// </summary>
        internal void StreamUrlChanged(Dialogs.KSTREAM_TYPE currentStreamType)
        {
            switch (currentStreamType)
            {
                case Dialogs.KSTREAM_TYPE.STREAM_YOUTUBE:
                    Properties.Settings.Default.YTStreamURL = StreamURL;
                    Properties.Settings.Default.Save();
                    break;

                case Dialogs.KSTREAM_TYPE.STREAM_FACEBOOK:
                    Properties.Settings.Default.FBStreamURL = StreamURL;
                    Properties.Settings.Default.Save();
                    break;
                case Dialogs.KSTREAM_TYPE.STREAM_CUSTOM:
                    Properties.Settings.Default.CustomStreamURL = StreamURL;
                    Properties.Settings.Default.Save();
                    break;
                default:
                    break;

            }
        }

        /// <summary>
        /// Mirrors StreamUrlChanged, storing StreamKey under the chosen type's key setting.
        /// </summary>
        internal void StreamKeyChanged(Dialogs.KSTREAM_TYPE currentStreamType)
        {
            switch (currentStreamType)
            {
                case Dialogs.KSTREAM_TYPE.STREAM_YOUTUBE:
                    Properties.Settings.Default.YTStreamKey = StreamKey;
                    Properties.Settings.Default.Save();
                    break;

                case Dialogs.KSTREAM_TYPE.STREAM_FACEBOOK:
                    Properties.Settings.Default.FBStreamKey =StreamKey;
                    Properties.Settings.Default.Save();
                    break;
                case Dialogs.KSTREAM_TYPE.STREAM_CUSTOM:
                    Properties.Settings.Default.CustomStreamKey = StreamKey;
                    Properties.Settings.Default.Save();
                    break;
                default:
                    break;

            }
        }


        /// <summary>
        /// Loads both values for the type, and each assignment re-checks the confirm button. A type
        /// with no case here leaves the current pair in place.
        /// </summary>
        internal void PopulateStreamUrl(Dialogs.KSTREAM_TYPE currentStreamType)
        {
   
            switch (currentStreamType)
            {
                case Dialogs.KSTREAM_TYPE.STREAM_YOUTUBE:
                    StreamURL = Properties.Settings.Default.YTStreamURL;
                    StreamKey = Properties.Settings.Default.YTStreamKey;
                    break;

                case Dialogs.KSTREAM_TYPE.STREAM_FACEBOOK:
                    StreamURL = Properties.Settings.Default.FBStreamURL;
                    StreamKey = Properties.Settings.Default.FBStreamKey;
                    break;
                case Dialogs.KSTREAM_TYPE.STREAM_CUSTOM:
                    StreamURL = Properties.Settings.Default.CustomStreamURL;
                    StreamKey = Properties.Settings.Default.CustomStreamKey;
                    break;
                default:
                    break;

            }
        }





    }
}
