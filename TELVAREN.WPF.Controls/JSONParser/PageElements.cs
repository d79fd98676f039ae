/*
 * JSON payloads for page changes in a flow: which page changed and the resulting page list, plus
 * an index when a page is added.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace TELVAREN.WPF.Controls.JSONParser
{
    [JsonObject]
    public class PageManipulationElements
    {
        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        public string Type { get; set; }


        [JsonProperty("flowId", NullValueHandling = NullValueHandling.Ignore)]
        public string FlowId { get; set; }


        [JsonProperty("classId", NullValueHandling = NullValueHandling.Ignore)]
        public string ClassId { get; set; }


        /// <summary>
        /// Unlike the fields above, a null page id or page collection is written out as null when
        /// serialized.
        /// </summary>
        [JsonProperty("pageId")]
        public string PageId { get; set; }

        [JsonProperty("pageCollection")]
        public string[] PageCollection { get; set; }
    }

    [JsonObject]
    public class PageAddingElements : PageManipulationElements
    {
        [JsonProperty("index")]
        public int Index { get; set; }
    }
}
