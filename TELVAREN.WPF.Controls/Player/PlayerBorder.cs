using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;

namespace TELVAREN.WPF.Controls.Player
{
    /// <summary>
    /// Frame of the board players: a title bar with close and picture-in-picture buttons above the player content
    /// </summary>
    [ContentProperty("PlayerContent")]
    public class PlayerBorder : Border
    {
        private Grid ContentHost;
        private Button CloseBtn;
        private ToggleButton PipBtn;
        private Panel _PlayerContent;

        public event EventHandler Closed;

        public event EventHandler<bool> PipEvt;

        /// <summary>
        /// Only one panel is hosted: setting a new one removes the old one, and null leaves the
        /// frame empty.
        /// </summary>
        public Panel PlayerContent
        {
            get { return _PlayerContent; }
            set
            {
                ContentHost.Children.Clear();
                _PlayerContent = value;
                if (value != null)
                {
                    ContentHost.Children.Add(value);
                }
            }
        }

        /// <summary>
        /// Collapsed by default, so the PiP button shows only after this is set to true.
        /// </summary>
        public bool ShowPip
        {
            get { return PipBtn.Visibility == Visibility.Visible; }
            set { PipBtn.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public PlayerBorder()
        {
            Background = new SolidColorBrush(Color.FromRgb(0x34, 0x49, 0x5E));
            BorderBrush = Background;
            BorderThickness = new Thickness(3);

            DockPanel root = new DockPanel();
            StackPanel bar = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            DockPanel.SetDock(bar, Dock.Top);

            PipBtn = new ToggleButton { Content = "PiP", Width = 36, Height = 26, Margin = new Thickness(2), Visibility = Visibility.Collapsed };
            // IsChecked is nullable; anything other than true is reported as false.
            PipBtn.Click += (s, e) => PipEvt?.Invoke(this, PipBtn.IsChecked == true);
            CloseBtn = new Button { Content = "X", Width = 26, Height = 26, Margin = new Thickness(2) };
            CloseBtn.Click += (s, e) => Closed?.Invoke(this, EventArgs.Empty);

            bar.Children.Add(PipBtn);
            bar.Children.Add(CloseBtn);
            root.Children.Add(bar);

            ContentHost = new Grid { Background = Brushes.Black };
            root.Children.Add(ContentHost);
            Child = root;

            // Must come after ContentHost is created, because the PlayerContent setter clears and
            // fills it.
            PlayerContent = new Grid();
        }

        // Takes the player content out of the frame
        public void Release()
        {
            // The panel itself stays in the frame; only its children are removed.
            if (_PlayerContent != null)
            {
                _PlayerContent.Children.Clear();
            }
        }
    }
}
