/*
 * Reads a user's whiteboard listing: "data" holds students, taughtBy, devices and docs string
 * lists, name, dp, and an "iwbMetaData" array where each WhiteBoardMetaData describes one board
 * with online state, topic IDs, class and flow IDs, owner, name, visibility and timestamps.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace TELVAREN.Web.Flow.ApiModels
{
    public class WhiteBoardMetaData
    {
        [JsonProperty("isOnline")]
        public bool isOnline { get; set; }

        /// <summary>
        /// TopicIds is object[], so each element keeps the value Newtonsoft builds for its JSON
        /// token type rather than being converted to a string.
        /// </summary>
        [JsonProperty("topicIds")]
        public object[] TopicIds { get; set; }

        [JsonProperty("class_id")]
        public string class_id { get; set; }

        [JsonProperty("flow_id")]
        public string flow_id { get; set; }

        [JsonProperty("user_id")]
        public string UserId { get; set; }

        [JsonProperty("name")]
        public string name { get; set; }

        [JsonProperty("isPublic")]
        public string isPublic { get; set; }

        /// <summary>
        /// UpdatedAt and CreatedAt are non-nullable DateTime with no null handling, so a JSON null
        /// in either key fails deserialization, while an absent key leaves DateTime.MinValue.
        /// </summary>
        [JsonProperty("updatedAt")]
        public DateTime UpdatedAt { get; set; }

        [JsonProperty("createdAt")]
        public DateTime CreatedAt { get; set; }
    }

    public class WelvitorUserWhiteBoardRespModel
    {
        [JsonProperty("students")]
        public List<string> students;

        [JsonProperty("taughtBy")]
        public List<string> taughtBy;

        [JsonProperty("devices")]
        public List<string> devices;

        [JsonProperty("name")]
        public string name;

        [JsonProperty("dp")]
        public string dp;

        [JsonProperty("iwbMetaData")]
        public List<WhiteBoardMetaData> iwbMetaData;

        [JsonProperty("docs")]
        public List<string> docs;
    }

    public class WelvitorUserWhiteBoardsResponse
    {
        [JsonProperty("data")]
        public WelvitorUserWhiteBoardRespModel data;
    }
}
