/*
 * A whiteboard reply nested as data.flowitem. The item keeps page ids, the selected page, a class
 * key and per-page backgrounds, while its items stay a raw JArray rather than typed objects.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace TELVAREN.Web.Flow.ApiModels
{
    public class WelvitorWhiteBoardFlowItem
    {
        [JsonProperty("name")] public string name;

        [JsonProperty("createdBy")] public string createdBy;

        /// <summary>
        /// Kept as raw JSON, so the shape of each element is decided where it is read.
        /// </summary>
        [JsonProperty("items")] public JArray items;

        [JsonProperty("pageCollection")] public List<string> pageCollection;

        [JsonProperty("selectedPageId")] public string selectedPageId;

        [JsonProperty("classKey")]public string classKey;

        [JsonProperty("backgroundCollection")] public List<PageBackground> pageBgCollection;
    }

    public class PageBackground
    {
        [JsonProperty("pageId")] public string pageId;
        [JsonProperty("type")] public string bgType;
        [JsonProperty("url")] public string bgUrl;
        [JsonProperty("metadata")] public MetaData metdata;
    }

    /// <summary>
    /// This class has no JsonProperty attributes, so when serialized its keys are the member names
    /// BgPages and selectedPageId.
    /// </summary>
    public class BackgroundCollection
    {
        public List<PageBackground> BgPages { get; set; }
        public string selectedPageId { get; set; }
    }

    public class WelvitorWhiteBoardContentsRespModel
    {
        [JsonProperty("flowitem")] public WelvitorWhiteBoardFlowItem flowitem;
    }

    public class WelvitorWhiteBoardContentsResponse
    {
        [JsonProperty("data")] public WelvitorWhiteBoardContentsRespModel data;
    }
}
