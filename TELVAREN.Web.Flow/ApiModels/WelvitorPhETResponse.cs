/*
 * A tool-list reply for one subject: tools holds Widget entries, each with a name, thumbnail and
 * link, beside the record's _id and numeric __v.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TELVAREN.Web.Flow.ApiModels
{
    public class Widget
    {
        [JsonProperty("toolName")] public string toolName;
        [JsonProperty("toolThumbnail")] public string toolThumbnail;
        [JsonProperty("toolLink")] public string toolLink;

    }

    public class WelvitorPhETResponse
    {
        [JsonProperty("tools")] public List<Widget> tools;

        [JsonProperty("_id")] public string _id;

        [JsonProperty("subject")] public string subject;

        [JsonProperty("__v")] public long __v;
    }
}
