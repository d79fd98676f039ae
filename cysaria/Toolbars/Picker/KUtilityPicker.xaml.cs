/*
 * Picker for five utilities: curtain, spotlight, stopwatch, calculator and browser. Each sits in a
 * stack with two handlers. The mouse-down handler plays a sound, and the mouse-up handler records
 * a tracking event and raises that tool's event with this picker as sender. The sound therefore
 * plays on press, while the tool's event waits for release. Unlike the vertical pickers it derives
 * from AnimationPicker and has no button-checking helper or DeselectAll.
 */
using TELVAREN.QUATELOR.ScratchPad.Helpers;
using TELVAREN.WPF.Controls;
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker
{
    /// <summary>
    /// Interaction logic for KUtilityPicker.xaml
    /// </summary>
    public partial class KUtilityPicker : AnimationPicker
    {
        #region [Events]
        #region [Routed Events]
        /// <summary>
        /// Occurs when the curtain button is clicked
        /// </summary>
        public event EventHandler CurtainBtnClicked;
        /// <summary>
        /// Occurs when the spotlight button is clicked
        /// </summary>
        public event EventHandler SpotlightBtnClicked;
        /// <summary>
        /// Occurs when the stopwatch button is clicked
        /// </summary>
        public event EventHandler StopwatchBtnClicked;
        /// <summary>
        /// Occurs when the calculator button is clicked
        /// </summary>
        public event EventHandler CalculatorBtnClicked;
        /// <summary>
        /// Occurs when the Browser button is clicked
        /// </summary>
        public event EventHandler BrowserBtnClicked;
        #endregion
        #endregion
        #region [Ctor]
        /// <summary>
        /// Initializes a new instance of the <see cref="KUtilityPicker" /> class.
        /// </summary>
        public KUtilityPicker()
        {
            InitializeComponent();
        }
        #endregion
        #region [Event Handlers]
        /// <summary>
        /// Tracking happens before the subscriber check, so the event name is recorded even when no
        /// handler is attached.
        /// </summary>
        private void CurtainStack_MouseUp(object sender, MouseButtonEventArgs e)
        {
			MixPanelTracking.Track("Screen Curtain Selected");
			if (CurtainBtnClicked != null)
                CurtainBtnClicked.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Every MouseDown handler in this class makes the same parameterless PlaySound call and
        /// raises nothing.
        /// </summary>
        private void CurtainStack_MouseDown(object sender, MouseButtonEventArgs e)
        {
            PlaySoundHelper.PlaySound();
        }

        private void SpotlightStack_MouseUp(object sender, MouseButtonEventArgs e)
        {
			MixPanelTracking.Track("Spot Light Selected");
			if (SpotlightBtnClicked != null)
                SpotlightBtnClicked.Invoke(this, EventArgs.Empty);
        }
        private void SpotlightStack_MouseDown(object sender, MouseButtonEventArgs e)
        {
            PlaySoundHelper.PlaySound();
        }
        private void StopWatchStack_MouseUp(object sender, MouseButtonEventArgs e)
        {
			MixPanelTracking.Track("Stop Watch Selected");
			if (StopwatchBtnClicked != null)
                StopwatchBtnClicked.Invoke(this, EventArgs.Empty);
        }
        private void StopWatchStack_MouseDown(object sender, MouseButtonEventArgs e)
        {
            PlaySoundHelper.PlaySound();
        }
        private void CalculatorStack_MouseUp(object sender, MouseButtonEventArgs e)
        {
			MixPanelTracking.Track("Calculater Selected");
			if (CalculatorBtnClicked != null)
                CalculatorBtnClicked.Invoke(this, EventArgs.Empty);
        }
        private void CalculatorStack_MouseDown(object sender, MouseButtonEventArgs e)
        {
            PlaySoundHelper.PlaySound();
        }

        /// <summary>
        /// Uses ?.Invoke, which checks for subscribers the same way the explicit null tests in the
        /// other MouseUp handlers do.
        /// </summary>
        private void BrowserStack_MouseUp(object sender, MouseButtonEventArgs e)
        {
			MixPanelTracking.Track("Web browser Selected");
			BrowserBtnClicked?.Invoke(this, EventArgs.Empty);
        }

        private void BrowserStack_MouseDown(object sender, MouseButtonEventArgs e)
        {
            PlaySoundHelper.PlaySound();
        }
        #endregion
    }
}
