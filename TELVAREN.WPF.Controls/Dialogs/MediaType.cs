namespace TELVAREN.WPF.Controls.Dialogs
{
    /// <summary>
    /// Members keep default values, so Image is 0, Video 1, Text 2.
    /// </summary>
    public enum MediaType
    {
        Image,
        Video,
        Text
    }
}
