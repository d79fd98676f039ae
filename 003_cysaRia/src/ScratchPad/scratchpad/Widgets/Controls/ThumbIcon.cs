namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Controls
{
    /// <summary>
    /// Represents resize behavior of a generic thumb.
    /// </summary>
    public enum ThumbIcon
    {
        Pen,
        Scale,
        Rotate,
        ScaleDiagonal
    };
}
