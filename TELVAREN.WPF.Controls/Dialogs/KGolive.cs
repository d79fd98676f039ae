/*
 * Lookup tables that turn live-room enums into fixed string labels, plus LiveRoomDeviceStatus,
 * which pairs a device type with an on/off flag. Each dictionary covers one enum: go-live type,
 * room status, emitted arguments and device events. The tables are public static mutable fields
 * shared by the whole process. Several labels differ from their enum member names, so the text
 * must come from the dictionary, not from ToString.
 */
namespace TELVAREN.WPF.Controls.Dialogs
{
    using System.Collections.Generic;

    /// <summary>
    /// Plain holder with a parameterless constructor, filled through its setters.
    /// </summary>
    public class LiveRoomDeviceStatus
    {
        public bool IsEnabled { get; set; }
        public LiveRoomDeviceType DeviceType { get; set; }

        public LiveRoomDeviceStatus()
        {
        }
    }

    public static class KGoLive
    {
        /// <summary>
        /// Indexing with a value not listed here throws KeyNotFoundException; TryGetValue avoids
        /// that.
        /// </summary>
        public static Dictionary<KGoLiveType, string> LiveTypeDict = new Dictionary<KGoLiveType, string>()
        {
            {KGoLiveType.GO_LIVE_AUDIO_TUTORING, "AUDIO_TUTORING"},
            {KGoLiveType.GO_LIVE_VIRTUAL_TUTORING, "VIRTUAL_TUTORING"}
        };

        /// <summary>
        /// Device statuses come in enabled/disabled pairs; a new status needs its label added here,
        /// or lookups for it throw.
        /// </summary>
        public static Dictionary<KGoLiveRoomStatus, string> LiveRoomStatusDict = new Dictionary<KGoLiveRoomStatus, string>()
        {
            {KGoLiveRoomStatus.CONFERENCE_READY, "CONFERENCE_READY"},

            // Microphone
            {KGoLiveRoomStatus.MIC_ENABLED,  "MICROPHONE_ENABLED"},
            {KGoLiveRoomStatus.MIC_DISABLED, "MICROPHONE_DISABLED"},

            // Webcam
            {KGoLiveRoomStatus.CAM_ENABLED,  "WEBCAM_ENABLED"},
            {KGoLiveRoomStatus.CAM_DISABLED, "WEBCAM_DISABLED"},

            // Screenshare
            {KGoLiveRoomStatus.SCREENSHARE_ENABLED,  "SCREEN_SHARE_ENABLED"},
            {KGoLiveRoomStatus.SCREENSHARE_DISABLED, "SCREEN_SHARE_DISABLED"},

            // Tabs
            {KGoLiveRoomStatus.TAB_SWITCHED_VIDEO, "SWITCHED_TO_VIDEO_TAB"},
            {KGoLiveRoomStatus.TAB_SWITCHED_USERS,  "SWITCHED_TO_USERS_TAB"},
            {KGoLiveRoomStatus.TAB_SWITCHED_CHAT, "SWITCHED_TO_CHAT_TAB"},

            {KGoLiveRoomStatus.AUDIO_TUTORING_EXPIRED, "AUDIO_TUTORING_EXPIRED"},
            {KGoLiveRoomStatus.VIRTUAL_TUTORING_EXPIRED, "VIRTUAL_TUTORING_EXPIRED"},

            {KGoLiveRoomStatus.GOT_NEW_MESSAGE, "GOT_NEW_MESSAGE"},
        };

        /// <summary>
        /// Tab changes share this table with the toggles, and their labels ("VIDEO_TAB" and so on)
        /// drop the TABCHANGE part of the member names.
        /// </summary>
        public static Dictionary<LiveRoomEmitArg, string> LiveRoomEmitArgDict = new Dictionary<LiveRoomEmitArg, string>()
        {
            {LiveRoomEmitArg.ENABLE_MICROPHONE, "ENABLE_MICROPHONE"},
            {LiveRoomEmitArg.DISABLE_MICROPHONE, "DISABLE_MICROPHONE"},

            {LiveRoomEmitArg.ENABLE_GLOBAL_MICROPHONE, "ENABLE_GLOBAL_MICROPHONE"},
            {LiveRoomEmitArg.DISABLE_GLOBAL_MICROPHONE, "DISABLE_GLOBAL_MICROPHONE"},
            
            {LiveRoomEmitArg.ENABLE_WEBCAM, "ENABLE_WEBCAM"},
            {LiveRoomEmitArg.DISABLE_WEBCAM, "DISABLE_WEBCAM"},

            {LiveRoomEmitArg.ENABLE_COLLABORATION, "ENABLE_COLLABORATION"},
            {LiveRoomEmitArg.DISABLE_COLLABORATION, "DISABLE_COLLABORATION"},

            {LiveRoomEmitArg.ENABLE_SCREENSHARE, "ENABLE_SCREEN_SHARE"},
            {LiveRoomEmitArg.DISABLE_SCREENSHARE, "DISABLE_SCREEN_SHARE"},

            {LiveRoomEmitArg.VIDEO_TABCHANGE, "VIDEO_TAB"},
            {LiveRoomEmitArg.USERS_TABCHANGE, "USERS_TAB"},
            {LiveRoomEmitArg.CHAT_TABCHANGE, "CHAT_TAB"}
        };

        /// <summary>
        /// Keyed by device type rather than by on/off state, so one label stands for each device
        /// whichever way it is toggled.
        /// </summary>
        public static Dictionary<LiveRoomDeviceType, string> LiveRoomEvtDict = new Dictionary<LiveRoomDeviceType, string>()
        {
            {LiveRoomDeviceType.MICROPHONE, "TOGGLE_MICROPHONE_TO"},
            {LiveRoomDeviceType.SCREENSHARE, "TOGGLE_SCREEN_SHARE_TO"},
            {LiveRoomDeviceType.WEBCAM, "TOGGLE_WEBCAM_TO"},
            {LiveRoomDeviceType.TABCHANGE, "CHANGE_TAB_TO"},

            {LiveRoomDeviceType.GLOBAL_COLLAB, "TOGGLE_COLLABORATION_TO"},

            {LiveRoomDeviceType.GLOBAL_MIC,  "TOGGLE_GLOBAL_MIROPHONE_TO"},
            {LiveRoomDeviceType.USER_MIC,    "TOGGLE_USER_MICROPHONE_TO"},
            {LiveRoomDeviceType.USER_DRAWING_ACCESS, "TOGGLE_DRAWING_ACCESS"}
        };
    }
}
