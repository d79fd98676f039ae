using System;

using TELVAREN.WPF.Controls.Interfaces;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Menu.EventArguments
{
    /// <summary>
    /// Event arguments for raising unlocked item
    /// </summary>
    public class ItemUnlockedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the unlocked item
        /// </summary>
        public ILockable LockedItem { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="lockeditem">Unlocked item</param>
        public ItemUnlockedEventArgs(ILockable lockeditem)
        {
            // Although it is named LockedItem, this property holds the item that was unlocked.
            // Null is not checked.
            LockedItem = lockeditem;
        }
    }
}
