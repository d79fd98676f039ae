namespace TELVAREN.QUATELOR.ScratchPad
{
    /// <summary>
    /// Cursor position of the local user sent to the live room.
    /// </summary>
    public class MouserPointerBase
    {
        public string Name { get; set; }
        /// <summary>
        /// Coordinates travel as text; parse them before doing arithmetic.
        /// </summary>
        public string MouseX { get; set; }
        public string MouseY { get; set; }
    }
}
