/*
 * Subclass of KSnippingPicker that adds nothing of its own.
 */
namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker
{
    public class SnapShotPicker : KSnippingPicker
    {
    }
}
