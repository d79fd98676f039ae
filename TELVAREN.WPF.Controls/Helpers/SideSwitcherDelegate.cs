/*
 * Flips a control between left and right alignment and mirrors its horizontal margins.
 */
using System.Windows;
using TELVAREN.WPF.Controls.Interfaces;

namespace TELVAREN.WPF.Controls.Helpers
{
    /// <summary>
    /// Moves a docked control from one side of the screen to the other
    /// </summary>
    public class SideSwitcherDelegate
    {
        private FrameworkElement Target;

        public SideSwitcherDelegate(FrameworkElement target)
        {
            Target = target;
        }

        public void SwitchPosition()
        {
            // Any alignment other than Left, such as Stretch or Center, becomes Left.
            HorizontalAlignment next = Target.HorizontalAlignment == HorizontalAlignment.Left ? HorizontalAlignment.Right : HorizontalAlignment.Left;
            // A control implementing ISwitchableControl decides from its own HorizontalPosition,
            // which is updated too.
            if (Target is ISwitchableControl)
            {
                ISwitchableControl s = Target as ISwitchableControl;
                next = s.HorizontalPosition == HorizontalAlignment.Left ? HorizontalAlignment.Right : HorizontalAlignment.Left;
                s.HorizontalPosition = next;
            }
            Target.HorizontalAlignment = next;
            Thickness m = Target.Margin;
            // Left and right margins swap so the edge gap follows the control; e.g. 20,0,0,0
            // becomes 0,0,20,0.
            Target.Margin = new Thickness(m.Right, m.Top, m.Left, m.Bottom);
        }
    }
}
