/*
 * A token reply envelope in which the token itself sits one level down in data.token, beside
 * message, status and a numeric statusCode.
 */
using Newtonsoft.Json;

namespace TELVAREN.Web.Flow.ApiModels
{
    public class TokenData
    {
        [JsonProperty("token")] public string token;
    }

    public class TokenResponse
    {
        [JsonProperty("data")] public TokenData data;

        [JsonProperty("message")] public string message;

        [JsonProperty("status")] public string status;

        [JsonProperty("statusCode")] public int statusCode;
    }
}
