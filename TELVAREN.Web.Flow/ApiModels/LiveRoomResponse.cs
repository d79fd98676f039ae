/*
 * Models for live-room replies and the room state inside them: LiveRoomResponse wraps a
 * LiveRoomResponseModel that holds the room, a url and an isExist value, and the room lists its
 * attendees. Most fields use NullValueHandling.Ignore, so a JSON null leaves the field at its
 * default when reading, and null fields are left out when writing. Room and attendee flags such as
 * isLive, isMuted and hasDrawingAccess are typed as string rather than bool, so any check on them
 * is a text comparison. The session-summary classes are separate and nest type, message and
 * summary down to per-medium minute counts.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TELVAREN.Web.Flow.ApiModels
{
    [Serializable]
    public class LiveRoomAttendeeResp
    {
        [JsonProperty("profileUrl", NullValueHandling = NullValueHandling.Ignore)]
        public string profileUrl;

        [JsonProperty("firstName", NullValueHandling = NullValueHandling.Ignore)]
        public string firstName;

        [JsonProperty("lastName", NullValueHandling = NullValueHandling.Ignore)]
        public string lastName;

        [JsonProperty("welvitorID", NullValueHandling = NullValueHandling.Ignore)]
        public string welvitorID;

        [JsonProperty("isOnline", NullValueHandling = NullValueHandling.Ignore)]
        public string isOnline;

        [JsonProperty("isMuted", NullValueHandling = NullValueHandling.Ignore)]
        public string isMuted;

        [JsonProperty("hasDrawingAccess", NullValueHandling = NullValueHandling.Ignore)]
        public string hasDrawingAccess;
    }

    [Serializable]
    public class LiveRoomModel
    {
        /// <summary>
        /// The JSON key is _id but the field is named id, so code reads room.id to get it.
        /// </summary>
        [JsonProperty("_id", NullValueHandling = NullValueHandling.Ignore)]
        public string id;

        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        public string name;

        [JsonProperty("isLive", NullValueHandling = NullValueHandling.Ignore)]
        public string isLive;

        [JsonProperty("isDeleted", NullValueHandling = NullValueHandling.Ignore)]
        public string isDeleted;

        [JsonProperty("isCollaborationOn", NullValueHandling = NullValueHandling.Ignore)]
        public string isCollaborationOn;

        [JsonProperty("instituteID", NullValueHandling = NullValueHandling.Ignore)]
        public string instituteID;

        [JsonProperty("flowID", NullValueHandling = NullValueHandling.Ignore)]
        public string flowID;

        [JsonProperty("enableMicrophone", NullValueHandling = NullValueHandling.Ignore)]
        public string enableMicrophone;

        [JsonProperty("createdBy", NullValueHandling = NullValueHandling.Ignore)]
        public string createdBy;

        /// <summary>
        /// Null, not an empty list, when the key is missing or null, so callers must check it
        /// before iterating.
        /// </summary>
        [JsonProperty("attendees", NullValueHandling = NullValueHandling.Ignore)]
        public List<LiveRoomAttendeeResp> attendees;

        [JsonProperty("conferenceType", NullValueHandling = NullValueHandling.Ignore)]
        public string conferenceType;

        [JsonProperty("sessionID", NullValueHandling = NullValueHandling.Ignore)]
        public string sessionID;
    }

    public class LiveRoomResponseModel
    {
        [JsonProperty("room", NullValueHandling = NullValueHandling.Ignore)]
        public LiveRoomModel room;

        [JsonProperty("url", NullValueHandling = NullValueHandling.Ignore)]
        public string url;

        /// <summary>
        /// A string, not a bool, like the room flags.
        /// </summary>
        [JsonProperty("isExist", NullValueHandling = NullValueHandling.Ignore)]
        public string isExist;

    }

    /// <summary>
    /// Here the message key holds a whole room object, whereas LiveRoomUpdateResponse reads the
    /// same key as a string, so deserializing a reply into the wrong one of these two types fails.
    /// </summary>
    public class LiveRoomResponse
    {
        [JsonProperty("message", NullValueHandling = NullValueHandling.Ignore)]
        public LiveRoomResponseModel message;

        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        public string type;
    }

    public class LiveRoomUpdateResponse
    {
        [JsonProperty("message", NullValueHandling = NullValueHandling.Ignore)]
        public string message;

        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        public string type;
    }

    public class LiveSessionSummaryResponse
    {
        [JsonProperty("type")] public string type;
        [JsonProperty("message")] public SummaryMessage message;
    }

    public class SummaryMessage
    {
        [JsonProperty("summary")] public Summary summary;
    }

    /// <summary>
    /// These fields have no null handling, and the int fields are not nullable, so a JSON null in
    /// any of them makes deserialization throw.
    /// </summary>
    public class Summary
    {
        [JsonProperty("presentStudents")] public int presentStudents;
        [JsonProperty("totalStudents")] public int totalStudents;
        /// <summary>
        /// duration is kept as text and is not parsed into a time span here.
        /// </summary>
        [JsonProperty("duration")] public string duration;
        [JsonProperty("videoMinutes")] public int videoMinutes;
        [JsonProperty("audioMinutes")] public int audioMinutes;
        [JsonProperty("licenseMinutesReduced")] public SummaryLicenseMinutesReduced licenseMinutesReduced;
    }

    public class SummaryLicenseMinutesReduced
    {
        [JsonProperty("video")] public int video;
        [JsonProperty("audio")] public int audio;
    }
}
