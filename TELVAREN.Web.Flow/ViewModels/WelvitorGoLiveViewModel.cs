/*
 * Manages live meetings and live rooms through one lazily created instance. Each method logs its
 * name, builds the request body from its arguments and passes the caller's access token. The
 * request goes through ApiCall.Run, so failures come back as an ExtendedAPIResponse with
 * IsSuccessStatusCode false and not as exceptions.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using log4net;
using TELVAREN.Web.Flow.ApiModels;
using TELVAREN.Web.Flow.ApiUtils;

namespace TELVAREN.Web.Flow.ViewModels
{
    public class WelvitorGoLiveViewModel
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(WelvitorGoLiveViewModel));

        private static WelvitorGoLiveViewModel instance = null;
        public static WelvitorGoLiveViewModel Instance
        {
            get
            {
                // The instance is created on the first read of Instance and reused afterwards.
                if (instance == null)
                    instance = new WelvitorGoLiveViewModel();
                return instance;
            }
        }

        /// <summary>
        /// This is the same base address as the login calls. It is read once, when the instance is
        /// created.
        /// </summary>
        private ApiInterface ApiInterface = ApiCall.For(UrlUtils.welvitorLogin_URL);

        private WelvitorGoLiveViewModel()
        {
        }

        public async Task<ExtendedAPIResponse> GetLiveSessionSummary(string sessionId, string accessToken)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            return await ApiCall.Run(() => ApiInterface.welvitorGetLiveSessionSummary(sessionId, accessToken));
        }

        public async Task<ExtendedAPIResponse> EndMeeting(string flowId, string accessToken)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            // Ending a meeting sends only the flow ID. The name and conference type are left
            // unset.
            return await ApiCall.Run(() => ApiInterface.welvitorEndLiveMeeting(new LiveMeetingRequest() { FlowID = flowId }, accessToken));
        }

        public async Task<ExtendedAPIResponse> StartMeeting(string flowId, string liveType, string name, string accessToken)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            // The name argument goes into ClassName and liveType goes into ConferenceType.
            return await ApiCall.Run(() => ApiInterface.welvitorStartLiveMeeting(new LiveMeetingRequest()
            {
                FlowID = flowId,
                ClassName = name,
                ConferenceType = liveType
            }, accessToken));
        }

        public async Task<ExtendedAPIResponse> GetLiveRoom(string flowId, string accessToken)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            return await ApiCall.Run(() => ApiInterface.welvitorGetLiveRoom(flowId, accessToken));
        }

        public async Task<ExtendedAPIResponse> UpdateLiveRoom(List<LiveRoomAttendee> attendees, string flowId, string accessToken)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            // The update request carries only the flow ID and the attendee list passed in.
            return await ApiCall.Run(() => ApiInterface.welvitorUpdateLiveRoom(new LiveRoomUpdateRequest()
            {
                flowID = flowId,
                attendees = attendees
            }, accessToken));
        }

        public async Task<ExtendedAPIResponse> CreateLiveRoom(List<LiveRoomAttendee> attendees, string flowId, string instituteId, string name, string accessToken)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            // Creating a room also needs the institute ID, which the update call does not send.
            return await ApiCall.Run(() => ApiInterface.welvitorCreateLiveRoom(new LiveRoomCreateRequest()
            {
                name = name,
                instituteID = instituteId,
                flowID = flowId,
                attendees = attendees
            }, accessToken));
        }
    }
}
