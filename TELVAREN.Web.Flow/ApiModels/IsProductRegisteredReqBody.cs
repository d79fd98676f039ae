/*
 * Request body for the product existence check: it sends the preset GET and deviceExist values
 * with the caller's product serial and hardware id.
 */
using Newtonsoft.Json;

namespace TELVAREN.Web.Flow.ApiModels
{
    public class IsProductRegisteredReqBody
    {
        [JsonProperty("type")]
        public string type = "GET";

        [JsonProperty("operation")]
        public string operation = "deviceExist";

        [JsonProperty("productSerial")]
        public string productSerial;

        [JsonProperty("hardwareId")]
        public string hardwareId;
    }
}
