using System.Windows;

namespace TELVAREN.WPF.Controls.Composition
{
    public static class BaseSizeExtensions
    {
        // Width of the element before any scaling (UIElementProperties.BaseWidth)
        public static double BaseWidth(this FrameworkElement element)
        {
            return UIElementProperties.GetBaseWidth(element);
        }

        // Height of the element before any scaling (UIElementProperties.BaseHeight)
        public static double BaseHeight(this FrameworkElement element)
        {
            return UIElementProperties.GetBaseHeight(element);
        }
    }
}
