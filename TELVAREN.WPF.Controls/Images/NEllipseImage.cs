using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TELVAREN.WPF.Controls.Images
{
    /// <summary>
    /// Image cut to an ellipse
    /// </summary>
    public class NEllipseImage : Image, INImage
    {
        public string ImageData { get; set; }

        public NEllipseImage()
        {
            this.SizeChanged += NEllipseImage_SizeChanged;
        }

        void NEllipseImage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Clip is rebuilt on every resize so the ellipse always matches the new size.
            Clip = new EllipseGeometry(new Rect(e.NewSize));
        }
    }
}
