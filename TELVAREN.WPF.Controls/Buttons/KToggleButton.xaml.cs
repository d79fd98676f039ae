/*
 * A toggle button that beeps on click and keeps its pressed look for 300 ms after a touch is
 * lifted. It raises Hovered once a mouse press has been held over it for about 300 ms. Press
 * checks it from code. A static helper gives radio-like exclusive checking across a whole panel
 * tree.
 */
using TELVAREN.WPF.Controls.Properties;
using System;
using System.Linq;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace TELVAREN.WPF.Controls.Buttons
{
    public partial class KToggleButton : ToggleButton
    {
        private DispatcherTimer Timer;
        private DispatcherTimer HoverTimer;
        /// <summary>
        /// Milliseconds counted by HoverTimer while the pointer stays over the button. Only the
        /// tick's ending branch sets it back to zero.
        /// </summary>
        private int TimerCount;
        public event EventHandler Hovered;
        public KToggleButton()
        {
            InitializeComponent();
            Click += KToggleButton_Click;
            Timer = new System.Windows.Threading.DispatcherTimer();
            Timer.Interval = new System.TimeSpan(0, 0, 0, 0, 300);
            Timer.Tick += Timer_Tick;

            HoverTimer = new DispatcherTimer();
            HoverTimer.Interval = new TimeSpan(0, 0, 0, 0, 50);
            HoverTimer.Tick += HoverTimer_Tick;
            PreviewMouseDown += KToggleButton_PreviewMouseDown;

            this.TouchDown += KToggleButton_TouchDown;
            this.TouchUp += KToggleButton_TouchUp;
        }

        public void Press()
        {
            IsChecked = true;
        }

        private void KToggleButton_TouchDown(object sender, TouchEventArgs e)
        {
            this.IsPressed = true;
        }

        private void KToggleButton_TouchUp(object sender, TouchEventArgs e)
        {
            // Timer clears IsPressed after 300 ms, so the pressed look outlasts the touch. The
            // direct call plays the click beep.
            Timer.Start();
            KToggleButton_Click(null, null);
        }

        private void KToggleButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The hover countdown starts only when Hovered has a subscriber at the moment of the
            // press.
            if (Hovered != null)
            {
                HoverTimer.Start();
            }
        }

        private void HoverTimer_Tick(object sender, EventArgs e)
        {
            // The count rises by 50 on each tick while the mouse stays over the button. For
            // example, six ticks reach 300 and the seventh tick raises Hovered. If the mouse
            // leaves earlier, the timer stops without raising the event.
            if (this.IsMouseOver && TimerCount < 300)
            {
                TimerCount += 50;
            }
            else
            {
                if (TimerCount >= 300)
                {
                    Hovered(this, EventArgs.Empty);
                }
                HoverTimer.Stop();
                TimerCount = 0;
            }
        }

        private void KToggleButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // A completed click cancels a pending hover but leaves TimerCount unchanged.
            HoverTimer.Stop();
            new SoundPlayer(Properties.Resources.beep2).Play();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            this.IsPressed = false;
            Timer.Stop();
        }

        /// <summary>
        /// Unchecks every KToggleButton in parent and its nested panels, except sender and anything
        /// in exceptions. It then checks sender if sender is a KToggleButton. A null parent does
        /// nothing.
        /// </summary>
        public static void UncheckButtons(Panel parent, object sender, object[] exceptions)
        {
            if (parent == null)
                return;

            foreach (FrameworkElement fe in parent.Children)
            {
                if (!Object.ReferenceEquals(fe, sender))
                {
                    if (fe is KToggleButton)
                    {
                        if (exceptions != null)
                        {
                            if (exceptions.Contains(fe))
                            {
                                continue; // do not change the check of this one
                            }
                        }
                        (fe as KToggleButton).IsChecked = false;
                    }
                }
                // Panels are searched whether or not they matched above, so buttons at any depth
                // are reached.
                if (fe is Panel)
                {
                    UncheckButtons(fe as Panel, sender, exceptions);
                }
            }
            if (sender != null && sender is KToggleButton)
            {
                (sender as KToggleButton).IsChecked = true;
            }
        }

        public static void UncheckButtons(Panel parent, object sender)
        {
            UncheckButtons(parent, sender, null);
        }
    }
}
