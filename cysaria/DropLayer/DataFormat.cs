/*
 * Enumerates clipboard or drop data kinds, numbered 0 to 5 in declared order.
 */
namespace TELVAREN.QUATELOR.ScratchPad.DropLayer
{
    public enum DataFormat { MemoryStream, Text, UnicodeText, Html, Bitmap, ImageBits}
}
