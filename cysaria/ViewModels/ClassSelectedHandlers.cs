/*
 * Offers two ways to receive a class selection: an event delegate or a handler interface.
 */
using TELVAREN.QUATELOR.ScratchPad.IO;

namespace TELVAREN.QUATELOR.ScratchPad.ViewModels
{
    public delegate void ClassSelectedEventHandler(object source, ClassSelectedEventArgs args);
    public interface IClassSelectedHandler
    {
        void OnClassSelected(ClassItem item);
    }
}
