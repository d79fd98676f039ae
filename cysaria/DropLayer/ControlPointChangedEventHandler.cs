/*
 * Declares the callback signature for control point change notifications, taking sender and event
 * data.
 */
namespace TELVAREN.QUATELOR.ScratchPad.DropLayer
{
    public delegate void ControlPointChangedEventHandler(object sender, ControlPointChangedEventArgs args);
}
