// To parse this JSON data, add NuGet 'Newtonsoft.Json' then do:
//
//    using TELVAREN.WPF.Controls.EclsModels;
//
//    var headerJSON = HeaderJSON.FromJson(jsonString);
namespace TELVAREN.WPF.Controls.EclsModels
{
    using System;
    using System.Collections.Generic;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    public partial class HeaderJSON
    {
        /// <summary>
        /// Each JsonProperty attribute maps a JSON key to the property below it. FromJson and
        /// ToJson both use Converter.Settings.
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("items")]
        public List<Item> Items { get; set; }

        [JsonProperty("selPageId")]
        public string SelectedPageId { get; set; }

        /// <summary>
        /// Page ids as 64-bit integers, so JSON values must be whole numbers.
        /// </summary>
        [JsonProperty("pageCollection")]
        public long[] PageCollection { get; set; }

        /// <summary>
        /// Deserializes a whole header, including its items, bounds and scales, using the shared
        /// settings.
        /// </summary>
        public static HeaderJSON FromJson(string json) => JsonConvert.DeserializeObject<HeaderJSON>(json, TELVAREN.WPF.Controls.EclsModels.Converter.Settings);
    }

    public partial class Item
    {
        [JsonProperty("bounds")]
        public Bounds Bounds { get; set; }

        [JsonProperty("angle")]
        public double Angle { get; set; }

        [JsonProperty("scale")]
        public Scale Scale { get; set; }

        /// <summary>
        /// Must hold a GUID string, or deserialization throws.
        /// </summary>
        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// A 64-bit numeric page id, the same type as the PageCollection entries.
        /// </summary>
        [JsonProperty("pageId")]
        public long PageId { get; set; }

        [JsonProperty("stroke")]
        public string Stroke { get; set; }

        [JsonProperty("elementSize")]
        public long ElementSize { get; set; }

        [JsonProperty("elementColor")]
        public string ElementColor { get; set; }

        [JsonProperty("local")]
        public string Local { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }
    }

    public partial class Bounds
    {
        /// <summary>
        /// Size and position as doubles, so fractional values are kept.
        /// </summary>
        [JsonProperty("width")]
        public double Width { get; set; }

        [JsonProperty("height")]
        public double Height { get; set; }

        [JsonProperty("x")]
        public double X { get; set; }

        [JsonProperty("y")]
        public double Y { get; set; }
    }

    public partial class Scale
    {
        [JsonProperty("x")]
        public double X { get; set; }

        [JsonProperty("y")]
        public double Y { get; set; }
    }

    public static partial class Serialize
    {
        /// <summary>
        /// Extension method that serializes with the same settings as FromJson, so reading and
        /// writing follow one set of rules.
        /// </summary>
        public static string ToJson(this HeaderJSON self) => JsonConvert.SerializeObject(self, TELVAREN.WPF.Controls.EclsModels.Converter.Settings);
    }

    internal static class Converter
    {
        /// <summary>
        /// Ignore means metadata keys such as "$type" get no special treatment.
        /// DateParseHandling.None leaves date-like strings as plain strings. The converter treats a
        /// DateTime without a zone as UTC.
        /// </summary>
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            Converters =
            {
                new IsoDateTimeConverter { DateTimeStyles = System.Globalization.DateTimeStyles.AssumeUniversal }
            },
        };
    }
}
