namespace TELVAREN.WPF.Controls.Dialogs
{
    public enum LiveRoomDeviceType
    {
        MICROPHONE,
        SCREENSHARE,
        WEBCAM,
        TABCHANGE,
        GLOBAL_COLLAB,
        GLOBAL_MIC,
        USER_MIC,
        USER_DRAWING_ACCESS,
        Drawing,
        Whiteboard,
        SpeakingStatus,
        /// <summary>
        /// These aliases reuse the values above; ToString on a shared value may print any of its
        /// names, so compare values, not names.
        /// </summary>
        Mic = MICROPHONE,
        Microphone = MICROPHONE,
        ScreenShare = SCREENSHARE,
        Webcam = WEBCAM,
        Camera = WEBCAM,
        GlobalCollab = GLOBAL_COLLAB,
        GlobalMic = GLOBAL_MIC,
        UserMic = USER_MIC,
        ToggleMute = USER_MIC,
        UserDrawingAccess = USER_DRAWING_ACCESS,
        GrantDrawingAccess = USER_DRAWING_ACCESS
    }
}
