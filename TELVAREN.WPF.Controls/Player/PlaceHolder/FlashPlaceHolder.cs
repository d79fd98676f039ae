/*
 * Rebuilds a WPFFlashPlayer for the saved path; WPFFlashPlayer.CreatePlaceHolder returns this
 * type, so the two convert into each other.
 */
using System.Windows;
using System.Windows.Controls;


namespace TELVAREN.WPF.Controls.Player.PlaceHolder
{
    public class FlashPlaceHolder:VideoPlaceHolder
    {
        public FlashPlaceHolder(string path)
            : base(path)
        { }

        public FlashPlaceHolder()
            : base()
        { }

        public override FrameworkElement CreatePlayerInstance(string path)
        {
            return new WPFFlashPlayer(path);
        }
    }
}
