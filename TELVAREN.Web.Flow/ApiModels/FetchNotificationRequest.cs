/*
 * Body for a notification fetch, serialised with the JSON names shown.
 */
using Newtonsoft.Json;

namespace TELVAREN.Web.Flow.ApiModels
{
    public class FetchNotificationRequest
    {
        [JsonProperty("classIds")]
        public string[] classIds;
        [JsonProperty("receiverType")]
        public string receiverType;
    }
}
