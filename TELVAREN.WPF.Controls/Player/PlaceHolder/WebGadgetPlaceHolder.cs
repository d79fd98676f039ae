using System.Windows;

namespace TELVAREN.WPF.Controls.Player.PlaceHolder
{
    public class WebGadgetPlaceHolder : VideoPlaceHolder
    {
        public WebGadgetPlaceHolder(string path)
            : base(path)
        { }

        public WebGadgetPlaceHolder()
        { }

        /// <summary>
        /// Restores a saved web gadget as a WebGadgets player for the stored path.
        /// </summary>
        public override FrameworkElement CreatePlayerInstance(string path)
        {
            return new WebGadgets(path);
        }
    }
}
