/*
 * Thumbnail image reference read from JSON: its URL and its width and height as whole numbers.
 */
using Newtonsoft.Json;

namespace TELVAREN.WPF.Controls.JSONParser
{
    public class Thumbnail
    {
        [JsonProperty("url")]
        public string Url { get; set; }

        [JsonProperty("width")]
        public long Width { get; set; }

        [JsonProperty("height")]
        public long Height { get; set; }
    }

}
