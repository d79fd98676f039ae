/*
 * Plain button subclass whose only addition is the shared beep on every Click, started without
 * blocking by SoundPlayer.Play.
 */
using System.Media;
using System.Windows;
using System.Windows.Controls;

namespace TELVAREN.WPF.Controls.Buttons
{
    public class NormalButton : Button
    {
        public NormalButton()
        {
            this.Click += new RoutedEventHandler(NormalButton_Click);
        }

        private void NormalButton_Click(object sender, RoutedEventArgs e)
        {
            new SoundPlayer(TELVAREN.WPF.Controls.Properties.Resources.beep2).Play();
        }
    }
}
