/*
 * Delegate types for the analyzer's down, up, move and manipulation events, each taking a sender
 * and its argument class, plus NewFloscPointArgs.
 */
namespace TELVAREN.EyeRIS.Receiver.FloscEvents
{
    public delegate void FloscDownEventHandler(object sender, FloscDownEventArgs args);
    public delegate void FloscUpEventHandler(object sender, FloscUpEventArgs args);
    public delegate void FloscMoveEventHandler(object sender, FloscMoveEventArgs args);
    public delegate void FloscManipulationEventHandler(object sender, FloscManipulationEventArgs args);

    public delegate void NewFloscPointEventHandler(object sender, NewFloscPointArgs args);

}
