namespace TELVAREN.WPF.Controls.Images
{
    /// <summary>
    /// Where a thumbnail's content comes from; passed unchanged to the ThumbnailImage base
    /// constructor.
    /// </summary>
    public enum ImageType
    {
        LocalImage,
        CloudImage,
        CloudVideo,
        Media
    }
}
