/*
 * Flow board data as deserialised from the service. Each field is filled from the JSON property of
 * the same name.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TELVAREN.Web.Flow.ApiModels
{
    public class FlowBoardResp
    {
        [JsonProperty("name")] public string name;
        [JsonProperty("flowId")] public string flowId;
        [JsonProperty("classId")] public string classId;
        [JsonProperty("createdBy")] public string createdBy;
        [JsonProperty("pageCollection")] public List<string> pageCollection;
        [JsonProperty("selectedPageId")] public string selectedPageId;
        [JsonProperty("classKey")] public string classKey;
        [JsonProperty("classWelvitorId")] public string classWelvitorId;
        [JsonProperty("instituteWelvitorId")] public string instituteWelvitorId;
        /// <summary>
        /// isPublished arrives as text, unlike isOnline, so it is compared as a string, not as a
        /// bool.
        /// </summary>
        [JsonProperty("isPublished")] public string isPublished;
        [JsonProperty("isOnline")] public bool isOnline;
        [JsonProperty("socketId")] public string socketId;
    }
}
