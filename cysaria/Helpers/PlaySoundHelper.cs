/*
 * Plays the beep2 sound resource once; SoundPlayer.Play returns without waiting for playback to
 * finish.
 */
using System.Media;
using TELVAREN.WPF.Controls.Properties;

namespace TELVAREN.QUATELOR.ScratchPad.Helpers
{
    public class PlaySoundHelper
    {
        public static void PlaySound()
        {
            SoundPlayer sp = new SoundPlayer(Resources.beep2);
            sp.Play();
        }
    }
}
