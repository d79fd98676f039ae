/*
 * Rebuilds an OfficeViewer for the saved path; unlike ImportDocAs it sets no FileType and skips
 * the installed-software check.
 */
using System.Windows;
using System.Windows.Controls;
using TELVAREN.Utils.IO;


namespace TELVAREN.WPF.Controls.Player.PlaceHolder
{
    public class OfficeViewerPlaceHolder : VideoPlaceHolder
    {
        public OfficeViewerPlaceHolder(string path)
            : base(path)
        { }

        public OfficeViewerPlaceHolder()
        { }

        public override FrameworkElement CreatePlayerInstance(string path)
        {
            return new OfficeViewer(path);
        }
    }
}
