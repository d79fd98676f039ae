/*
 * Grid of page thumbnails that fades in through AnimationHelper. Close fades it out and then
 * removes it from its parent panel.
 */
using System.Windows.Controls;
using TELVAREN.WPF.Controls.Helpers;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars
{
    /// <summary>
    /// Grid holding the page thumbnails to sort.
    /// </summary>
    public class SortGrid : Grid
    {
        public void FadeIn()
        {
            AnimationHelper.AppearSmoothly(this);
        }

        public void Close()
        {
            AnimationHelper.DisappearSmoothly(this, (s, e) =>
            {
                // A parent that is not a Panel is left alone, so the grid stays attached there,
                // only faded out.
                Panel parent = Parent as Panel;
                if (parent != null)
                    parent.Children.Remove(this);
            });
        }
    }
}
