namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker
{
    /// <summary>
    /// Picker holding the line thickness selection.
    /// </summary>
    public class ThicknessPicker : AnimationPicker
    {
        public LinePicker LinePickerTool { get; private set; }

        /// <summary>
        /// Hosts a new LinePicker as its content and exposes it through LinePickerTool.
        /// </summary>
        public ThicknessPicker()
        {
            LinePickerTool = new LinePicker();
            Content = LinePickerTool;
        }
    }
}
