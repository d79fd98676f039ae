/*
 * Maps the JSON fields x and y onto two doubles using Newtonsoft.Json.
 */
namespace TELVAREN.WPF.Controls.JSONParser
{
    public class Scale
    {
        [Newtonsoft.Json.JsonProperty("x")]
        public double X { get; set; }

        [Newtonsoft.Json.JsonProperty("y")]
        public double Y { get; set; }
    }
}
