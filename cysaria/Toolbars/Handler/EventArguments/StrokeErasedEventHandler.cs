using System;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Handler.EventArguments
{
    /// <summary>
    /// Delegate that specifies a method used to receive stroke erased events.
    /// </summary>
    /// <param name="source">Object that raises the event.</param>
    /// <param name="args">Event data.</param>
    public delegate void StrokeErasedEventHandler(object source, StrokeErasedEventArgs args);

}
