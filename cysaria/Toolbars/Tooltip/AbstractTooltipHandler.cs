/*
 * Shows a short-lived tooltip popup next to a clicked toolbar control. The constructor builds one
 * label, one popup and one timer that every tooltip of a handler shares. Subclasses attach click
 * handlers in Hook and call ShowTooltip, which retargets the shared popup, opens it and starts the
 * timer; the next tick closes it. This base never calls Hook, so each subclass must call it from
 * its own constructor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Tooltip
{
    public abstract class AbstractTooltipHandler
    {
        protected Label PopupLabel;
        protected Popup ToolbarPopup;
        protected DispatcherTimer PopupTimer;

        /// <summary>
        /// Subclasses call this after storing their toolbar, because the handlers it attaches read
        /// that field.
        /// </summary>
        protected abstract void Hook();

        public AbstractTooltipHandler()
        {
            PopupLabel = new Label();
            // Alpha 220 of 255 makes the white background slightly see-through, which only shows
            // because AllowsTransparency is set on the popup below.
            PopupLabel.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(220, 255, 255, 255));
            PopupLabel.Foreground = Brushes.Black;
            ToolbarPopup = new Popup();
            ToolbarPopup.Child = PopupLabel;
            // Relative placement anchors the popup at the target's top-left corner, and the offset
            // moves it 30 units down, just under the button.
            ToolbarPopup.Placement = PlacementMode.Relative;
            ToolbarPopup.VerticalOffset = 30;
            ToolbarPopup.PopupAnimation = PopupAnimation.Fade;
            ToolbarPopup.AllowsTransparency = true;

            PopupTimer = new DispatcherTimer();
            // Four seconds pass before the tick closes the popup.
            PopupTimer.Interval = new TimeSpan(0, 0, 4);
            PopupTimer.Tick += new EventHandler(PopupTimer_Tick);
        }

        /// <summary>
        /// This function is called once the popup time is reached.
        /// </summary>
        private void PopupTimer_Tick(object sender, EventArgs e)
        {
            ToolbarPopup.IsOpen = false;
            PopupTimer.Stop();
        }

        /// <summary>
        /// This function shows the tooltip when a button is clicked.
        /// </summary>
        protected void ShowTooltip(String text, UIElement obj)
        {
            // Because the popup is shared, a second click moves the open tooltip to the new button
            // and replaces its text instead of opening another.
            ToolbarPopup.PlacementTarget = obj;
            PopupLabel.Content = text;
            ToolbarPopup.IsOpen = true;
            PopupTimer.Start();
        }
    }
}
