/*
 * Runs a screen-recording toolbar: checking RecordStartStopBtn asks for an AVI path, locates a
 * bundled ffmpeg executable and creates an FFmpegRecorder, and unchecking it stops the recorder
 * and offers to show the file in Explorer. The UI switches to its recording look only when the
 * recorder's ProcStarted event reports true, and a false report returns it to idle. Elapsed time
 * comes from a Stopwatch that a one-second DispatcherTimer copies into RecordTimeText. ScreenRec
 * links the start handler to the stop, pause and mic handlers, which leave the recorder alone
 * while it is null, and filename carries the chosen path to the stop handler.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using TELVAREN.IntelliSpace.Res;
using TELVAREN.QUATELOR.ScratchPad.Helpers;
using TELVAREN.QUATELOR.ScratchPad.IO;
using TELVAREN.QUATELOR.ScratchPad.Language;
using LangSource = TELVAREN.QUATELOR.ScratchPad.Language.LangSource;
using TELVAREN.Utils.Helpers;
using TELVAREN.Utils.IO;
using TELVAREN.WPF.Controls;
using TELVAREN.WPF.Controls.Interfaces;
using log4net;
using NAudio.Wave;
using ShareX.MediaLib;
using SharpAvi;
using SharpAvi.Codecs;
using SharpAvi.Output;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars {
    /// <summary>
    /// Interaction logic for KRecordBar.xaml
    /// </summary>
    public partial class KRecordBar : UserControl, ICanIgnoreTransform {

        protected static readonly log4net.ILog log = LogManager.GetLogger(typeof(KRecordBar));
        #region private attributs --------------------------------------------------------------------------------------
        /// <summary>
        /// Set when a recording is prepared and cleared on stop or on any failure; the stop, pause
        /// and mic paths all test it for null before using it.
        /// </summary>
        private IScreenRecorder ScreenRec;
        #endregion ----------------------------------------------------------------------------------------------------
        #region public events ------------------------------------------------------------------------------------------
        /// <summary>
        /// Raised with null arguments only after the user chooses to open the folder of a finished
        /// recording.
        /// </summary>
        public event EventHandler ToDesktopRequested;
        #endregion ----------------------------------------------------------------------------------------------------
        #region public properties --------------------------------------------------------------------------------------
        public bool IsTransformAllowed { get; set; }
        #endregion ----------------------------------------------------------------------------------------------------

        /// <summary>
        /// Only refreshes the displayed text; the stopwatch below is the real clock, so late or
        /// skipped ticks never skew the elapsed value.
        /// </summary>
        DispatcherTimer recordTimer;
        Stopwatch stopwatch;

        

        #region constructor --------------------------------------------------------------------------------------------
        public KRecordBar() {
            InitializeComponent();
            InitRecordTimer();
        }

        /// <summary>
        /// Sets up the one-second tick but starts nothing; the timer runs only after ProcStarted
        /// reports true or a recording is resumed.
        /// </summary>
        void InitRecordTimer() {
            recordTimer = new DispatcherTimer();
            recordTimer.Tick += new EventHandler(recordTimer_Tick);
            recordTimer.Interval = new TimeSpan(0, 0, 1);
            stopwatch = new Stopwatch();
        }

        void recordTimer_Tick(object sender, EventArgs e) {
            Console.WriteLine("recordTimer Tick");
            TimeSpan ts = stopwatch.Elapsed.Duration();
            // Only the Minutes and Seconds parts are shown, so 65 seconds reads 01:05 and 1 h 2
            // min 5 s reads 02:05.
            String time = String.Format("{0:00}:{1:00}", ts.Minutes, ts.Seconds);
            this.RecordTimeText.Text = time;
        }
        #endregion ----------------------------------------------------------------------------------------------------
        #region private methods ----------------------------------------------------------------------------------------
        BitmapImage SetImageBtn(String name) {
            var img = new BitmapImage();
            img.BeginInit();
            img.UriSource = new Uri(ResHelper.GetKIconPath(name), UriKind.Relative);
            img.EndInit();
            return img;
        }

        /// <summary>
        /// Switches the toolbar between its recording and idle looks; in the recording case it also
        /// pushes MicStatusBtn's state to ScreenRec as an FFmpegRecorder.
        /// </summary>
        private void ChangeStateRecordUI(Boolean IsRecording) {
            if(IsRecording) {
                this.RecordActiveGrid.Visibility = System.Windows.Visibility.Visible;
                this.RecordStartStopBtn.IsChecked = true;
                this.PauseResumeBtn.IsChecked = false;
                (ScreenRec as FFmpegRecorder).IsMicMuted(this.MicStatusBtn.IsChecked.Value);
                
            } else {
                this.RecordActiveGrid.Visibility = System.Windows.Visibility.Hidden;
                // If the button was checked, unchecking it raises RecordStartStopBtn_Unchecked and
                // so runs HandleStopVideoSave.
                this.RecordStartStopBtn.IsChecked = false;
                // If the pause button was checked, unchecking it runs
                // HandlePauseResumeRecording(false), which restarts the timer and stopwatch, so
                // callers that want them stopped must stop them after this call.
                this.PauseResumeBtn.IsChecked = false;
                
            }
        }
        private void ResetCurrTime() {
            this.RecordTimeText.Text = "00:00";
            // Stopwatch.Reset also stops it, so it must be started again for the next recording.
            stopwatch.Reset();
        }
        #endregion ----------------------------------------------------------------------------------------------------
        #region event handler ------------------------------------------------------------------------------------------
        private void RecordStartStopBtn_Checked(object sender, RoutedEventArgs e) {
            MixPanelTracking.Track("Recording Clicked");
            PlaySoundHelper.PlaySound();
            HandleStartVideoSave(EScreenRecordQuality.HD);
        }

        private void RecordStartStopBtn_Unchecked(object sender, RoutedEventArgs e) {
            HandleStopVideoSave(true);
        }

        /// <summary>
        /// Chosen in HandleStartVideoSave and later passed to Explorer by HandleStopVideoSave; null
        /// or empty means there is no target.
        /// </summary>
        string filename = null;


        /// <summary>
        /// async void, so an exception escaping here could not be caught by a caller; failures are
        /// caught below and turned into the idle state plus a message box. The on-screen keyboard
        /// is started before the save dialog and hidden again on every path.
        /// </summary>
        async void HandleStartVideoSave(EScreenRecordQuality quality) {
            try {
                // start keyboard
                WinGadgetsHelper.StartOnScreenKeyboard();

                // The suggested name is the localized ScratchPad_Recorded text, an underscore, and
                // the year, month and day joined by dots without zero padding; a cancelled dialog
                // yields null or empty and leads to the reset branch below.
                this.filename = FileExporter.GetPathFromDialog(FileTypes.AVI, LangSource.Get("ScratchPad_Recorded")+"_"+DateTime.Now.Year+"."+DateTime.Now.Month + "."+DateTime.Now.Day);

                #region Delete Last file if any --------------------------------------------------------------------------------------------
                try {
                    // An existing file at the chosen path is removed first; if that fails the user
                    // is told and filename is cleared, which sends control to the reset branch
                    // instead of recording.
                    if(File.Exists(filename)) {
                        File.Delete(filename);
                    }
                } catch(Exception exp) {
                    log.Debug(exp.Message);
                    log.Debug(exp.StackTrace);
                    MessageBox.Show("Could not replace old file. Please make sure you have sufficient rights to delete it and if no other application is using it currently.", "Replace video", MessageBoxButton.OK, MessageBoxImage.Error);
                    this.filename = null;
                    WinGadgetsHelper.HideOnScreenKeyboard();
                }
                #endregion ------------------------------------------------------------------------------------------------------------------

                if(this.filename != null && this.filename !="") {
                    // The assembly's CodeBase is a file URI whose AbsolutePath keeps spaces
                    // escaped as %20, which is why the path is unescaped below.
                    string strExeFilePath = new FileInfo(new Uri(Assembly.GetExecutingAssembly().CodeBase).AbsolutePath).Directory.FullName;
                    string FFMPegExecPath = String.Empty;
                    // A 64-bit OS selects ffmpeg_x64.exe and any other selects ffmpeg.exe, both
                    // expected beside the executing assembly.
                    if(Environment.Is64BitOperatingSystem) {
                        FFMPegExecPath = Regex.Replace(strExeFilePath, "%20", " ") + "\\ffmpeg_x64.exe";
                    } else { FFMPegExecPath = Regex.Replace(strExeFilePath, "%20", " ") + "\\ffmpeg.exe"; }

                    object devices = null;
                    await Task.Run(() => {
                        if(File.Exists(FFMPegExecPath)) {
                            using(FFmpegCLIManager ffmpeg = new FFmpegCLIManager(FFMPegExecPath)) {
                                devices = ffmpeg.GetDirectShowDevices();
                            }
                        }
                    });

                    #region FFMPEG ----------------------- 
                    // Creating the recorder does not change the UI; ChangeStateRecordUI(true) runs
                    // only from the ProcStarted handler below.
                    this.ScreenRec = new FFmpegRecorder(filename);
                    (this.ScreenRec as FFmpegRecorder).ProcStarted += (object s, Boolean e) => {
                        // The handler updates controls, so the work is queued on this control's
                        // dispatcher no matter which thread raises ProcStarted.
                        this.Dispatcher.InvokeAsync(() => {
                            // Runs before either branch, so every reported start counts from
                            // 00:00.
                            ResetCurrTime();

                            if(e) {
                                this.recordTimer.Start();
                                this.stopwatch.Start();
                                ChangeStateRecordUI(true);
                            } else {
                                this.recordTimer.Stop();
                                this.stopwatch.Stop();
                                ChangeStateRecordUI(false);
                                this.RecordStartStopBtn.IsChecked = false;
                            }
                        });
                    };
                    #endregion 
                } else {
                    // Cancelled or failed path: with ScreenRec already null, unchecking the
                    // still-checked button reaches HandleStopVideoSave, which resets the UI and
                    // returns early.
                    this.ScreenRec = null;
                    this.recordTimer.Stop();
                    this.stopwatch.Stop();
                    ResetCurrTime();
                    this.RecordStartStopBtn.IsChecked = false;
                }
                WinGadgetsHelper.HideOnScreenKeyboard();
            } catch(MissingSatelliteAssemblyException) {
                // stop keyboard
                WinGadgetsHelper.HideOnScreenKeyboard();
                // Each catch restores the same idle state as the cancel path and differs only in
                // its logging and the message shown.
                ChangeStateRecordUI(false);
                this.ScreenRec = null;
                this.recordTimer.Stop();
                this.stopwatch.Stop();
                ResetCurrTime();
                MessageBox.Show("Please install Expression Encoder 4 SP2, if it's not already installed.", "Missing Encoder", MessageBoxButton.OK, MessageBoxImage.Error);
            } catch(NotSupportedException) {
                // stop keyboard
                WinGadgetsHelper.HideOnScreenKeyboard();
                ChangeStateRecordUI(false);
                this.ScreenRec = null;
                this.recordTimer.Stop();
                this.stopwatch.Stop();
                ResetCurrTime();
                MessageBox.Show(LangSource.Get("MissingWMEncoder"), LangSource.Get("RecordErrorCaption"), MessageBoxButton.OK, MessageBoxImage.Error);
            } catch(RecordException re) {
                log.Debug(Assembly.GetExecutingAssembly().GetName().Version.ToString());
                log.Debug(re.Message);
                log.Debug(re.StackTrace);
                // stop keyboard
                WinGadgetsHelper.HideOnScreenKeyboard();
                ChangeStateRecordUI(false);
                this.ScreenRec = null;
                this.recordTimer.Stop();
                this.stopwatch.Stop();
                ResetCurrTime();
                // RecordException supplies both texts: its Description is the body and its Message
                // the caption.
                MessageBox.Show(re.Description, re.Message, MessageBoxButton.OK, MessageBoxImage.Error);
            } catch(Exception ex) {
                log.Debug(Assembly.GetExecutingAssembly().GetName().Version.ToString());
                log.Debug(ex.Message);
                log.Debug(ex.StackTrace);
                // stop keyboard
                WinGadgetsHelper.HideOnScreenKeyboard();
                ChangeStateRecordUI(false);
                this.ScreenRec = null;
                this.recordTimer.Stop();
                this.stopwatch.Stop();
                ResetCurrTime();
                MessageBox.Show(LangSource.Get("RecordError"), LangSource.Get("RecordErrorCaption"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Public so the owner can stop a recording too; passing openVideo as false skips the
        /// prompt to show the file.
        /// </summary>
        public void HandleStopVideoSave(bool openVideo) {
            try {
                ChangeStateRecordUI(false);
                if(ScreenRec == null)
                    return;
                ScreenRec.Stop();
                this.ScreenRec = null;

                // Stopped after ChangeStateRecordUI because unchecking the pause button there can
                // restart them.
                this.recordTimer.Stop();
                this.stopwatch.Stop();
                ResetCurrTime();

                if(openVideo && MessageBox.Show(LangSource.Get("SuccessRecordedOpenFolder"), LangSource.Get("SuccessRecordedOpenFolderCaption"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes) {

                    // explorer.exe with /select opens the containing folder with the file
                    // highlighted; the path is quoted so that spaces survive.
                    Process proc = new Process() {
                        StartInfo = { FileName = "explorer.exe", Arguments = "/select, \"" + this.filename + "\"" }
                    };

                    proc.Start();
                    if(ToDesktopRequested != null) {
                        ToDesktopRequested(this, null);
                    }
                }
            } catch(Exception ex) {
                log.Debug(ex.Message);
                log.Debug(ex.StackTrace);
                MessageBox.Show(LangSource.Get("RecordError"), LangSource.Get("RecordErrorCaption"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// true freezes the clock and false resumes it; the recorder is told only when ScreenRec is
        /// an FFmpegRecorder, but the clock changes either way.
        /// </summary>
        public void HandlePauseResumeRecording(bool pause) {
            if(pause) {
                this.recordTimer.Stop();
                this.stopwatch.Stop();
            } else {
                this.recordTimer.Start();
                this.stopwatch.Start();
            }
            Console.WriteLine("Handle Pause or Resume recording");
            if(this.ScreenRec != null && this.ScreenRec is FFmpegRecorder) {
                (this.ScreenRec as FFmpegRecorder).HandlePauseResume(pause);
            }
        }

        /// <summary>
        /// async void, so callers do not observe the awaited IsMicMuted call, and nothing happens
        /// when no FFmpegRecorder is active.
        /// </summary>
        public async void HandleMicState(bool muted) {
            Console.WriteLine("Handle Mic State Recording recording");
            if(this.ScreenRec != null && this.ScreenRec is FFmpegRecorder) {
                await (this.ScreenRec as FFmpegRecorder).IsMicMuted(muted);
            }
        }

        #region private methods ----------------------------------------------------------------------------------------
        private void InitDefaultSettings() {
            encoder = KnownFourCCs.Codecs.Xvid;
            encodingQuality = 100;

            audioWaveFormat = SupportedWaveFormat.WAVE_FORMAT_44M16;
            encodeAudio = true;
            audioQuality = (Mp3AudioEncoderLame.SupportedBitRates.Length + 1) / 2;
            bitRate = Mp3AudioEncoderLame.SupportedBitRates.OrderBy(br => br).ElementAt(audioQuality);
        }
        #endregion ----------------------------------------------------------------------------------------------------

        private void PauseResumeBtn_Checked(object sender, RoutedEventArgs e) {
            Console.WriteLine("PauseResumeBtn_Checked");
            // Checked and Unchecked both pass the current IsChecked value, so a checked button
            // means paused.
            HandlePauseResumeRecording(this.PauseResumeBtn.IsChecked.Value);
        }

        private void PauseResumeBtn_Unchecked(object sender, RoutedEventArgs e) {
            Console.WriteLine("PauseResumeBtn_UnChecked");
            HandlePauseResumeRecording(this.PauseResumeBtn.IsChecked.Value);
        }

        private void MicStatusBtn_Unchecked(object sender, RoutedEventArgs e) {
            Console.WriteLine("MicStatusBtn_Unchecked");
            // Both mic handlers pass IsChecked as the muted flag, so a checked MicStatusBtn means
            // the microphone is muted.
            HandleMicState(this.MicStatusBtn.IsChecked.Value);
        }

        private void MicStatusBtn_Checked(object sender, RoutedEventArgs e) {
            Console.WriteLine("MicStatusBtn_Checked");
            HandleMicState(this.MicStatusBtn.IsChecked.Value);
        }
        #endregion ----------------------------------------------------------------------------------------------------


        #region variables ----------------------------------------------------------------------------------------------
        FourCC encoder;
        int encodingQuality;

        SupportedWaveFormat audioWaveFormat;
        bool encodeAudio;
        int audioQuality;
        int bitRate;
        #endregion ----------------------------------------------------------------------------------------------------
    }
}
