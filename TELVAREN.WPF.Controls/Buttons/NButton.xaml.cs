/*
 * A button that beeps on click and copies its Icon and HoverDescription properties into Content
 * and ToolTip. It keeps its pressed look for 300 ms after a touch is lifted. The preview mouse
 * overrides raise Pressing and Releasing before the base behavior runs. Press and UnPress set the
 * pressed state directly.
 */
using TELVAREN.WPF.Controls.Properties;
using System;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace TELVAREN.WPF.Controls.Buttons
{
    public partial class NButton : Button
    {
        private DispatcherTimer Timer;
        public static readonly DependencyProperty IsBGVisibleProperty =
        DependencyProperty.Register("IsBGVisible", typeof(bool),
          typeof(NButton));

        public bool IsBGVisible
        {
            get { return (bool)GetValue(IsBGVisibleProperty); }
            set { SetValue(IsBGVisibleProperty, value); }
        }

        public static readonly DependencyProperty IconProperty =
        DependencyProperty.Register("Icon", typeof(object),
          typeof(NButton), new PropertyMetadata(null, (d, e) => { ((NButton)d).Content = e.NewValue; }));

        public object Icon
        {
            get { return GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public static readonly DependencyProperty HoverDescriptionProperty =
        DependencyProperty.Register("HoverDescription", typeof(string),
          typeof(NButton), new PropertyMetadata(null, (d, e) => { ((NButton)d).ToolTip = e.NewValue; }));

        public string HoverDescription
        {
            get { return (string)GetValue(HoverDescriptionProperty); }
            set { SetValue(HoverDescriptionProperty, value); }
        }

        public event EventHandler Pressing, Releasing;

        public NButton()
        {
            InitializeComponent();
            this.Click += (s, e) => { NButton_Click(s, e); };
            this.TouchDown += NButton_TouchDown;
            this.TouchUp += NButton_TouchUp;

            Timer = new System.Windows.Threading.DispatcherTimer();
            Timer.Interval = new System.TimeSpan(0, 0, 0, 0, 300);
            Timer.Tick += Timer_Tick;
        }

        public void UnPress()
        {
            this.IsPressed = false;
        }

        public void Press()
        {
            this.IsPressed = true;
        }

        private void NButton_TouchDown(object sender, TouchEventArgs e)
        {
            this.IsPressed = true;
        }

        private void NButton_TouchUp(object sender, TouchEventArgs e)
        {
            // The timer resets IsPressed after 300 ms so the pressed visual stays briefly after
            // the finger lifts. The direct handler call supplies the beep.
            Timer.Start();
            NButton_Click(null, null);
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            if (Pressing != null)
            {
                Pressing(this, EventArgs.Empty);
            }
            base.OnPreviewMouseDown(e);
        }
        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            if (Releasing != null)
            {
                // Releasing receives the MouseButtonEventArgs as its EventArgs, while Pressing
                // gets EventArgs.Empty.
                Releasing(this, e);
            }
            base.OnPreviewMouseUp(e);
        }

        private void NButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            new SoundPlayer(Properties.Resources.beep2).Play();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            this.IsPressed = false;
            Timer.Stop();
        }
    }
}
