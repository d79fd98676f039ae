/*
 * JSON payload for a batch transform of elements in a class flow: element ids with end positions,
 * end scales and angles. Also small EventArgs wrappers that hand each kind of change payload to
 * event handlers: manipulation, media change, page change, page add and item removal. Each wrapper
 * stores the object given to its constructor and exposes it through a settable property.
 */
using Newtonsoft.Json;
using System;

namespace TELVAREN.WPF.Controls.JSONParser
{
    [JsonObject]
    public class ManipulationElements
    {
        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        public string Type { get; set; }

        [JsonProperty("flowId", NullValueHandling = NullValueHandling.Ignore)]
        public string FlowId { get; set; }

        [JsonProperty("classId", NullValueHandling = NullValueHandling.Ignore)]
        public string ClassId { get; set; }

        /// <summary>
        /// The id, bounds, scale and angle arrays are separate properties, and nothing in this
        /// class checks that their lengths match.
        /// </summary>
        [JsonProperty("elementIds", NullValueHandling = NullValueHandling.Ignore)]
        public string[] ElementIds { get; set; }

        [JsonProperty("endBounds", NullValueHandling = NullValueHandling.Ignore)]
        public ElementBounds[] ElementBounds { get; set; }

        [JsonProperty("endScales", NullValueHandling = NullValueHandling.Ignore)]
        public Scale[] ElementScales { get; set; }

        [JsonProperty("angles", NullValueHandling = NullValueHandling.Ignore)]
        public double[] ElementAngles { get; set; }
    }

    /// <summary>
    /// Plain x/y pair read from each endBounds entry; both values default to 0 when absent from the
    /// JSON.
    /// </summary>
    public class ElementBounds
    {
        [JsonProperty("x")]
        public double X { get; set; }

        [JsonProperty("y")]
        public double Y { get; set; }
    }

    public class ManipulationElementsEventArgs : EventArgs
    {
        public ManipulationElements ModiedElements { get; set; }

        public ManipulationElementsEventArgs(ManipulationElements manipulationElements)
        {
            ModiedElements = manipulationElements;
        }
    }

    public class MediaChangedElementsEventArgs : EventArgs
    {
        public MediaChangedElements ModifiedElement { get; set; }

        public MediaChangedElementsEventArgs(MediaChangedElements modifedElement)
        {
            ModifiedElement = modifedElement;
        }
    }

    public class PageChangedElementsEventArgs : EventArgs
    {
        public PageManipulationElements PageElement { get; set; }

        public PageChangedElementsEventArgs(PageManipulationElements pageElement)
        {
            PageElement = pageElement;
        }
    }

    /// <summary>
    /// Carries PageAddingElements, which extends the page change payload with an insert index.
    /// </summary>
    public class PageAddingElementsEventArgs : EventArgs
    {
        public PageAddingElements PageElement { get; set; }

        public PageAddingElementsEventArgs(PageAddingElements pageElement)
        {
            PageElement = pageElement;
        }
    }

    public class ItemRemoveElementsEventArgs : EventArgs
    {
        public ItemRemoveElements RemoveElement { get; set; }

        public ItemRemoveElementsEventArgs(ItemRemoveElements remElement)
        {
            RemoveElement = remElement;
        }
    }
}
