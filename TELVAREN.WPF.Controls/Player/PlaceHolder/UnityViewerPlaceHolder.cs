using System.Windows;

namespace TELVAREN.WPF.Controls.Player.PlaceHolder
{
    public class UnityViewerPlaceHolder : VideoPlaceHolder
    {
        public UnityViewerPlaceHolder(string path)
            : base(path)
        { }

        public UnityViewerPlaceHolder()
        { }

        /// <summary>
        /// Restores a saved Unity panel as a UnityViewer for the stored path.
        /// </summary>
        public override FrameworkElement CreatePlayerInstance(string path)
        {
            return new UnityViewer(path);
        }
    }
}
