/*
 * A reply to sending a conference link that carries only a message.
 */
using Newtonsoft.Json;

namespace TELVAREN.Web.Flow.ApiModels
{
    public class WelvitorSendConfLinkResponse
    {
        [JsonProperty("message")]
        public string message;
    }
}
