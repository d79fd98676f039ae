/*
 * Declares the callback signature that receives a text change's source and event data.
 */
namespace TELVAREN.QUATELOR.ScratchPad.DropLayer
{
    public delegate void TextChangedEventHandler(object source, TextChangedEventArgs args);
}
