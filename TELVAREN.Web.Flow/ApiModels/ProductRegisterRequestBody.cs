/*
 * Request body for registering a product, holding the owner's contact details and the product's
 * serial and hardware id. Newtonsoft serializes it under the JsonProperty names.
 */
using Newtonsoft.Json;

namespace TELVAREN.Web.Flow.ApiModels
{
    public class ProductRegisterRequestBody
    {
        [JsonProperty("emailId")]
        public string emailId;

        /// <summary>
        /// type and operation come preset to POST and register, so callers only fill in the owner
        /// and product fields.
        /// </summary>
        [JsonProperty("type")]
        public string type = "POST";

        [JsonProperty("operation")]
        public string operation = "register";

        [JsonProperty("productSerial")]
        public string productSerial;

        [JsonProperty("company")]
        public string company;
        
        [JsonProperty("phoneNumber")]
        public string phoneNumber;

        [JsonProperty("city")]
        public string city;
        
        [JsonProperty("state")]
        public string state;

        [JsonProperty("name")]
        public string name;
        
        [JsonProperty("country")]
        public string country;
        
        [JsonProperty("hardwareId")]
        public string hardwareId;
    }
}
