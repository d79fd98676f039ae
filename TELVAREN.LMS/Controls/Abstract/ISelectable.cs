/*
 * Contract for selectable items: the LMSFile they carry, a selection flag and a switch that allows
 * selection.
 */
using TELVAREN.LMS.Logic;

namespace TELVAREN.LMS.Controls.Abstract {
    public interface ISelectable {
        bool IsSelected { get; set; }
        bool EnableSelect { get; set; }
        LMSFile File { get; }
    }

}
