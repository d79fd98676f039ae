/*
 * Radio button that plays the shared beep resource on every click. SoundPlayer.Play starts the
 * sound without blocking the click.
 */
using System.Media;
using System.Windows;
using System.Windows.Controls;

namespace TELVAREN.WPF.Controls.Buttons
{
    public class NRadioButton : RadioButton
    {
        public NRadioButton()
        {
            this.Click += new RoutedEventHandler(CButton_Click);
        }

        private void CButton_Click(object sender, RoutedEventArgs e)
        {
            new SoundPlayer(TELVAREN.WPF.Controls.Properties.Resources.beep2).Play();
        }
    }
}
