/*
 * Extension that turns a Path's geometry and render transform into an ink Stroke through
 * GeometryHelper.
 */
using System.Windows.Ink;
using System.Windows.Shapes;

namespace TELVAREN.WPF.Controls.Helpers
{
    public static class PathExtensions
    {
        public static Stroke ConvertToStroke(this Path path)
        {
            return GeometryHelper.ConvertGeometryToStroke(path.Data, path.RenderTransform);
        }
    }
}
