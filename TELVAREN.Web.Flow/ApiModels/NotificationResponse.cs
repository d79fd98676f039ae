/*
 * Envelope and payload types for notifications: NotificationResponseModel wraps a status, status
 * code, message and "data" holding a new-message count and a Notification list.
 * NotificationSocketResp reuses the same Notification shape but finds it under the "message" key
 * instead.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TELVAREN.Web.Flow.ApiModels
{
    public class NotificationResponseModel
    {
        [JsonProperty("data")]
        public NotificationResp data;

        [JsonProperty("message")]
        public string message;

        [JsonProperty("status")]
        public string status;

        [JsonProperty("statusCode")]
        public int statusCode;
    }

    public class NotificationResp
    {
        [JsonProperty("newMessagesCount")]
        public int newMessagesCount;

        [JsonProperty("notifications")]
        public List<Notification> notifications;
    }

    /// <summary>
    /// One Notification mixes assessment, flow, class and teacher fields; a payload may fill only
    /// some, and keys absent from the JSON leave those members null.
    /// </summary>
    public class Notification
    {
        [JsonProperty("assessmentId")]
        public string assessmentId;

        [JsonProperty("assessmentName")]
        public string assessmentName;

        [JsonProperty("createdAt")]
        public string createdAt;

        [JsonProperty("flowId")]
        public string flowId;

        [JsonProperty("message")]
        public string message;

        [JsonProperty("title")]
        public string title;

        [JsonProperty("type")]
        public string type;


        /// <summary>
        /// These members are auto-properties while the earlier ones are fields; Newtonsoft binds
        /// both the same way through JsonProperty.
        /// </summary>
        [JsonProperty("name")]
        public string name { get; set; }

        [JsonProperty("classCode")]
        public string classCode { get; set; }

        [JsonProperty("classId")]
        public string classId { get; set; }


        [JsonProperty("className")]
        public string className { get; set; }

        [JsonProperty("teacherId")]
        public string teacherId { get; set; }


        [JsonProperty("teacherName")]
        public string teacherName { get; set; }
    }

    public class NotificationSocketResp
    {
        [JsonProperty("message")]
        public Notification data;
    }
}
