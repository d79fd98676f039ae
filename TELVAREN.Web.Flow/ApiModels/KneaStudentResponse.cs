/*
 * Deserialization targets for a student-list reply: the top-level data array becomes
 * listofstudents, and each student may carry an s3data object with a stored image's ETag,
 * Location, key and Bucket.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TELVAREN.Web.Flow.ApiModels
{
    public class StudentImageRespModel
    {
        [JsonProperty("ETag")] public string ETag;
        [JsonProperty("Location")] public string Location;
        [JsonProperty("key")] public string key;
        [JsonProperty("Bucket")] public string Bucket;
    }

    public class WelvitorStudentRespModel
    {
        [JsonProperty("role")] public string role;
        [JsonProperty("_id")] public string _id;
        [JsonProperty("firstName")] public string firstName;
        [JsonProperty("lastName")] public string lastName;
        [JsonProperty("welvitorId")] public string welvitorId;
        [JsonProperty("email")] public string email;
        [JsonProperty("s3data")] public StudentImageRespModel s3data;
        /// <summary>
        /// Unlike the fields above, this is a property that starts as an empty string, so it stays
        /// empty rather than null when the key is absent.
        /// </summary>
        [JsonProperty("profile_url")] public string profile_url { get; set; } = string.Empty;
    }

    public class WelvitorStudentResponse
    {
        [JsonProperty("data")] public List<WelvitorStudentRespModel> listofstudents;
    }
}
