/*
 * Two JSON payload shapes handled with Newtonsoft.Json. One names an element to remove from a
 * class flow. The other reports a media element whose stored file changed, giving its remote URL
 * and file type. Every property is a plain string, and any left null is omitted when the object is
 * serialized.
 */
using Newtonsoft.Json;
using System;
using System.Web;
using RestSharp;



namespace TELVAREN.WPF.Controls.JSONParser
{
    [JsonObject]
    public class ItemRemoveElements
    {
        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        public string Type { get; set; }

        [JsonProperty("elementId", NullValueHandling = NullValueHandling.Ignore)]
        public string ElementId { get; set; }

        [JsonProperty("classId", NullValueHandling = NullValueHandling.Ignore)]
        public string ClassId { get; set; }

        [JsonProperty("flowId", NullValueHandling = NullValueHandling.Ignore)]
        public string FlowId { get; set; }
    }

    [JsonObject]
    public class MediaChangedElements
    {
        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        public string Type { get; set; }
        [JsonProperty("elementId", NullValueHandling = NullValueHandling.Ignore)]
        public string ElementId { get; set; }
        [JsonProperty("classId", NullValueHandling = NullValueHandling.Ignore)]
        public string ClassId { get; set; }
        /// <summary>
        /// Holds the remote location as a string, whereas SimpleDocument binds its s3Url to a Uri.
        /// </summary>
        [JsonProperty("s3Url", NullValueHandling = NullValueHandling.Ignore)]
        public string S3Url { get; set; }
        [JsonProperty("fileType", NullValueHandling = NullValueHandling.Ignore)]
        public string FileType { get; set; }
    }
}
