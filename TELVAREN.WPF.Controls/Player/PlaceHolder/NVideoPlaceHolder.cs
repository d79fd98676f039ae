/*
 * Rebuilds an NVideo for the saved path with a null second argument; unlike ImportVideo it
 * subscribes no ScreenCaptured handler.
 */
using System.Windows;
using System.Windows.Controls;


namespace TELVAREN.WPF.Controls.Player.PlaceHolder
{
    public class NVideoPlaceHolder:VideoPlaceHolder
    {
        public NVideoPlaceHolder(string path) : base(path) 
        {}

        public NVideoPlaceHolder() 
        {}

        public override FrameworkElement CreatePlayerInstance(string path)
        {
            return new NVideo(path,null);
        }
    }
}
