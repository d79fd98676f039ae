using System.Linq;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Handler.EventArguments
{
    /// <summary>
    /// Specifies the method that will handle the event when a handle action is completed.
    /// </summary>
    /// <param name="sender"> The object of the class where this event is from. </param>
    /// <param name="args"> The event data. </param>
    public delegate void HandleActionCompletedEventHandler(object sender, HandleActionCompletedEventArgs args);
}
