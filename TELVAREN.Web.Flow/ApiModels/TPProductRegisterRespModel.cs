/*
 * Response model for a registration call, carrying the message and code strings; Newtonsoft
 * ignores null values for both.
 */
using Newtonsoft.Json;
using System;

namespace TELVAREN.Web.Flow.ApiModels
{
    [Serializable]
    public class TPProductRegisterRespModel
    {
        [JsonProperty("message", NullValueHandling = NullValueHandling.Ignore)]
        public string message;
        
        [JsonProperty("code", NullValueHandling = NullValueHandling.Ignore)]
        public string code;
    }
}
