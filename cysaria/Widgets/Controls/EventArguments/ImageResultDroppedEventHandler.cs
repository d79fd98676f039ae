using System;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Controls.EventArguments
{
    /// <summary>
    /// Delegate that specifies a method used to receive image result dropped events.
    /// </summary>
    /// <param name="sender">Object raising the event.</param>
    /// <param name="args">Event data.</param>
    public delegate void ImageResultDroppedEventHandler(object sender, ImageResultDroppedEventArgs args);

}
