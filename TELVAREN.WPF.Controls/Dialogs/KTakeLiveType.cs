namespace TELVAREN.WPF.Controls.Dialogs
{
    public enum KTakeLiveType
    {
        WELVITOR_CONFERENCE,
        OTHERVC_CONFERENCE,
        LIVEBROADCAST_CONFERENCE,
        /// <summary>
        /// These aliases share existing values, so Local and Welvitor are equal to
        /// WELVITOR_CONFERENCE.
        /// </summary>
        Local = WELVITOR_CONFERENCE,
        Welvitor = WELVITOR_CONFERENCE,
        ExternalVC = OTHERVC_CONFERENCE,
        Other = OTHERVC_CONFERENCE,
        Broadcast = LIVEBROADCAST_CONFERENCE
    }
}
