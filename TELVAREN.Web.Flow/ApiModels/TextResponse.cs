/*
 * Deserializes the "public" array of a reply into a string list.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TELVAREN.Web.Flow.ApiModels
{
    public class TextResponse
    {
        [JsonProperty("public")]
        public List<string> texts;
    }
}
