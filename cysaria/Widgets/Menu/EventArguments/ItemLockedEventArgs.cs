using System;

using TELVAREN.WPF.Controls.Interfaces;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Menu.EventArguments
{
    /// <summary>
    /// Event arguments for raising locked item event
    /// </summary>
    public class ItemLockedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the locked item
        /// </summary>
        public ILockable LockedItem { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="lockeditem">Locked item</param>
        public ItemLockedEventArgs(ILockable lockeditem)
        {
            // The reference is stored as given. A null lockeditem is accepted and not checked
            // here.
            LockedItem = lockeditem;
        }
    }
}
