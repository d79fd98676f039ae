/*
 * Its player is always a new EyeSIGHTInterface that ignores path; only a parameterless constructor
 * exists.
 */
using System.Windows;
using System.Windows.Controls;


namespace TELVAREN.WPF.Controls.Player.PlaceHolder
{
    public class EyeSIGHTPlaceHolder:VideoPlaceHolder
    {
        public EyeSIGHTPlaceHolder() : base()
        { }

      

        public override FrameworkElement CreatePlayerInstance(string path)
        {
            return new EyeSIGHTInterface();
        }
    }
}
