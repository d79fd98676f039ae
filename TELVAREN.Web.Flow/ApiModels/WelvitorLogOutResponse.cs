/*
 * Reads the logout reply, whose "data" object carries one message string into the publics field.
 */
using Newtonsoft.Json;

namespace TELVAREN.Web.Flow.ApiModels
{
    public class WelvitorLogOutRespModel
    {
        [JsonProperty("message")]
        public string message;
    }

    public class WelvitorLogOutResponse
    {
        [JsonProperty("data")]
        public WelvitorLogOutRespModel publics;
    }
}
