/*
 * Reads topics from the "public" array; each TopicModel has an id, a title and an image reusing
 * ImageModel with its 500 size defaults.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TELVAREN.Web.Flow.ApiModels
{
    public class TopicResponse
    {
        [JsonProperty("public")]
        public List<TopicModel> topicsResponse;
    }

    public class TopicModel
    {
        [JsonProperty("_id")]
        public string id;

        [JsonProperty("image")]
        public ImageModel image;

        [JsonProperty("title")]
        public string title;
    }
}
