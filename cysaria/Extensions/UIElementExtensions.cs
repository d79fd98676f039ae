/*
 * Extension shortcuts that read an element's base angle and its base X and Y scale through
 * UIElementProperties, so callers can write element.BaseAngle().
 */
using System.Windows;
using TELVAREN.WPF.Controls.Composition;

namespace TELVAREN.QUATELOR.ScratchPad.Extensions
{
    public static class UIElementExtensions
    {
        public static double BaseAngle(this UIElement element)
        {
            return UIElementProperties.GetBaseAngle(element);
        }

        public static double BaseScaleX(this UIElement element)
        {
            return UIElementProperties.GetBaseScaleX(element);
        }

        public static double BaseScaleY(this UIElement element)
        {
            return UIElementProperties.GetBaseScaleY(element);
        }
    }
}
