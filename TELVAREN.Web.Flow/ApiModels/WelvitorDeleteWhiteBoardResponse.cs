/*
 * Reads the whiteboard delete reply: "data" holds a single "msg" text, stored in the messsage
 * field.
 */
using Newtonsoft.Json;

namespace TELVAREN.Web.Flow.ApiModels
{
    public class WelvitorDeleteWhiteBoardRespModel
    {
        [JsonProperty("msg")]
        public string messsage;
    }

    public class WelvitorDeleteWhiteBoardResponse
    {
        [JsonProperty("data")]
        public WelvitorDeleteWhiteBoardRespModel data;
    }
}
