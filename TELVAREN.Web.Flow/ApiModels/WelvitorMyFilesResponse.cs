/*
 * A file-list reply in which myFiles holds one entry per file, each with its ids, type, url,
 * publish flag and timestamps.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TELVAREN.Web.Flow.ApiModels
{
    public class WelvitorMyFilesResponse 
    {
        [JsonProperty("myFiles")] public List<WelvitorMyFileEntityResponse> myFiles;
    }

    public class WelvitorMyFileEntityResponse
    {
        [JsonProperty("name")] public string name;
        [JsonProperty("isPublished")] public bool isPublished;
        [JsonProperty("id")] public string id;
        [JsonProperty("instituteId")] public string instituteId;
        [JsonProperty("classId")] public string classId;
        [JsonProperty("teacherId")] public string teacherId;
        [JsonProperty("type")] public string type;
        [JsonProperty("url")] public string url;
        /// <summary>
        /// Timestamps are kept as strings, so sorting or comparing them needs parsing first.
        /// </summary>
        [JsonProperty("createdAt")] public string createdAt;
        [JsonProperty("updatedAt")] public string updatedAt;
    }
}
