/*
 * A stopwatch control in which a Stopwatch keeps the elapsed time and a one-second DispatcherTimer
 * refreshes the hh:mm:ss text from it. The start toggle alternates between running (Pause) and
 * paused (Resume). The stop button resets the time, unchecks the toggle and returns its label to
 * Start. Both close handlers raise UnCheckEvent before closing.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using TELVAREN.WPF.Controls;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Tools
{
    /// <summary>
    /// Interaction logic for StopWatchTool.xaml
    /// </summary>
    public partial class StopWatchTool : ClosableControl
    {
        public event EventHandler UnCheckEvent;
        DispatcherTimer dt = new DispatcherTimer();
        System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();

        private string currentTime = string.Empty;

        public StopWatchTool()
        {
            InitializeComponent();
            dt.Tick += dt_Tick;
            // Display refresh only; the time itself comes from the Stopwatch, so a late tick loses
            // no time.
            dt.Interval = new TimeSpan(0, 0, 0, 1);
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            UnCheckEvent?.Invoke(this, null);
            Close();
        }

        private void CloseBtn_TouchUp(object sender, TouchEventArgs e)
        {
            UnCheckEvent?.Invoke(this, null);
            Close();
        }

        private void dt_Tick(object sender, EventArgs e)
        {
            // Skips the update when paused, so the text keeps the last shown value.
            if (sw.IsRunning)
            {
                TimeSpan ts = sw.Elapsed;
                currentTime = String.Format("{0:00}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds);
                clocktxtblock.Text = currentTime;
            }
        }

        private void stopbtn_Click(object sender, RoutedEventArgs e)
        {
            handleStop(this, e);
        }
        private void handleStop(object sender, EventArgs e)
        {
            // Unchecking raises startbtn_Unchecked, which sets the label to Resume; the lines
            // below run afterwards and replace it with Start.
            startbtn.IsChecked = false;

            resetbtn_Click(this, null);
            startBtnImg.Source = FindResource("PlayImg") as ImageSource;
            startBtnText.Text = "Start";
            sw.Stop();
            dt.Stop();
            stopbtn.IsEnabled = false;
        }
        private void resetbtn_Click(object sender, RoutedEventArgs e)
        {
            // Reset also stops the stopwatch and zeroes its elapsed time.
            sw.Reset();
            clocktxtblock.Text = "00:00:00";
        }

        private void startbtn_Unchecked(object sender, RoutedEventArgs e)
        {
            startBtnImg.Source = FindResource("PlayImg") as ImageSource;
            startBtnText.Text = "Resume";
            sw.Stop();
            dt.Stop();
        }

        private void startbtn_checked(object sender, RoutedEventArgs e)
        {
            startBtnImg.Source = FindResource("PauseImg") as ImageSource;
            startBtnText.Text = "Pause";
            sw.Start();
            dt.Start();
            // Stop is enabled only once timing has begun; handleStop disables it again.
            stopbtn.IsEnabled = true;
        }
    }
}
