namespace TELVAREN.WPF.Controls.Dialogs
{
    /// <summary>
    /// PDF is the only member, so it is also the default (zero) value.
    /// </summary>
    public enum OfficeFileType
    {
        PDF
    }
}
