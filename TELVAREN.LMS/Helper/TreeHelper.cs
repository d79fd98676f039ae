using System;
using System.Windows;
using System.Windows.Media;

namespace TELVAREN.LMS.Helper
{
    public class TreeHelper
    {
        /// <summary>
        /// Returns the element itself or its first (visual, else logical) parent of the given type.
        /// </summary>
        public static FrameworkElement FindTypeInParents(FrameworkElement element, Type type)
        {
            DependencyObject current = element;
            while (current != null)
            {
                if (current is FrameworkElement && type.IsInstanceOfType(current))
                {
                    return current as FrameworkElement;
                }
                // Only a Visual has a visual parent. Otherwise, or at a visual root, the logical
                // parent is taken, so the walk goes on past it.
                DependencyObject parent = current is Visual ? VisualTreeHelper.GetParent(current) : null;
                current = parent ?? LogicalTreeHelper.GetParent(current);
            }
            // No element of the type was found up to the top of both trees.
            return null;
        }
    }
}
