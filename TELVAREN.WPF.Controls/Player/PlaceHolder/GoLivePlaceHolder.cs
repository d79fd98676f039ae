/*
 * Rebuilds a GoLivePanel for the saved path, always passing false as its second argument.
 */
using System.Windows;
using System.Windows.Controls;


namespace TELVAREN.WPF.Controls.Player.PlaceHolder
{
    public class GoLivePlaceHolder:VideoPlaceHolder
    {
        public GoLivePlaceHolder(string path)
            : base(path)
        { }

        public GoLivePlaceHolder()
        { }

        public override FrameworkElement CreatePlayerInstance(string path)
        {
            return new GoLivePanel(path, false);
        }
    }
}
