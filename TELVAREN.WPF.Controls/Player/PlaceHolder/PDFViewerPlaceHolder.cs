/*
 * Rebuilds a PDFViewer at 695 by 355, the size FileImporter uses for PDFs opened as they are.
 */
using TELVAREN.WPF.Controls.IO;

using System.Windows;
using System.Windows.Controls;


namespace TELVAREN.WPF.Controls.Player.PlaceHolder
{
    public class PDFViewerPlaceHolder : VideoPlaceHolder
    {
        public PDFViewerPlaceHolder(string path)
            : base(path)
        { }

        public PDFViewerPlaceHolder()
        { }

        public override FrameworkElement CreatePlayerInstance(string path)
        {
            return new PDFViewer(path, 695, 355);
        }
    }
}
