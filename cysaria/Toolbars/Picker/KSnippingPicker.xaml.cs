/*
 * Vertical picker for screen capture. The rectangle, ellipse and lasso buttons open a
 * SnapshotBackground in the matching SelectionModes, paired with a CancelWindow, while the
 * full-screen button captures the screen at once. Both paths end by raising ScreenShotMade with a
 * DropLayerEventArgs holding the image, so handlers receive one event type whatever the capture
 * mode. The sn field holds the most recent snapshot window, which cancel_Cancelled closes, and
 * that window's close-submenu event is forwarded out as CloseSubMenuEvent.
 */
using TELVAREN.QUATELOR.ScratchPad.Helpers;
using TELVAREN.Utils.ScreenShot;
using TELVAREN.WPF.Controls;
using TELVAREN.WPF.Controls.Buttons;
using TELVAREN.WPF.Controls.DropLayer;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Images;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker
{
    /// <summary>
    /// Interaction logic for KSnippingPicker.xaml
    /// </summary>
    public partial class KSnippingPicker : AnimationPickerVertical, IPicker
    {
        #region [Fields]
        /// <summary>
        /// Replaced on every StartScreenShot call, so only the latest snapshot window can be closed
        /// through the cancel path.
        /// </summary>
        private SnapshotBackground sn;
        #endregion

        #region [Events]
        #region [Routed events]
        /// <summary>
        /// Occurs when a screenshot is made
        /// </summary>
        public event DropLayerEventHandler ScreenShotMade;
        #endregion
        #region [Normal Events]
        /// <summary>
        /// Occurs when screen shot sub menu is closed
        /// </summary>
        public event EventHandler CloseSubMenuEvent;
        #endregion
        #endregion
        #region [Ctor]
        /// <summary>
        /// Initializes a new instance of the <see cref="KSnippingPicker"/> class.
        /// </summary>
        public KSnippingPicker()
        {
            InitializeComponent();
        }
        #endregion
        #region [Event Handlers]
        private void HandleButtons(object sender)
        {
            if (sender != null && sender is NToggleButton)
            {
                if (((sender as NToggleButton).IsChecked) == false)
                    (sender as NToggleButton).IsChecked = true;
            }
            NToggleButton.UncheckButtons(SelectPanel, sender);
        }

        /// <summary>
        /// Each call builds a fresh snapshot window and hooks its two events before showing it. It
        /// then shows a CancelWindow built around that same window, whose Cancelled event closes
        /// it.
        /// </summary>
        private void StartScreenShot(SelectionModes mode)
        {
            sn = new SnapshotBackground(mode);
            sn.ScreenShotMade += sn_ScreenShotMade;
			sn.CloseSubMenuEvent += Sn_CloseSubMenuEvent;
            sn.Show();
			CancelWindow cancel = new CancelWindow(sn);
            cancel.Cancelled += cancel_Cancelled;
            cancel.Show();
        }

		private void Sn_CloseSubMenuEvent(object sender, EventArgs e)
		{
			// Forwarded with this picker as sender and null event args.
			CloseSubMenuEvent.Invoke(this, null);
		}

		private void RectSnapBtn_Click(object sender, RoutedEventArgs e)
        {
			MixPanelTracking.Track("Rectangular Snap Selected");
			StartScreenShot(SelectionModes.Rect);
        }

        private void cancel_Cancelled(object sender, EventArgs e)
        {
            if (sn != null)
            {
                sn.Close();
            }
        }

        /// <summary>
        /// Unwraps ScreenShotImage from the snapshot's args and re-raises it as a drop-layer event
        /// with this picker as sender.
        /// </summary>
        void sn_ScreenShotMade(object sender, ScreenShotMadeEventArgs args)
        {
            if (ScreenShotMade != null)
                ScreenShotMade.Invoke(this, new DropLayerEventArgs(args.ScreenShotImage));
        }

        private void EllipseSnapBtn_Click(object sender, RoutedEventArgs e)
        {
			MixPanelTracking.Track("Round Snap Selected");
			StartScreenShot(SelectionModes.Ellipse);
        }
        private void LassoSnapBtn_Click(object sender, RoutedEventArgs e)
        {
			MixPanelTracking.Track("Freehand Snap Selected");
			// Lasso uncheck other buttons manually
			UncheckButton(FullScreenSnapBtn);
            UncheckButton(EllipseSnapBtn);
            UncheckButton(RectSnapBtn);
            StartScreenShot(SelectionModes.Lasso);
        }

        private void FullScreenSnapBtn_Click(object sender, RoutedEventArgs e)
        {
			MixPanelTracking.Track("Full Screen Snap Selected");
			// Full screen skips the snapshot window and the cancel window, so there is no
			// selection or cancellation step. The capture is wrapped in an NRectImage before being
			// raised.
			NRectImage image = new NRectImage(ScreenshotHelper.GetWPFScreenShot());
            if (ScreenShotMade != null)
                ScreenShotMade.Invoke(this, new DropLayerEventArgs(image));
        }

        /// <summary>
        /// Only switches a toggle button whose IsChecked is true; false, null and non-toggle
        /// senders are left untouched.
        /// </summary>
        private void UncheckButton(object sender)
        {
            if (sender is NToggleButton)
            {
                if ((sender as NToggleButton).IsChecked == true)
                    (sender as NToggleButton).IsChecked = false;
            }
        }
        #endregion

        #region [Methods]
        /// <summary>
        /// Deselect all buttons
        /// </summary>
        public void DeselectAll()
        {
            HandleButtons(null);
        }
        #endregion
    }
}
