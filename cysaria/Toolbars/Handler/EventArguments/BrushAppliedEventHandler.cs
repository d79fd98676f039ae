using System;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Handler.EventArguments
{
    /// <summary>
    /// Delegate that specifies a method used to receive brush applied events.
    /// </summary>
    /// <param name="source">Object that raises the event.</param>
    /// <param name="args">Event data.</param>
    public delegate void BrushAppliedEventHandler(object source, BrushAppliedEventArgs args);

}
