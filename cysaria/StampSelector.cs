using System.Windows.Controls;
using TELVAREN.WPF.Controls.Dialogs;

namespace TELVAREN.QUATELOR.ScratchPad
{
    /// <summary>
    /// Content of the stamp dialog; holds the chosen stamp.
    /// </summary>
    public class StampSelector : UserControl
    {
        /// <summary>
        /// The setter is private, so only this control chooses the stamp; callers only read it.
        /// </summary>
        public string SelectedStamp { get; private set; }

        public StampSelector(IEmptyDialog dialog)
        {
        }
    }
}
