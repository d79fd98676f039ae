using Newtonsoft.Json;

namespace TELVAREN.WPF.Controls.JSONParser
{
    /// <summary>
    /// Header of every board item exchanged with the collaboration service
    /// </summary>
    public class ContentBase
    {
        /// <summary>
        /// Reference fields with this setting are left out of the JSON when null instead of being
        /// written as null.
        /// </summary>
        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        public string Type { get; set; }

        [JsonProperty("elementType", NullValueHandling = NullValueHandling.Ignore)]
        public string ElementType { get; set; }

        [JsonProperty("elementId", NullValueHandling = NullValueHandling.Ignore)]
        public string ElementId { get; set; }

        [JsonProperty("pageId", NullValueHandling = NullValueHandling.Ignore)]
        public string PageId { get; set; }

        [JsonProperty("flowId", NullValueHandling = NullValueHandling.Ignore)]
        public string FlowId { get; set; }

        [JsonProperty("classId", NullValueHandling = NullValueHandling.Ignore)]
        public string ClassId { get; set; }

        [JsonProperty("creatorId", NullValueHandling = NullValueHandling.Ignore)]
        public string CreatorId { get; set; }

        [JsonProperty("creatorName", NullValueHandling = NullValueHandling.Ignore)]
        public string CreatorName { get; set; }

        [JsonProperty("groupId", NullValueHandling = NullValueHandling.Ignore)]
        public string GroupId { get; set; }

        [JsonProperty("elementBounds", NullValueHandling = NullValueHandling.Ignore)]
        public Bounds ElementBounds { get; set; }

        [JsonProperty("elementScale", NullValueHandling = NullValueHandling.Ignore)]
        public Scale ElementScale { get; set; }

        /// <summary>
        /// Value-type fields from here on have no null setting and are always written, zero and
        /// false included.
        /// </summary>
        [JsonProperty("elementAngle")]
        public double ElementAngle { get; set; }

        /// <summary>
        /// ElementConverter fills this with DateTime.UtcNow.Ticks: 100-nanosecond steps since year
        /// 1, not Unix milliseconds.
        /// </summary>
        [JsonProperty("timestamp")]
        public long Timestamp { get; set; }

        [JsonProperty("zIndex")]
        public int ZIndex { get; set; }

        [JsonProperty("isLocked")]
        public bool IsLocked { get; set; }

        [JsonProperty("groupingEnabled")]
        public bool GroupingEnabled { get; set; }
    }
}
