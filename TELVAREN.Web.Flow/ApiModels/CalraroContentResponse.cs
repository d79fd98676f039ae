/*
 * Nested deserialization targets: CalraroContentResponse reads "data", whose "content" array
 * becomes CalraroContentModel items, each optionally holding an S3MetaData object with a key and
 * bucket.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TELVAREN.Web.Flow.ApiModels
{
    public class CalraroContentResponse
    {
        [JsonProperty("data")]
        public CalraroContentDetails publics;

    }

    public class CalraroContentDetails
    {
        [JsonProperty("content")]
        public List<CalraroContentModel> listOfItems;
    }

    public class CalraroContentModel
    {
        [JsonProperty("name")]
        public string name;

        [JsonProperty("url")]
        public string url;

        [JsonProperty("type")]
        public string type;

        [JsonProperty("thumbnailSrc")]
        public string thumbnailUrl;

        [JsonProperty("date_created")]
        public string createdDate;

        /// <summary>
        /// The "__v" value lands in a string field; Newtonsoft converts a numeric JSON token to its
        /// text, so 0 arrives as "0".
        /// </summary>
        [JsonProperty("__v")]
        public string version;

        [JsonProperty("s3MetaData")]
        public S3MetaData s3MetaData;
    }

    public class S3MetaData
    {
        [JsonProperty("Key")]
        public string Key;

        [JsonProperty("Bucket")]
        public string Bucket;
    }
}
