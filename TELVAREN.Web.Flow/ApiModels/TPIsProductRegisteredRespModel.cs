/*
 * Response model for the existence check, holding the exists flag that the view model reads.
 */
using Newtonsoft.Json;
using System;

namespace TELVAREN.Web.Flow.ApiModels
{
    [Serializable]
    public class TPIsProductRegisteredRespModel
    {
        [JsonProperty("exists", NullValueHandling = NullValueHandling.Ignore)]
        public bool exists;
    }
}
