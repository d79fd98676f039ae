/*
 * CodeGenerationResponse reads "data", which holds a token string and a CodeRecord with the code,
 * creation time, device ID, "_id" and "__v".
 */
using Newtonsoft.Json;

namespace TELVAREN.Web.Flow.ApiModels
{
    public class CodeGenerationResponse
    {
        [JsonProperty("data")]
        public Data data;
    }

    public class Data
    {
        [JsonProperty("codeRecord")]
        public CodeRecord codeRecord;

        [JsonProperty("token")]
        public string token;
    }

    public class CodeRecord
    {
        [JsonProperty("code")]
        public string code;

        [JsonProperty("createdAt")]
        public string createdAt;

        [JsonProperty("deviceId")]
        public string deviceId;

        [JsonProperty("_id")]
        public string id;

        /// <summary>
        /// "__v" is an int here, unlike the string-typed "__v" fields elsewhere, so a non-numeric
        /// value fails to convert.
        /// </summary>
        [JsonProperty("__v")]
        public int v;
    }
}
