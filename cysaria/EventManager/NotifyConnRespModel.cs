namespace TELVAREN.QUATELOR.ScratchPad.EventManager
{
    /// <summary>
    /// Notification received on the notification socket.
    /// </summary>
    public class NotifyConnRespModel
    {
        public NotifyConnMessage Message { get; set; }
    }

    /// <summary>
    /// Inner message of a notification. Both fields stay null unless set.
    /// </summary>
    public class NotifyConnMessage
    {
        public string Type { get; set; }
        public string WhiteboardId { get; set; }
    }
}
