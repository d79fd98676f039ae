using System.Windows.Controls;

namespace TELVAREN.WPF.Controls.Images
{
    /// <summary>
    /// Image cut to a free form
    /// </summary>
    public class NFreeFormImage : Image, INImage
    {
        /// <summary>
        /// Holds only the data; unlike NEllipseImage it sets no clip of its own.
        /// </summary>
        public string ImageData { get; set; }
    }
}
