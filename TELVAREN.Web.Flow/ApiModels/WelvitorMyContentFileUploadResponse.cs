/*
 * An upload reply that carries a message and an id.
 */
using Newtonsoft.Json;

namespace TELVAREN.Web.Flow.ApiModels
{
    public class WelvitorMyContentFileUploadResponse
    {
        [JsonProperty("message")] public string message;

        [JsonProperty("id")] public string id;

    }
}
