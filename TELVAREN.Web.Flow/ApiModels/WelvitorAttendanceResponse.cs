/*
 * An attendance reply that carries only a message, nested under the data key.
 */
using Newtonsoft.Json;

namespace TELVAREN.Web.Flow.ApiModels
{
    public class WelvitorAttendanceModel
    {
        [JsonProperty("message")] public string message;
    }

    public class WelvitorAttendanceResponse
    {
        [JsonProperty("data")] public WelvitorAttendanceModel data;
    }
}
