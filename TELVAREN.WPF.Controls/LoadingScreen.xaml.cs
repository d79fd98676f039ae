using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace TELVAREN.WPF.Controls
{
    public partial class LoadingScreen : UserControl
    {
        public LoadingScreen()
        {
            InitializeComponent();

            this.IsVisibleChanged += LoadingScreen_IsVisibleChanged;
        }

        public void Start()
        {
            this.Visibility = Visibility.Visible;
        }

        public void Stop()
        {
            this.Visibility = Visibility.Collapsed;
        }

        void LoadingScreen_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                DoubleAnimation anim = new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1)));
                anim.RepeatBehavior = RepeatBehavior.Forever;
                SpinnerRotation.BeginAnimation(RotateTransform.AngleProperty, anim);
            }
            else
            {
                SpinnerRotation.BeginAnimation(RotateTransform.AngleProperty, null);
            }
        }
    }
}
