namespace TELVAREN.WPF.Controls.Dialogs
{
    public enum EItem
    {
        /// <summary>
        /// Values 0 to 4 follow the hierarchy order and index the picker's SelectedIndex array.
        /// </summary>
        EITEM_BOARD = 0,
        EITEM_CLASS = 1,
        EITEM_SUBJECT = 2,
        EITEM_UNIT = 3,
        EITEM_TOPIC = 4,
        EITEM_NONE = 5
    }
}
