/*
 * Turns presses on the camera picker's three panels into a click sound, and releases into a
 * tracking call plus an event. Each MouseDown plays the shared sound. Each MouseUp first records a
 * named tracking event through MixPanelTracking.Track, then raises PicScannerBtnClicked,
 * VideoCameraBtnClicked or SmartCameraBtnClicked. Tracking runs even when nothing subscribes to
 * the event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using TELVAREN.QUATELOR.ScratchPad.Helpers;
using TELVAREN.WPF.Controls;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker
{
    /// <summary>
    /// Interaction logic for KCameraPicker.xaml
    /// </summary>
    public partial class KCameraPicker : AnimationPicker
    {
        #region Events

        /// <summary>
        /// All three events pass this picker as sender and EventArgs.Empty as data, so subscribers
        /// never receive null args.
        /// </summary>
        public event EventHandler PicScannerBtnClicked;

        public event EventHandler SmartCameraBtnClicked;

        public event EventHandler VideoCameraBtnClicked;

        #endregion

        public KCameraPicker()
        {
            InitializeComponent();
        }

        private void PicScannerStack_MouseUp(object sender, MouseButtonEventArgs e)
        {
            MixPanelTracking.Track("Picture Scanner Selected");
            // Skipping the raise when no handler is attached avoids a NullReferenceException; the
            // tracking call above has already run either way.
            if (PicScannerBtnClicked != null)
            {
                PicScannerBtnClicked(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The sound plays on press, so the user hears feedback before the release triggers the
        /// action.
        /// </summary>
        private void PicScannerStack_MouseDown(object sender, MouseButtonEventArgs e)
        {
            PlaySoundHelper.PlaySound();
        }

        private void VideoCameraStack_MouseUp(object sender, MouseButtonEventArgs e)
        {

            MixPanelTracking.Track("EyeSIGHT Selected");
            if (VideoCameraBtnClicked != null)
            {
                VideoCameraBtnClicked(this, EventArgs.Empty);
            }
        }

        private void VideoCameraStack_MouseDown(object sender, MouseButtonEventArgs e)
        {
            PlaySoundHelper.PlaySound();
        }

        private void SmartCameraStack_MouseUp(object sender, MouseButtonEventArgs e)
        {
            MixPanelTracking.Track("Smart Camera Selected");
            if (SmartCameraBtnClicked != null)
            {
                SmartCameraBtnClicked(this, EventArgs.Empty);
            }
        }

        private void SmartCameraStack_MouseDown(object sender, MouseButtonEventArgs e)
        {
            PlaySoundHelper.PlaySound();
        }
    }
}
