/*
 * Side dialog whose Close fades it out through AnimationHelper, then removes it from a parent
 * panel if it has one.
 */
using System;
using System.Windows.Controls;
using TELVAREN.WPF.Controls.Helpers;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars
{
    /// <summary>
    /// Narrow dialog at the side of the screen.
    /// </summary>
    public class ThinVerticalDialog : ContentControl
    {
        public event EventHandler Closed;

        public void Close()
        {
            AnimationHelper.DisappearSmoothly(this, (s, e) =>
            {
                Panel parent = Parent as Panel;
                if (parent != null)
                    parent.Children.Remove(this);
                // Closed is raised inside the callback given to DisappearSmoothly, after the
                // removal, not at the moment Close is called.
                Closed?.Invoke(this, EventArgs.Empty);
            });
        }
    }
}
