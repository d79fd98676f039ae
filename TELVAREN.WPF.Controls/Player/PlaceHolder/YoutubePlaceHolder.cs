/*
 * Rebuilds a YoutubeVideo for the saved path at a fixed 320 by 240, with null as the last
 * argument.
 */
using System.Windows;
using System.Windows.Controls;


namespace TELVAREN.WPF.Controls.Player.PlaceHolder
{
    public class YoutubePlaceHolder : VideoPlaceHolder
    {
        public YoutubePlaceHolder(string path)
            : base(path)
        { }

        public YoutubePlaceHolder()
        { }

        public override FrameworkElement CreatePlayerInstance(string path)
        {
            return new YoutubeVideo(path, 320, 240, null);
        }
    }
}
