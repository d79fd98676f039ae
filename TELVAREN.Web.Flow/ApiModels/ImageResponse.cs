/*
 * ImageResponse reads an image list from the "public" key; each ImageModel carries content and
 * thumbnail links, format, size and deleted flag, with dimensions defaulting to 500. ImgThumbnail
 * repeats just those two defaults.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace TELVAREN.Web.Flow.ApiModels
{
    public class ImageResponse
    {
        [JsonProperty("public")]
        public List<ImageModel> images;
    }

    public class ImageModel
    {
        [JsonProperty("contentSize")]
        public string contentSize;

        [JsonProperty("contentUrl")]
        public string contentUrl;

        [JsonProperty("encodingFormat")]
        public string encodingFormat;

        [JsonProperty("isDeleted")]
        public Boolean isDeleted;

        [JsonProperty("name")]
        public String name;

        [JsonProperty("thumbnailSrc")]
        public string thumbnailSrc;

        [JsonProperty("thumbnailUrl")]
        public string thumbnailUrl;

        /// <summary>
        /// The 500 defaults remain only when "height" or "width" is missing; a JSON null there
        /// cannot become an int and fails deserialization.
        /// </summary>
        [JsonProperty("height")]
        public int height = 500;

        [JsonProperty("width")]
        public int width = 500;
    }

    public class ImgThumbnail
    {
        [JsonProperty("height")]
        public int height = 500;

        [JsonProperty("width")]
        public int width = 500;
    }
}
