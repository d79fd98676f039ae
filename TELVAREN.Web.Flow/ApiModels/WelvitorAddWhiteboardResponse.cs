/*
 * Reads the reply after a whiteboard is added: the "data" object with class, flow and user IDs,
 * name, public flag and timestamps.
 */
using Newtonsoft.Json;

namespace TELVAREN.Web.Flow.ApiModels
{
    public class WelvitorAddWhiteBoardRespModel
    {
        [JsonProperty("class_id")]
        public string class_id;

        [JsonProperty("flow_id")]
        public string flow_id;

        [JsonProperty("user_id")]
        public string user_id;

        [JsonProperty("name")]
        public string name;

        /// <summary>
        /// isPublic and both timestamps stay strings here, whereas WhiteBoardMetaData binds the
        /// same timestamp keys as DateTime.
        /// </summary>
        [JsonProperty("isPublic")]
        public string isPublic;

        [JsonProperty("updatedAt")]
        public string updatedAt;

        [JsonProperty("createdAt")]
        public string createdAt;
    }

    public class WelvitorAddWhiteBoardResponse
    {
        [JsonProperty("data")]
        public WelvitorAddWhiteBoardRespModel data;
    }
}
