/*
 * Climbs from an element towards the root with GetParent, which takes the visual parent and falls
 * back to the logical one. GetTopMostElement keeps the last FrameworkElement seen below a Window;
 * GetTreeElementTypeOf returns the element or its first ancestor that matches a type.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace TELVAREN.WPF.Controls.Helpers
{
    /// <summary>
    /// Walks the visual parents of an element
    /// </summary>
    public static class VisualHierarchyHelper
    {
        // The outermost element below the window that contains e
        public static FrameworkElement GetTopMostElement(FrameworkElement e)
        {
            FrameworkElement top = e;
            DependencyObject current = e;
            while (current != null)
            {
                current = GetParent(current);
                // The walk stops at a Window, which is never returned; an element without parents
                // returns itself.
                if (current is Window)
                {
                    break;
                }
                if (current is FrameworkElement)
                {
                    top = current as FrameworkElement;
                }
            }
            return top;
        }

        // The element itself or its first parent that is of the given type
        public static DependencyObject GetTreeElementTypeOf(Type type, DependencyObject e)
        {
            DependencyObject current = e;
            while (current != null)
            {
                // IsInstanceOfType also matches subclasses and interfaces; null is returned when
                // nothing matches.
                if (type.IsInstanceOfType(current))
                {
                    return current;
                }
                current = GetParent(current);
            }
            return null;
        }

        internal static DependencyObject GetParent(DependencyObject e)
        {
            DependencyObject parent = null;
            if (e is Visual || e is System.Windows.Media.Media3D.Visual3D)
            {
                parent = VisualTreeHelper.GetParent(e);
            }
            // The logical Parent is used when there is no visual parent, such as for an element
            // not yet in a visual tree.
            if (parent == null && e is FrameworkElement)
            {
                parent = (e as FrameworkElement).Parent;
            }
            return parent;
        }
    }
}
