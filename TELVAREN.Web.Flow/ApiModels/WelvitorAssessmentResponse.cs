/*
 * An assessment reply whose data holds a url; success is read as a string, not a bool.
 */
using Newtonsoft.Json;

namespace TELVAREN.Web.Flow.ApiModels
{
    public class WelvitorAssessmentRespModel
    {
        [JsonProperty("url")] public string url;
    }

    public class WelvitorAssessmentResponse
    {
        [JsonProperty("success")] public string success;

        [JsonProperty("data")] public WelvitorAssessmentRespModel data;       
    }
}
