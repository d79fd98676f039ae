/*
 * Contract for draggable items: the LMSFile they carry, a switch that turns dragging on and off,
 * and bounds relative to a reference element.
 */
using TELVAREN.LMS.Logic;
using System.Windows;

namespace TELVAREN.LMS.Controls.Abstract {
    public interface IDragable {
        LMSFile File { get; }
        bool DragEnabled { get; set; }
        Rect GetBounds(FrameworkElement refele);
    }

}
