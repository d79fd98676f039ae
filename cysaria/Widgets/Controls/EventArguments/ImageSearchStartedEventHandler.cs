using System;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Controls.EventArguments
{
    /// <summary>
    /// Delegate that specifies a method used to receive image search started events.
    /// </summary>
    /// <param name="sender">Object raising the event.</param>
    /// <param name="args">Event data.</param>
    public delegate void ImageSearchStartedEventHandler(object sender, ImageSearchStartedEventArgs args);

}
