namespace TELVAREN.WPF.Controls.Dialogs
{
    /// <summary>
    /// Stream destinations; the values count from zero in declaration order.
    /// </summary>
    public enum KSTREAM_TYPE
    {
        STREAM_YOUTUBE,
        STREAM_FACEBOOK,
        STREAM_CUSTOM
    }
}
