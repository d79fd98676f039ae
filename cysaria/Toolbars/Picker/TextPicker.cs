/*
 * Subclass of KTextPicker that adds nothing of its own.
 */
namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker
{
    public class TextPicker : KTextPicker
    {
    }
}
