namespace TELVAREN.WPF.Controls.Dialogs
{
    public enum KGoLiveType
    {
        GO_LIVE_AUDIO_TUTORING,
        GO_LIVE_VIRTUAL_TUTORING,
        /// <summary>
        /// These are aliases, so the enum has only two distinct values, 0 and 1.
        /// </summary>
        Radio_Conference = GO_LIVE_AUDIO_TUTORING,
        Welvitor = GO_LIVE_VIRTUAL_TUTORING,
        AudioOn_CameraOn = GO_LIVE_VIRTUAL_TUTORING
    }
}
