/*
 * Shows text centred over a target in a rounded, dark, translucent Popup and closes it after two
 * seconds with a DispatcherTimer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;

namespace TELVAREN.WPF.Controls.Helpers
{
    public static class SimplePopupHelper
    {
        // Shows a short message beside the target for a few seconds
        public static void ShowPopup(FrameworkElement target, string text)
        {
            Popup popup = new Popup();
            popup.PlacementTarget = target;
            popup.Placement = PlacementMode.Center;
            // Needed for the rounded corners and the background's alpha to show.
            popup.AllowsTransparency = true;
            popup.Child = new Border
            {
                Background = new SolidColorBrush(Color.FromArgb(220, 40, 40, 40)),
                CornerRadius = new CornerRadius(4),
                Padding = new Thickness(8, 4, 8, 4),
                Child = new TextBlock { Text = text, Foreground = Brushes.White }
            };
            popup.IsOpen = true;

            DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };
            timer.Tick += (s, e) =>
            {
                // The timer stops on its first tick, so the popup closes once; the lambda keeps
                // popup and timer referenced until then.
                timer.Stop();
                popup.IsOpen = false;
            };
            timer.Start();
        }
    }
}
