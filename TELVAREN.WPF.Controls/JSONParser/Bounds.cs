namespace TELVAREN.WPF.Controls.JSONParser
{
    /// <summary>
    /// Item position and size, serialized under lowercase JSON names x, y, width and height.
    /// </summary>
    public class Bounds
    {
        [Newtonsoft.Json.JsonProperty("x")]
        public double X { get; set; }

        [Newtonsoft.Json.JsonProperty("y")]
        public double Y { get; set; }

        [Newtonsoft.Json.JsonProperty("width")]
        public double Width { get; set; }

        [Newtonsoft.Json.JsonProperty("height")]
        public double Height { get; set; }
    }
}
