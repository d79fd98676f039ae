using System;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker.EventArguments
{
    /// <summary>
    /// Delegate that specifies a method used to receive brush selected events.
    /// </summary>
    /// <param name="sender">Object raising the event.</param>
    /// <param name="args">Event data.</param>
    public delegate void BrushSelectedEventHandler(object sender, BrushSelectedEventArgs args);

}
