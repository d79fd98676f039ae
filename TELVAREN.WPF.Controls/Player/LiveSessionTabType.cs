namespace TELVAREN.WPF.Controls.Player
{
    /// <summary>
    /// Values are numbered from 0 in declaration order, so reordering changes any stored numeric
    /// value.
    /// </summary>
    public enum LiveSessionTabType
    {
        USERS_TAB_EVT,
        KConfLink,
        BBB,
        Whiteboard,
        KChat,
        Students,
        KGoLive
    }
}
