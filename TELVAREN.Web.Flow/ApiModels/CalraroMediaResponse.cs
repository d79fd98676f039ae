/*
 * Shapes for cloud media search. CloudMediaRequest holds app, version, app ID, MAC address and
 * search term values, while CloudMediaResults reads a count plus a list of CloudMediaInfo entries,
 * each with an optional thumbnail.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TELVAREN.Web.Flow.ApiModels
{
    public class CloudMediaResults
    {
        [JsonProperty("count")]
        public int count;

        [JsonProperty("result")]
        public List<CloudMediaInfo> results;
    }

    public class CloudMediaRequest
    {
        [JsonProperty("app")]
        public string app;

        [JsonProperty("appVersion")]
        public string appVersion;

        [JsonProperty("searchTerm")]
        public string searchTerm;

        [JsonProperty("appID")]
        public string appId;

        [JsonProperty("macAddress")]
        public string macAddress;
    }

    public class CloudImageThumbnail
    {
        [JsonProperty("thumbnailSrc")]
        public string thumbnailSource;

        [JsonProperty("thumbnailUrl")]
        public string thumbnailUrl;

        /// <summary>
        /// The 200 initializers survive only when the JSON omits "height" or "width"; a present
        /// value overwrites them.
        /// </summary>
        [JsonProperty("height")]
        public int thumbnailHeight = 200;

        [JsonProperty("width")]
        public int thumbnailWidth = 200;
    }

    public class CloudMediaInfo
    {
        [JsonProperty("thumbnail")]
        public CloudImageThumbnail thumbnail;

        [JsonProperty("title")]
        public string Title = "";

        [JsonProperty("contentUrl")]
        public string Url = "";

        /// <summary>
        /// Width and Height are strings defaulting to "0", so parsing them yields 0 when the keys
        /// are absent.
        /// </summary>
        [JsonProperty("width")]
        public string Width = "0";

        [JsonProperty("height")]
        public string Height = "0";
    }
}
