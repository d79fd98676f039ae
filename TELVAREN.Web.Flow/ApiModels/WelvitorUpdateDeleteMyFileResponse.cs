/*
 * One file record with the file-list fields plus isDeleted, both _id and id, and S3 key and bucket
 * data for the file and its thumbnail.
 */
using Newtonsoft.Json;

namespace TELVAREN.Web.Flow.ApiModels
{
    public class WelvitorUpdateDeleteMyFileResponse
    {
        [JsonProperty("name")] public string name;

        [JsonProperty("isPublished")] public bool isPublished;

        [JsonProperty("isDeleted")] public bool isDeleted;

        /// <summary>
        /// _id and id are mapped separately, so each one is filled only if the reply has that exact
        /// key.
        /// </summary>
        [JsonProperty("_id")] public string _id;

        [JsonProperty("id")] public string id;

        [JsonProperty("instituteId")] public string instituteId;

        [JsonProperty("classId")] public string classId;

        [JsonProperty("teacherId")] public string teacherId;

        [JsonProperty("type")] public string type;

        [JsonProperty("url")] public string url;

        [JsonProperty("createdAt")] public string createdAt;

        [JsonProperty("updatedAt")] public string updatedAt;

        [JsonProperty("s3data")] public TData S3Data { get; set; }
        [JsonProperty("thumbnailUrl")] public string ThumbnailUrl { get; set; }
        [JsonProperty("thumbnailData")] public TData ThumbnailData { get; set; }
    }

    public class TData
    {
        [JsonProperty("Key")] public string Key { get; set; }
        [JsonProperty("Bucket")] public string Bucket { get; set; }
    }
}
