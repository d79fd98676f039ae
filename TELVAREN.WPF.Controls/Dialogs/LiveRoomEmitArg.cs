namespace TELVAREN.WPF.Controls.Dialogs
{
    public enum LiveRoomEmitArg
    {
        ENABLE_MICROPHONE,
        DISABLE_MICROPHONE,
        ENABLE_GLOBAL_MICROPHONE,
        DISABLE_GLOBAL_MICROPHONE,
        ENABLE_WEBCAM,
        DISABLE_WEBCAM,
        ENABLE_COLLABORATION,
        DISABLE_COLLABORATION,
        ENABLE_SCREENSHARE,
        DISABLE_SCREENSHARE,
        VIDEO_TABCHANGE,
        USERS_TABCHANGE,
        CHAT_TABCHANGE,
        TurnOnWhiteboard,
        TurnOffWhiteboard,
        UserIdle,
        UserSpeaking,
        /// <summary>
        /// TurnOnCamera and TurnOffCamera are aliases equal to ENABLE_WEBCAM and DISABLE_WEBCAM,
        /// not new values.
        /// </summary>
        TurnOnCamera = ENABLE_WEBCAM,
        TurnOffCamera = DISABLE_WEBCAM
    }
}
