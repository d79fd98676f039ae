/*
 * Contract for drop targets: the LMSFolder they stand for, and bounds relative to a reference
 * element.
 */
using TELVAREN.LMS.Logic;
using System.Windows;

namespace TELVAREN.LMS.Controls.Abstract {
    public interface IDropTarget {
        LMSFolder Folder { get; }
        Rect GetBounds(FrameworkElement refele);
    }

}
