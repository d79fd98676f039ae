using System;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Menu.EventArguments
{
    /// <summary>
    /// Delegate that specifies a method used to receive z position changed events.
    /// </summary>
    /// <param name="sender">Object raising the event.</param>
    /// <param name="args">Event data.</param>
    public delegate void ZPositionEventHandler(object sender, ZPositionEventArgs args);

}
