using System;
using System.Windows;

namespace TELVAREN.WPF.Controls.Helpers
{
    public static class CompositionHelper
    {
        // The element itself or its first parent that is of the given type
        public static FrameworkElement FindParentType(Type type, FrameworkElement e)
        {
            // The as cast yields null when the element found is not a FrameworkElement.
            return VisualHierarchyHelper.GetTreeElementTypeOf(type, e) as FrameworkElement;
        }
    }
}
