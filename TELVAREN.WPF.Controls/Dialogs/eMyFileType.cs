/*
 * File kinds, with TYPE_NONE as the default zero value.
 */
namespace TELVAREN.WPF.Controls.Dialogs
{
    public enum eMyFileType
    {
        TYPE_NONE,
        TYPE_IMAGE,
        TYPE_VIDEO,
        TYPE_PDF,
        TYPE_DOC,
        TYPE_XLS,
        TYPE_PPT
    }
}
