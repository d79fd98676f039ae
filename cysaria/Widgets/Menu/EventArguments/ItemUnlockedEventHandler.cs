using System;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Menu.EventArguments
{
    /// <summary>
    /// Delegate that specifies a method used to receive item unlocked events.
    /// </summary>
    /// <param name="sender">Object raising the event.</param>
    /// <param name="args">Event data.</param>
    public delegate void ItemUnlockedEventHandler(object sender, ItemUnlockedEventArgs args);

}
