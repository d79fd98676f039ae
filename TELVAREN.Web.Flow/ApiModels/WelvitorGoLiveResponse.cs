/*
 * Shapes for starting and ending a live session. WelvitorGoLiveResponse reads a "data" URL wrapper
 * plus message and success; WelvitorEndLiveResponse keeps only the last two; the teacher and
 * student types bind the identical keys teacherBBBURL, BBBSessionToken and internalMeetingID, so
 * one JSON body fits either.
 */
using Newtonsoft.Json;

namespace TELVAREN.Web.Flow.ApiModels
{
    public class WelvitorGoLiveRespModel
    {
        [JsonProperty("url")]
        public string url;
    }

    public class WelvitorGoLiveResponse
    {
        /// <summary>
        /// NullValueHandling.Ignore makes Newtonsoft skip JSON nulls when reading, leaving the
        /// member's prior value, and omit null members when writing.
        /// </summary>
        [JsonProperty("data", NullValueHandling = NullValueHandling.Ignore)]
        public WelvitorGoLiveRespModel publics;

        [JsonProperty("message", NullValueHandling = NullValueHandling.Ignore)]
        public string message { get; set; }

        /// <summary>
        /// success is typed as string, so a consumer must compare or parse its text rather than
        /// test it as a bool.
        /// </summary>
        [JsonProperty("success", NullValueHandling = NullValueHandling.Ignore)]
        public string success { get; set; }
    }

    public class WelvitorGoLiveTeacherResponse
    {
        [JsonProperty("teacherBBBURL", NullValueHandling = NullValueHandling.Ignore)]
        public string teacherBBBURL { get; set; }

        [JsonProperty("BBBSessionToken", NullValueHandling = NullValueHandling.Ignore)]
        public string BBBSessionToken { get; set; }

        [JsonProperty("internalMeetingID", NullValueHandling = NullValueHandling.Ignore)]
        public string internalMeetingID { get; set; }
    }

    public class WelvitorEndLiveResponse
    {
        [JsonProperty("message", NullValueHandling = NullValueHandling.Ignore)]
        public string message { get; set; }

        [JsonProperty("success", NullValueHandling = NullValueHandling.Ignore)]
        public string success { get; set; }
    }

    public class WelvitorGoLiveStudentResponse
    {
        [JsonProperty("teacherBBBURL", NullValueHandling = NullValueHandling.Ignore)]
        public string teacherBBBURL { get; set; }

        [JsonProperty("BBBSessionToken", NullValueHandling = NullValueHandling.Ignore)]
        public string BBBSessionToken { get; set; }

        [JsonProperty("internalMeetingID", NullValueHandling = NullValueHandling.Ignore)]
        public string internalMeetingID { get; set; }
    }
}
