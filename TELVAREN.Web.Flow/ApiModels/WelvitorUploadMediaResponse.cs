/*
 * Shapes for media uploads and whiteboard items. CloudUploadMediaResponse and
 * BgUploadMediaResponse share a success flag and error text, differing only in their "data"
 * payload: a URL with message, or a URL with Key and Bucket metadata. FlowItemContent describes
 * one placed item with bounds, scale, style, owner, flow and class identifiers, source file and an
 * ImageMetaData block.
 */
using Newtonsoft.Json;

namespace TELVAREN.Web.Flow.ApiModels
{
    public class CloudUploadMediaRespModel
    {
        [JsonProperty("Url")]
        public string imageUrl;

        [JsonProperty("Message")]
        public string message;
    }

    public class CloudUploadMediaResponse
    {
        /// <summary>
        /// success defaults to false, so a reply missing the key reads as a failure, and errorMsg
        /// may then be null.
        /// </summary>
        [JsonProperty("success")]
        public bool success;

        [JsonProperty("errorMsg")]
        public string errorMsg;

        [JsonProperty("data")]
        public CloudUploadMediaRespModel data;
    }

    public class BgUploadMediaRespModel
    {
        [JsonProperty("Url")]
        public string imageUrl;

        /// <summary>
        /// The JSON key is "metadata" while the field is named metdata; FlowItemContent instead
        /// binds the key "metdata" itself.
        /// </summary>
        [JsonProperty("metadata")]
        public MetaData metdata;
    }

    public class BgUploadMediaResponse
    {
        [JsonProperty("success")]
        public bool success;

        [JsonProperty("errorMsg")]
        public string errorMsg;

        [JsonProperty("data")]
        public BgUploadMediaRespModel data;
    }

    public class FlowItemScale
    {
        [JsonProperty("x")]
        public string x;

        [JsonProperty("y")]
        public string y;
    }

    /// <summary>
    /// Every bounds, scale and item field is a string, so numeric JSON arrives as text, e.g. 12.5
    /// becomes "12.5", and must be parsed before arithmetic.
    /// </summary>
    public class FlowItemBounds
    {
        [JsonProperty("x")]
        public string x;

        [JsonProperty("y")]
        public string y;

        [JsonProperty("width")]
        public string width;

        [JsonProperty("height")]
        public string height;
    }

    /// <summary>
    /// ImageMetaData adds ETag and Location to a lower-case "key" and a "Bucket".
    /// </summary>
    public class ImageMetaData
    {
        [JsonProperty("ETag")]
        public string ETag;

        [JsonProperty("Location")]
        public string Location;

        [JsonProperty("key")]
        public string key;

        [JsonProperty("Bucket")]
        public string Bucket;
    }

    public class MetaData
    {
        [JsonProperty("Key")]
        public string Key;

        [JsonProperty("Bucket")]
        public string Bucket;
    }

    public class FlowItemContent
    {
        [JsonProperty("id")]
        public string id;

        [JsonProperty("bounds")]
        public FlowItemBounds bounds;

        [JsonProperty("scale")]
        public FlowItemScale scale;

        [JsonProperty("type")]
        public string type;

        [JsonProperty("pageId")]
        public string pageId;

        [JsonProperty("angle")]
        public string angle;

        [JsonProperty("elementColor")]
        public string elementColor;

        [JsonProperty("elementSize")]
        public string elementSize;

        /// <summary>
        /// isNew and broadcast are strings rather than bools, so a JSON boolean is carried as its
        /// text.
        /// </summary>
        [JsonProperty("isNew")]
        public string isNew;

        [JsonProperty("clientId")]
        public string clientId;

        [JsonProperty("clientName")]
        public string clientName;

        [JsonProperty("timestamp")]
        public string timestamp;

        [JsonProperty("stroke")]
        public string stroke;

        [JsonProperty("broadcast")]
        public string broadcast;

        [JsonProperty("classKey")]
        public string classKey;

        [JsonProperty("flowId")]
        public string flowId;

        [JsonProperty("class_id")]
        public string class_id;

        [JsonProperty("flow_id")]
        public string flow_id;

        [JsonProperty("sid")]
        public string sid;

        [JsonProperty("url")]
        public string url;

        [JsonProperty("srcfilename")]
        public string srcfilename;

        [JsonProperty("bytesId")]
        public string bytesId;

        [JsonProperty("metdata")]
        public ImageMetaData metdata;
    }
}
