/*
 * Reads the user's classes: "data" is an array of entries, each with name, dp, code, welvitorId
 * and userCount.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TELVAREN.Web.Flow.ApiModels
{
    public class WelvitorUserClassesRespModel
    {
        [JsonProperty("name")]
        public string name;

        [JsonProperty("dp")]
        public string dp;

        [JsonProperty("code")]
        public string code;

        [JsonProperty("welvitorId")]
        public string welvitorId;

        /// <summary>
        /// userCount is a string, so a numeric count arrives as text, like 25 as "25".
        /// </summary>
        [JsonProperty("userCount")]
        public string userCount;
    }

    public class WelvitorUserClassesResponse
    {
        [JsonProperty("data")]
        public List<WelvitorUserClassesRespModel> listofclasses;
    }
}
