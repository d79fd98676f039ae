/*
 * Borderless topmost window holding a single Cancel button, placed 10 pixels from the top and
 * centred horizontally on the primary screen.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TELVAREN.QUATELOR.ScratchPad
{
    /// <summary>
    /// Small topmost window with a Cancel button shown above a screen selection.
    /// </summary>
    public class CancelWindow : Window
    {
        public event EventHandler Cancelled;

        public CancelWindow(Window owner)
        {
            Owner = owner;
            Topmost = true;
            ShowInTaskbar = false;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.Manual;
            Top = 10;
            // The width is known only after layout; a 120-pixel window on a 1920-pixel screen gets
            // Left = 900.
            Loaded += (s, e) => Left = (SystemParameters.PrimaryScreenWidth - ActualWidth) / 2;

            Button cancelBtn = new Button { Content = TELVAREN.QUATELOR.ScratchPad.Language.LangSource.Get("Cancel"), Padding = new Thickness(20, 8, 20, 8) };
            cancelBtn.Click += (s, e) =>
            {
                // Handlers run before the window closes.
                Cancelled?.Invoke(this, EventArgs.Empty);
                Close();
            };
            Content = cancelBtn;
        }
    }
}
