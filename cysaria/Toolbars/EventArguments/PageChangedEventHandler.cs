using System;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.EventArguments
{
    /// <summary>
    /// Delegate that specifies a method used to receive page change events.
    /// </summary>
    /// <param name="source">Object that raises the event.</param>
    /// <param name="args">Event data.</param>
    public delegate void PageChangedEventHandler(object source, PageChangedEventArgs args);

}
