/*
 * Fill settings for a drawn shape, read from JSON; opacity is a whole number here.
 */
using Newtonsoft.Json;

namespace TELVAREN.WPF.Controls.JSONParser
{
    public class Fill
    {
        [JsonProperty("filled")]
        public bool Filled { get; set; }

        [JsonProperty("color")]
        public string Color { get; set; }

        [JsonProperty("opacity")]
        public long Opacity { get; set; }
    }
}
