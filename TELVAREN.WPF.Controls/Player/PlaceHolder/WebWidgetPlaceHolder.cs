/*
 * Rebuilds a WebWidgets control for the saved path when its InitAfterDeserialization runs inside a
 * Panel.
 */
using System.Windows;
using System.Windows.Controls;


namespace TELVAREN.WPF.Controls.Player.PlaceHolder
{
    public class WebWidgetPlaceHolder : VideoPlaceHolder
    {
        public WebWidgetPlaceHolder(string path)
            : base(path)
        { }

        public WebWidgetPlaceHolder()
        { }

        public override FrameworkElement CreatePlayerInstance(string path)
        {
            return new WebWidgets(path);
        }
    }
}
