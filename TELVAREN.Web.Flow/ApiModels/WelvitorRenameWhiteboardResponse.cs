/*
 * Reads the rename reply: the "data" object carries a "msg" string, bound here to the message
 * field.
 */
using Newtonsoft.Json;

namespace TELVAREN.Web.Flow.ApiModels
{
    public class WelvitorRenameWhiteBoardsRespModel
    {
        [JsonProperty("msg")]
        public string message;
    }

    public class WelvitorRenameWhiteBoardsResponse
    {
        [JsonProperty("data")]
        public WelvitorRenameWhiteBoardsRespModel data;
    }
}
