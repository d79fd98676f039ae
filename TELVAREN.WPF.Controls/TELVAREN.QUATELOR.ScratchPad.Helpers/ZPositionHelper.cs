/*
 * Moves an element's Panel.ZIndex relative to its siblings in the same parent Panel. The move is
 * to the very front, to the very back, or one step past the nearest sibling index. Front, Top and
 * Foreground act alike, as do Back, Bottom and Below. Only the element's own ZIndex is changed.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace TELVAREN.QUATELOR.ScratchPad.Helpers
{
    public enum RelativeZPosition
    {
        Front,
        Back,
        Top,
        Bottom,
        OneUp,
        OneDown,
        Below,
        Foreground
    }

    /// <summary>
    /// Sets the Panel.ZIndex of an element relative to its siblings
    /// </summary>
    public static class ZPositionHelper
    {
        public static void AdjustZOrder(this FrameworkElement e, RelativeZPosition pos = RelativeZPosition.Top)
        {
            Panel parent = e.Parent as Panel;
            // Elements that are not direct children of a Panel are left alone.
            if (parent == null)
            {
                return;
            }

            int current = Panel.GetZIndex(e);
            var others = parent.Children.OfType<UIElement>().Where(c => c != e).Select(c => Panel.GetZIndex(c)).ToList();
            // With no siblings there is nothing to order against, so the index stays as it is.
            if (others.Count == 0)
            {
                return;
            }

            switch (pos)
            {
                case RelativeZPosition.Front:
                case RelativeZPosition.Top:
                case RelativeZPosition.Foreground:
                    Panel.SetZIndex(e, others.Max() + 1);
                    break;
                case RelativeZPosition.Back:
                case RelativeZPosition.Bottom:
                case RelativeZPosition.Below:
                    Panel.SetZIndex(e, others.Min() - 1);
                    break;
                case RelativeZPosition.OneUp:
                    // Siblings at the same index count as above. Example: current 2, siblings {1,
                    // 2, 5}: above is {2, 5}, so the new index is 3. With siblings {1}, nothing is
                    // above and the index does not change.
                    var above = others.Where(z => z >= current).ToList();
                    if (above.Count > 0)
                    {
                        Panel.SetZIndex(e, above.Min() + 1);
                    }
                    break;
                case RelativeZPosition.OneDown:
                    // This mirrors OneUp. Example: current 4, siblings {1, 4, 6}: below is {1, 4},
                    // so the new index is 3.
                    var below = others.Where(z => z <= current).ToList();
                    if (below.Count > 0)
                    {
                        Panel.SetZIndex(e, below.Max() - 1);
                    }
                    break;
            }
        }
    }
}
