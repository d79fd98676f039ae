/*
 * Reads a sign-up reply whose "data" object holds a message, a registration link and a license
 * key, all kept as strings.
 */
using Newtonsoft.Json;

namespace TELVAREN.Web.Flow.ApiModels
{
    public class WelvitorSignUpRespModel
    {
        [JsonProperty("message")]
        public string message;

        [JsonProperty("registerLink")]
        public string registerLink;

        [JsonProperty("licenseKey")]
        public string licenseKey;
    }

    public class WelvitorSignUpResponse
    {
        [JsonProperty("data")]
        public WelvitorSignUpRespModel data;
    }
}
