/*
 * Rebuilds an InternetBrowserCef from the saved value; the constructor calls it url, and the base
 * class keeps it as Path.
 */
using System.Windows;
using System.Windows.Controls;


namespace TELVAREN.WPF.Controls.Player.PlaceHolder
{
    public class InternetBrowserPlaceHolder : VideoPlaceHolder
    {
        public InternetBrowserPlaceHolder(string url)
            : base(url)
        { }

        public InternetBrowserPlaceHolder()
        { }

        public override FrameworkElement CreatePlayerInstance(string path)
        {
            return new InternetBrowserCef(path);
        }
    }
}
