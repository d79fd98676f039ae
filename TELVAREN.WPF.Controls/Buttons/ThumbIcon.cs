namespace TELVAREN.WPF.Controls.Buttons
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
