/*
 * VideoResponse reads the "public" array into VideoModel entries, each carrying URLs, embed HTML,
 * format, flags, view count and size, plus a nested VideoThumbnail with its own height and width.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TELVAREN.Web.Flow.ApiModels
{
    public class VideoResponse
    {
        [JsonProperty("public")]
        public List<VideoModel> videos;
    }

    public class VideoModel
    {
        [JsonProperty("allowHttpsEmbed")]
        public bool allowHttpsEmbed;

        [JsonProperty("contentUrl")]
        public string contentUrl;

        [JsonProperty("description")]
        public string description;

        [JsonProperty("embedHtml")]
        public string embedHtml;

        [JsonProperty("encodingFormat")]
        public string encodingFormat;

        /// <summary>
        /// Unlike ImageModel, these ints have no initializer, so absent dimensions or counts read
        /// as 0.
        /// </summary>
        [JsonProperty("height")]
        public int height;

        [JsonProperty("isDeleted")]
        public bool isDeleted;

        [JsonProperty("name")]
        public string name;

        /// <summary>
        /// The "thumbnail" object gives dimensions, while thumbnailSrc and thumbnailUrl are
        /// separate top-level strings.
        /// </summary>
        [JsonProperty("thumbnail")]
        public VideoThumbnail thumbnail;

        [JsonProperty("thumbnailSrc")]
        public string thumbnailSrc;

        [JsonProperty("thumbnailUrl")]
        public string thumbnailUrl;

        [JsonProperty("viewCount")]
        public int viewCount;

        [JsonProperty("width")]
        public int width;
    }

    public class VideoThumbnail
    {
        [JsonProperty("height")]
        public int height;

        [JsonProperty("width")]
        public int width;
    }
}
