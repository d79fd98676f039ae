using System.Windows;

namespace TELVAREN.WPF.Controls.JSONParser
{
    public interface IRenderContent
    {
        /// <summary>
        /// Builds the WPF element for this content; the implementations shown can return null.
        /// </summary>
        FrameworkElement RenderContent();
    }
}
