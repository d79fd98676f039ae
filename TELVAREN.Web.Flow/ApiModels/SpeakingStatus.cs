/*
 * Small per-user voice-state messages: SpeakingStatusModel reports whether a user is talking and
 * muted, and MicJoiningStatusModel names only the joining user.
 */
using System;
using Newtonsoft.Json;

namespace TELVAREN.Web.Flow.ApiModels
{
    [Serializable]
    public class SpeakingStatusModel
    {
        [JsonProperty("userID", NullValueHandling = NullValueHandling.Ignore)]
        public string userID;

        /// <summary>
        /// A bool is never null, so the Ignore setting never drops it when writing; when reading, a
        /// JSON null is skipped and the field stays false.
        /// </summary>
        [JsonProperty("talking", NullValueHandling = NullValueHandling.Ignore)]
        public bool talking;

        [JsonProperty("muted", NullValueHandling = NullValueHandling.Ignore)]
        public bool muted;
    }

    [Serializable]
    public class MicJoiningStatusModel
    {
        [JsonProperty("userID", NullValueHandling = NullValueHandling.Ignore)]
        public string userID;
    }
}
