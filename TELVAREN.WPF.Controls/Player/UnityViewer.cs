using TELVAREN.WPF.Controls.Player.PlaceHolder;

namespace TELVAREN.WPF.Controls.Player
{
    /// <summary>
    /// Panel of a Unity3D file; the Unity player is not part of the program, so the panel shows the file name
    /// </summary>
    public class UnityViewer : _3DViewer
    {
        public UnityViewer(string path) : base(null, path)
        {
        }

        /// <summary>
        /// A saved Unity panel comes back through UnityViewerPlaceHolder as a UnityViewer rather
        /// than a plain _3DViewer.
        /// </summary>
        protected override VideoPlaceHolder CreatePlaceHolder(string path)
        {
            return new UnityViewerPlaceHolder(path);
        }
    }
}
