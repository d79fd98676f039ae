namespace TELVAREN.WPF.Controls.Images
{
    /// <summary>
    /// Image controls expose their picture to callers through ImageData as a string.
    /// </summary>
    public interface INImage
    {
        string ImageData { get; }
    }
}
