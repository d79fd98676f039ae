using System;
using System.Windows.Controls;
using TELVAREN.WPF.Controls.Helpers;

namespace TELVAREN.WPF.Controls
{
    /// <summary>
    /// Base class for board tools that can be closed
    /// </summary>
    public class ClosableControl : UserControl
    {
        public bool IsClosed { get; private set; }

        public event EventHandler Closed;

        public virtual void Close()
        {
            AnimationHelper.DisappearSmoothly(this, (a, b) =>
            {
                if (this.Parent is Panel)
                {
                    (this.Parent as Panel).Children.Remove(this);
                }

                IsClosed = true;

                if (Closed != null)
                {
                    Closed(this, EventArgs.Empty);
                }
            });
        }
    }
}
