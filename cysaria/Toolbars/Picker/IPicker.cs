namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker
{
    /// <summary>
    /// Allows resetting of pickers.
    /// </summary>
    public interface IPicker
    {
        /// <summary>
        /// Deselect all currently selected items.
        /// No other action is executed.
        /// </summary>
        void DeselectAll();
    }

}
