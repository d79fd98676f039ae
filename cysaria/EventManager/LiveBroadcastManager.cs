/*
 * Starts and stops a screen live stream through FFmpegScreenLiveStreamer and reports state as
 * events raised on the application dispatcher. Start builds the target from URL and key, creates
 * the streamer and subscribes to ProcStarted. A true result there sets IsLiveSessionRunning and
 * raises BroadcastStarted; a false one clears state and raises BroadcastException. Stop and
 * Dispose stop and drop the streamer; only Stop raises BroadcastStopped.
 */
using TELVAREN.Utils.IO;
using TELVAREN.WPF.Controls.Dialogs;
using System;
using System.Linq;
using System.Windows;

namespace TELVAREN.QUATELOR.ScratchPad.EventManager
{
    public class LiveBroadcastManager : IDisposable
    {
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(LiveBroadcastManager));

        private bool _isLiveSessionRunning = false;
        private FFmpegScreenLiveStreamer ScreenLiveStreamer = null;
        public bool IsLiveSessionRunning
        {
            get { return _isLiveSessionRunning; }
            set{ _isLiveSessionRunning = value; }
        }

        public event EventHandler BroadcastStarted;
        public event EventHandler BroadcastException;
        public event EventHandler BroadcastStopped;

        public LiveBroadcastManager() { }

        public async void Start(StreamDetails streamDetails)
        {
            try
            {
                // Ensures exactly one slash before the key: "a/b" becomes "a/b/" while "a/b/" is
                // kept; an empty URL makes Last throw and go to the catch.
                string streamLink = streamDetails.StreamURL.Last<char>().Equals('/') ? streamDetails.StreamURL : streamDetails.StreamURL + '/';
                ScreenLiveStreamer = new FFmpegScreenLiveStreamer(streamLink + streamDetails.StreamKey);

                ScreenLiveStreamer.ProcStarted += delegate (object s, bool e)
                {
                    if (e)
                    {
                        IsLiveSessionRunning = true;
                        // Events go through Application.Current.Dispatcher.Invoke, so subscribers
                        // run on the UI thread.
                        Application.Current.Dispatcher.Invoke(delegate
                        {
                            BroadcastStarted?.Invoke(this, null);
                        });
                    }
                    else
                    {
                        IsLiveSessionRunning = false;
                        // Dropping the streamer on failure turns a later Stop into a no-op.
                        ScreenLiveStreamer = null;
                        Application.Current.Dispatcher.Invoke(delegate
                        {
                            BroadcastException?.Invoke(this, null);
                        });
                    }
                };
            }
            catch (Exception ex)
            {
                // Any setup failure resets state, raises BroadcastStopped rather than
                // BroadcastException, and logs the message and stack trace at debug level.
                IsLiveSessionRunning = false;
                ScreenLiveStreamer = null;
                Application.Current.Dispatcher.Invoke(delegate
                {
                    BroadcastStopped?.Invoke(this, null);
                });

                log.Debug(ex.Message);
                log.Debug(ex.StackTrace);
            }            
        }

        public async void Stop()
        {
            // With no streamer, Stop returns without raising any event.
            if(ScreenLiveStreamer == null) { return; }
            ScreenLiveStreamer.Stop();
            IsLiveSessionRunning = false;
            ScreenLiveStreamer = null;
            Application.Current.Dispatcher.Invoke(delegate
            {
                BroadcastStopped?.Invoke(this, null);                
            });
        }

        public void Dispose()
        {
            // Stops the streamer without raising BroadcastStopped or changing
            // IsLiveSessionRunning.
            if (ScreenLiveStreamer != null) { ScreenLiveStreamer.Stop(); ScreenLiveStreamer = null; }
        }
    }
}
