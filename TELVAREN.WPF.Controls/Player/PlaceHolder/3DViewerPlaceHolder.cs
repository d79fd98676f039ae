/*
 * Rebuilds a _3DViewer from the XAML file at the saved path; a missing file or any exception
 * yields a _3DViewer with null content and path instead.
 */
using System;
using System.IO;


using System.Windows;
using System.Windows.Controls;
using TELVAREN.Utils.IO;
using TELVAREN.WPF.Controls.IO;

namespace TELVAREN.WPF.Controls.Player.PlaceHolder
{
    public class _3DViewerPlaceHolder : VideoPlaceHolder
    {
        public _3DViewerPlaceHolder(string path)
            : base(path)
        { }

        public _3DViewerPlaceHolder()
        { }

        public override FrameworkElement CreatePlayerInstance(string path)
        {

            try
            {
                if (File.Exists(path))
                    return new _3DViewer(FileImporter.ImportXAML(path), path);
            }
            catch (Exception)
            {


            }
            
             return new _3DViewer(null, null);

        }
    }
}
