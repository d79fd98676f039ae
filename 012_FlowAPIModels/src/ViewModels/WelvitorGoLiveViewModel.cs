using Refit;
using System;
using System.Collections.Generic;
using System.Net.Http;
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
                if (instance == null)
                    instance = new WelvitorGoLiveViewModel();
                return instance;
            }
        }

        private ApiInterface ApiInterface { get; set; }

        private WelvitorGoLiveViewModel()
        {
            HttpClient client = new HttpClient(new HttpLoggingHandler())
            {
                BaseAddress = new Uri(UrlUtils.welvitorLogin_URL),
            };
            ApiInterface = RestService.For<ApiInterface>(client, new RefitSettings(new NewtonsoftJsonContentSerializer()));
        }

        public async Task<ExtendedAPIResponse> GetLiveSessionSummary(string sessionId, string accessToken)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            return await Call(() => ApiInterface.welvitorGetLiveSessionSummary(sessionId, accessToken));
        }

        public async Task<ExtendedAPIResponse> EndMeeting(string flowId, string accessToken)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            return await Call(() => ApiInterface.welvitorEndLiveMeeting(new LiveMeetingRequest() { FlowID = flowId }, accessToken));
        }

        public async Task<ExtendedAPIResponse> StartMeeting(string flowId, string liveType, string name, string accessToken)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            return await Call(() => ApiInterface.welvitorStartLiveMeeting(new LiveMeetingRequest()
            {
                FlowID = flowId,
                ClassName = name,
                ConferenceType = liveType
            }, accessToken));
        }

        public async Task<ExtendedAPIResponse> GetLiveRoom(string flowId, string accessToken)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            return await Call(() => ApiInterface.welvitorGetLiveRoom(flowId, accessToken));
        }

        public async Task<ExtendedAPIResponse> UpdateLiveRoom(List<LiveRoomAttendee> attendees, string flowId, string accessToken)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            return await Call(() => ApiInterface.welvitorUpdateLiveRoom(new LiveRoomUpdateRequest()
            {
                flowID = flowId,
                attendees = attendees
            }, accessToken));
        }

        public async Task<ExtendedAPIResponse> CreateLiveRoom(List<LiveRoomAttendee> attendees, string flowId, string instituteId, string name, string accessToken)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            return await Call(() => ApiInterface.welvitorCreateLiveRoom(new LiveRoomCreateRequest()
            {
                name = name,
                instituteID = instituteId,
                flowID = flowId,
                attendees = attendees
            }, accessToken));
        }

        private static async Task<ExtendedAPIResponse> Call<T>(Func<Task<ApiResponse<T>>> request)
        {
            ExtendedAPIResponse extendedAPI = new ExtendedAPIResponse();
            try
            {
                extendedAPI = Helper.ProcessResponse(await request());
            }
            catch (Exception e) when (e is ApiException || e != null)
            {
                extendedAPI.IsSuccessStatusCode = false;
                extendedAPI.Error = Helper.ProcessException(e);
            }
            return extendedAPI;
        }
    }
}
