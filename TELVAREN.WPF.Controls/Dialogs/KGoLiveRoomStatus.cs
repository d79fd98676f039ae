namespace TELVAREN.WPF.Controls.Dialogs
{
    /// <summary>
    /// CameraEnabled and CameraDisabled share values with CAM_ENABLED and CAM_DISABLED. They
    /// compare equal, and ToString may return either name.
    /// </summary>
    public enum KGoLiveRoomStatus
    {
        /// <summary>
        /// Every later member is numbered from here on, so inserting a member in the middle shifts
        /// the value of all the ones after it.
        /// </summary>
        Unknown = 0,
        CONFERENCE_READY,
        MIC_ENABLED,
        MIC_DISABLED,
        CAM_ENABLED,
        CAM_DISABLED,
        SCREENSHARE_ENABLED,
        SCREENSHARE_DISABLED,
        TAB_SWITCHED_VIDEO,
        TAB_SWITCHED_USERS,
        TAB_SWITCHED_CHAT,
        AUDIO_TUTORING_EXPIRED,
        VIRTUAL_TUTORING_EXPIRED,
        GOT_NEW_MESSAGE,
        InitEndRoomSession,
        DrawingEnabled,
        DrawingDisabled,
        WhiteboardEnabled,
        WhiteboardDisabled,
        ChatPanelOpened,
        KChatPanelOpened,
        UsersPanelOpened,
        NotifyRoom,
        CameraEnabled = CAM_ENABLED,
        CameraDisabled = CAM_DISABLED
    }
}
