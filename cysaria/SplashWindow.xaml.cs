/*
 * Splash screen whose message and closing can be driven from any thread. Both methods run through
 * Dispatcher.Invoke, which blocks the caller until the UI thread has done the work.
 */
using System;
using System.Windows;

namespace TELVAREN.QUATELOR.ScratchPad
{
    /// <summary>
    /// Interaction logic for SplashWindow.xaml
    /// </summary>
    public partial class SplashWindow : Window, ISplashScreen
    {
        public SplashWindow()
        {
            InitializeComponent();
        }

        public void StartLoading(string message)
        {
            Dispatcher.Invoke(new Action(() => MessageText.Text = message));
        }

        public void LoadComplete()
        {
            Dispatcher.Invoke(new Action(Close));
        }
    }
}
