/*
 * Plain Newtonsoft.Json models for a recognition service's replies: a recognized-text result
 * breaks down into words, each word into positioned items with a bounding box, and two small
 * classes carry permission and status flags. Every field is public and bound to an exact JSON key,
 * so a key that is absent from the reply leaves its field at the default value.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TELVAREN.Web.Flow.ApiModels
{
    public class CloudTextRecoModel
    {
        [JsonProperty("id")] public string id;

        [JsonProperty("label")] public string label;

        [JsonProperty("type")] public string type;

        [JsonProperty("version")] public string version;

        [JsonProperty("words")] public List<Word> words;
    }

    public class Word
    {
        [JsonProperty("candidates")] public List<string> candidates;

        [JsonProperty("items")] public List<Itemss> items;

        [JsonProperty("label")] public string label;
    }

    public class Itemss
    {
        [JsonProperty("baseline")] public double baseline;

        /// <summary>
        /// The JSON key contains hyphens, so only this attribute binds it to the field;
        /// left-side-bearing and x-height below work the same way.
        /// </summary>
        [JsonProperty("bounding-box")] public BoundingBoxes boundingBox;

        [JsonProperty("id")] public string id;

        [JsonProperty("label")] public string label;

        [JsonProperty("left-side-bearing")] public double leftSideBearing;

        [JsonProperty("timestamp")] public string timestamp;

        [JsonProperty("type")] public string type;

        [JsonProperty("x-height")] public double xHeight;
    }

    public class BoundingBoxes
    {
        [JsonProperty("height")] public double height;

        [JsonProperty("width")] public double width;

        [JsonProperty("x")] public double x;

        [JsonProperty("y")] public double y;
    }

    public class CloudRecoCheck
    {
        [JsonProperty("allowed")] public bool allowed;

        [JsonProperty("success")] public bool success;
    }


    public class CloudRecoStatus
    {
        [JsonProperty("success")] public bool success;
    }

    public class CloudMathRecoResponse
    {
    }
}
