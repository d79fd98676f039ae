/*
 * Wraps login, live session, license, class, whiteboard and content-file endpoints in static async
 * methods over one shared Refit client. changeHttpClient picks the host and rebuilds that client.
 * The static constructor calls it with false, and every method then uses whichever host was chosen
 * last. Each method logs its name, makes one call and maps the Refit response with
 * Helper.ProcessResponse. Exceptions from the call come back as a failed ExtendedAPIResponse that
 * carries Helper.ProcessException text, so callers check IsSuccessStatusCode rather than catching.
 */
using Refit;
using System;
using System.Net.Http;
using System.Reflection;

using System.Threading.Tasks;
using log4net;
using TELVAREN.Web.Flow.ApiModels;
using TELVAREN.Web.Flow.ApiUtils;

namespace TELVAREN.Web.Flow.ViewModels
{
    public class WelvitorLoginViewModel
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(WelvitorLoginViewModel));

        /// <summary>
        /// The static constructor and changeHttpClient both reassign this, so every method below
        /// talks to the host chosen by the most recent switch.
        /// </summary>
        public static ApiInterface ApiInterface { get; set; } = null;
        public static string AccessToken { get; set; } = string.Empty;
        public static HttpClient HttpClient { get; set; } = null;

        /// <summary>
        /// The class starts out pointed at the login URL; the academy host is used only after
        /// changeHttpClient(true).
        /// </summary>
        static WelvitorLoginViewModel()
        {
            changeHttpClient(false);
        }

        /// <summary>
        /// Switches every method in this class to one host. For example, after
        /// changeHttpClient(true), validateUserLogin posts to baseCalraroAcademyUrl until
        /// changeHttpClient(false) is called.
        /// </summary>
        public static void changeHttpClient(bool isDefaultLogin)
        {
            if (isDefaultLogin)
            {
                HttpClient = new HttpClient(new HttpLoggingHandler())
                {
                    BaseAddress = new Uri(UrlUtils.baseCalraroAcademyUrl),
                };
            }
            else
            {
                HttpClient = new HttpClient(new HttpLoggingHandler())
                {
                    BaseAddress = new Uri(UrlUtils.welvitorLogin_URL),
                };
            }
            
            // The Refit client is bound to the HttpClient passed in here, so it has to be rebuilt;
            // replacing only HttpClient would leave calls on the old host.
            ApiInterface = RestService.For<ApiInterface>(HttpClient, new RefitSettings(new NewtonsoftJsonContentSerializer()));
            return;

        }
        /// <summary>
        /// Posts the credentials and role in one request. The outcome, success or failure, always
        /// comes back in the returned object.
        /// </summary>
        public static async Task<ExtendedAPIResponse> validateUserLogin(string email, string password, string userrole)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            ExtendedAPIResponse extendedAPI = new ExtendedAPIResponse();
            try
            {
                ApiResponse<WelvitorLoginResponse> res = await ApiInterface.welvitorLoginUser(new WelvitorLoginRequest()
                {
                    email = email,  
                    password = password,
                    role = userrole
                });
                // ProcessResponse builds a new object, which replaces the empty one made above.
                extendedAPI = Helper.ProcessResponse(res);
                return extendedAPI;
            }
            catch (Exception e) when (e is ApiException || e != null)
            {
                // This is still the object created before try, so StatusCode is 0 and Content is
                // null; only the flag and the error text are set.
                extendedAPI.IsSuccessStatusCode = false;
                extendedAPI.Error = Helper.ProcessException(e);
                return extendedAPI;
            }
        }

        /// <summary>
        /// Uses the same request type as validateUserLogin but a separate endpoint and response
        /// type. The caller chooses the host through changeHttpClient beforehand.
        /// </summary>
        public static async Task<ExtendedAPIResponse> validateDefaultUserLogin(string email, string password)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            ExtendedAPIResponse extendedAPI = new ExtendedAPIResponse();
            try
            {
                // The role is sent as an empty string rather than left null, because the shared
                // request type carries a role field.
                ApiResponse<WelvitorDefaultLoginResponse> res = await ApiInterface.welvitorDefaultUserLogin(new WelvitorLoginRequest()
                {
                    email = email,
                    password = password,
                    role = ""
                });
                extendedAPI = Helper.ProcessResponse(res);
                return extendedAPI;
            }
            catch (Exception e) when (e is ApiException || e != null)
            {
                extendedAPI.IsSuccessStatusCode = false;
                extendedAPI.Error = Helper.ProcessException(e);
                return extendedAPI;
            }
        }

        /// <summary>
        /// The token comes from the argument, not from the static AccessToken property, so the
        /// caller decides which session ends.
        /// </summary>
        public static async Task<ExtendedAPIResponse> logOutCurrentUser(string accessToken)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            ExtendedAPIResponse extendedAPI = new ExtendedAPIResponse();
            try
            {
                ApiResponse<WelvitorLogOutResponse> res = await ApiInterface.welvitorLogOutUser(accessToken);
                extendedAPI = Helper.ProcessResponse(res);
                return extendedAPI;
            }
            catch (Exception e) when (e is ApiException || e != null)
            {
                extendedAPI.IsSuccessStatusCode = false;
                extendedAPI.Error = Helper.ProcessException(e);
                return extendedAPI;
            }
        }


        /// <summary>
        /// Only the email comes from the caller; the client type and source are fixed to the
        /// Windows values written below.
        /// </summary>
        public static async Task<ExtendedAPIResponse> doUserSignUp(string email)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            ExtendedAPIResponse extendedAPI = new ExtendedAPIResponse();
            try
            {
                ApiResponse<WelvitorSignUpResponse> res = await ApiInterface.welvitorSignUpUser(new WelvitorSignUpRequest()
                {
                    email = email,
                    clientType = "windows",
                    clientSource = "Windows"
                });
                extendedAPI = Helper.ProcessResponse(res);
                return extendedAPI;
            }
            catch (Exception e) when (e is ApiException || e != null)
            {
                extendedAPI.IsSuccessStatusCode = false;
                extendedAPI.Error = Helper.ProcessException(e);
                return extendedAPI;
            }
        }

        /// <summary>
        /// Unlike most methods here, it returns once after try/catch, but the outcome is the same:
        /// either the mapped response or a failed result with error text.
        /// </summary>
        public static async Task<ExtendedAPIResponse> getGoLiveUrlFromServer(string flowid, string accessToken)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            ExtendedAPIResponse extendedAPIResponse = new ExtendedAPIResponse();
            try
            {
                // The access token goes last, after the flow id, matching the order of the
                // interface method.
                ApiResponse<WelvitorGoLiveResponse> r = await ApiInterface.welvitorGetGoLiveUrl(flowid, accessToken);
                extendedAPIResponse = Helper.ProcessResponse(r);
            }
            catch (Exception e) when (e is ApiException || e != null)
            {
                extendedAPIResponse.IsSuccessStatusCode = false;
                extendedAPIResponse.Error = Helper.ProcessException(e);

            }
            return extendedAPIResponse;
        }

        /// <summary>
        /// No access token is passed; the flow id, the kneuraid value and liveType are forwarded in
        /// that order.
        /// </summary>
        public static async Task<ExtendedAPIResponse> getGoLiveTeacherUrl(string flowid, string kneuraid, string liveType)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            ExtendedAPIResponse extendedAPIResponse = new ExtendedAPIResponse();
            try
            {
                ApiResponse<WelvitorGoLiveTeacherResponse> r = await ApiInterface.welvitorGetGoLiveTeacherUrl(flowid, kneuraid, liveType);
                extendedAPIResponse = Helper.ProcessResponse(r);
            }
            catch (Exception e) when (e is ApiException || e != null)
            {
                extendedAPIResponse.IsSuccessStatusCode = false;
                extendedAPIResponse.Error = Helper.ProcessException(e);
            }
            return extendedAPIResponse;
        }

        /// <summary>
        /// The arguments arrive as token, flow, kneuraid but are forwarded as flow, kneuraid,
        /// token. Keep that mapping if either signature changes.
        /// </summary>
        public static async Task<ExtendedAPIResponse> endGoLiveMeeting(string accessToken, string flowid, string kneuraid)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            ExtendedAPIResponse extendedAPI = new ExtendedAPIResponse();
            try
            {
                // The body is requested as raw HttpContent rather than a typed model, and it is
                // handed to ProcessResponse like the typed responses.
                ApiResponse<HttpContent> res = await ApiInterface.welvitorEndGoLiveMeeting(flowid, kneuraid, accessToken);
                extendedAPI = Helper.ProcessResponse(res);
                return extendedAPI;
            }

            catch (Exception e) when (e is ApiException || e != null)
            {
                extendedAPI.IsSuccessStatusCode = false;
                extendedAPI.Error = Helper.ProcessException(e);
                return extendedAPI;
            }
        }

        /// <summary>
        /// Mirrors getGoLiveTeacherUrl, with the same three forwarded values and no token, but
        /// calls the student endpoint.
        /// </summary>
        public static async Task<ExtendedAPIResponse> getGoLiveStudentUrl(string flowid,string kneuraid,string liveType)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            ExtendedAPIResponse extendedAPIResponse = new ExtendedAPIResponse();
            try
            {
                ApiResponse<WelvitorGoLiveStudentResponse> r = await ApiInterface.welvitorGetGoLiveStudentUrl(flowid,kneuraid,liveType);
                extendedAPIResponse = Helper.ProcessResponse(r);
            }
            catch (Exception e) when (e is ApiException || e != null)
            {
                extendedAPIResponse.IsSuccessStatusCode = false;
                extendedAPIResponse.Error = Helper.ProcessException(e);
            }
            return extendedAPIResponse;
        }

        /// <summary>
        /// The parameters are swapped on the way out: institutionId goes first and the token
        /// second.
        /// </summary>
        public static async Task<ExtendedAPIResponse> getUserFeatureLicense(string accessToken, string institutionId)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            ExtendedAPIResponse extendedAPI = new ExtendedAPIResponse();
            try
            {
                ApiResponse<UserFeatureLicenseResp> res = await ApiInterface.welvitorGetFeatureLicense(institutionId, accessToken);
                extendedAPI = Helper.ProcessResponse(res);
                return extendedAPI;
            }
            catch (Exception e) when (e is ApiException || e != null)
            {
                extendedAPI.IsSuccessStatusCode = false;
                extendedAPI.Error = Helper.ProcessException(e);
                return extendedAPI;
            }

        }

        /// <summary>
        /// The caller's increment request is forwarded without changes; this method adds only the
        /// token and the error mapping.
        /// </summary>
        public static async Task<ExtendedAPIResponse> IncrementFeatureLicense(FeatureIncrementRequest incRequest, string accessToken)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            ExtendedAPIResponse extendedAPI = new ExtendedAPIResponse();
            try
            {
                ApiResponse<UserFeatLicIncrementResp> res = await ApiInterface.welvitorIncrementFeatureLicense(incRequest, accessToken);
                extendedAPI = Helper.ProcessResponse(res);
                return extendedAPI;
            }
            catch (Exception e) when (e is ApiException || e != null)
            {
                extendedAPI.IsSuccessStatusCode = false;
                extendedAPI.Error = Helper.ProcessException(e);
                return extendedAPI;
            }

        }

        /// <summary>
        /// Class lookup is fixed to the "instructor" role, so only userId and institutionId vary
        /// from call to call.
        /// </summary>
        public static async Task<ExtendedAPIResponse> getUserClasses(
            string accessToken, string userId, string institutionId)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            ExtendedAPIResponse extendedAPI = new ExtendedAPIResponse();
            try
            {
                // The token is the first argument here, unlike most calls in this class, where it
                // comes last.
                ApiResponse<WelvitorUserClassesResponse> res = await ApiInterface.welvitorGetUserClasses(accessToken,"instructor",userId,institutionId);
                extendedAPI = Helper.ProcessResponse(res);
                return extendedAPI;
            }
            catch (Exception e) when (e is ApiException || e != null)
            {
                extendedAPI.IsSuccessStatusCode = false;
                extendedAPI.Error = Helper.ProcessException(e);
                return extendedAPI;
            }
        }


        /// <summary>
        /// welvitorId goes first and the token second, the reverse of this method's own parameter
        /// order.
        /// </summary>
        public static async Task<ExtendedAPIResponse> getUserStudents(
            string accessToken, string welvitorId)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            ExtendedAPIResponse extendedAPI = new ExtendedAPIResponse();
            try
            {
                ApiResponse<WelvitorStudentResponse> res = await ApiInterface.welvitorGetStudents(welvitorId, accessToken);
                extendedAPI = Helper.ProcessResponse(res);
                return extendedAPI;
            }
            catch (Exception e) when (e is ApiException || e != null)
            {
                extendedAPI.IsSuccessStatusCode = false;
                extendedAPI.Error = Helper.ProcessException(e);
                return extendedAPI;
            }
        }

        /// <summary>
        /// The attendance request is forwarded whole; its contents are not checked here.
        /// </summary>
        public static async Task<ExtendedAPIResponse> postStudentAttendance(string accessToken,
            WelvitorAttendanceRequest attendanceRequest)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            ExtendedAPIResponse extendedAPI = new ExtendedAPIResponse();
            try
            {
                ApiResponse<WelvitorAttendanceResponse> res = await 
                    ApiInterface.welvitorStudentAttendance(attendanceRequest, accessToken);
                extendedAPI = Helper.ProcessResponse(res);
                return extendedAPI;
            }
            catch (Exception e) when (e is ApiException || e != null)
            {
                extendedAPI.IsSuccessStatusCode = false;
                extendedAPI.Error = Helper.ProcessException(e);
                return extendedAPI;
            }
        }

        /// <summary>
        /// Despite the method name, this calls the assessment list endpoint and yields a
        /// WelvitorAssessmentResponse.
        /// </summary>
        public static async Task<ExtendedAPIResponse> getAssignmentUrl(
          string accessToken, string welvitorId)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            ExtendedAPIResponse extendedAPI = new ExtendedAPIResponse();
            try
            {
                ApiResponse<WelvitorAssessmentResponse> res = await ApiInterface
                    .welvitorGetTeachAssessmentList(welvitorId, accessToken);
                extendedAPI = Helper.ProcessResponse(res);
                return extendedAPI;
            }
            catch (Exception e) when (e is ApiException || e != null)
            {
                extendedAPI.IsSuccessStatusCode = false;
                extendedAPI.Error = Helper.ProcessException(e);
                return extendedAPI;
            }
        }

        /// <summary>
        /// Unpacks flow_id, class_id and isPublic from the request. A null request throws inside
        /// try and so returns as a failed result rather than escaping.
        /// </summary>
        public static async Task<ExtendedAPIResponse> welvitorPublishWhiteBoard(string accessToken,
            PublishWhiteBoardRequest request)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            ExtendedAPIResponse extendedAPI = new ExtendedAPIResponse();
            try
            {
                // The result is typed as WelvitorUserWhiteBoardsResponse, the same type
                // getUserWhiteBoards returns.
                ApiResponse<WelvitorUserWhiteBoardsResponse> res = await ApiInterface
                    .welvitorPublishWhiteBoard(request.flow_id, request.class_id, request.isPublic, accessToken);
                extendedAPI = Helper.ProcessResponse(res);
                return extendedAPI;
            }
            catch (Exception e) when (e is ApiException || e != null)
            {
                extendedAPI.IsSuccessStatusCode = false;
                extendedAPI.Error = Helper.ProcessException(e);
                return extendedAPI;
            }
        }
        /// <summary>
        /// The rename request object is sent as the body, unlike publish, which unpacks its fields.
        /// </summary>
        public static async Task<ExtendedAPIResponse> welvitorRenameWhiteBoard(string accessToken,
            RenameWhiteBoardRequest request)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            ExtendedAPIResponse extendedAPI = new ExtendedAPIResponse();
            try
            {
                ApiResponse<WelvitorRenameWhiteBoardsResponse> res = await ApiInterface
                    .welvitorRenameWhiteBoard(request, accessToken);
                extendedAPI = Helper.ProcessResponse(res);
                return extendedAPI;
            }
            catch (Exception e) when (e is ApiException || e != null)
            {
                extendedAPI.IsSuccessStatusCode = false;
                extendedAPI.Error = Helper.ProcessException(e);
                return extendedAPI;
            }
        }
        /// <summary>
        /// Reads classId and user_welvitor_id from the request. A null request ends in the catch
        /// branch.
        /// </summary>
        public static async Task<ExtendedAPIResponse> getUserWhiteBoards(string accessToken,
            WelvitorWhiteBoardRequest whiteBoardRequest)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            ExtendedAPIResponse extendedAPI = new ExtendedAPIResponse();
            try
            {
                // The role value includes the single quote characters themselves, so the server
                // receives 'learner' with quotes.
                ApiResponse<WelvitorUserWhiteBoardsResponse> res = await ApiInterface.welvitorGetUserWhiteBoards(
                    "'learner'",whiteBoardRequest.classId, 
                    accessToken, whiteBoardRequest.user_welvitor_id);
                extendedAPI = Helper.ProcessResponse(res);
                return extendedAPI;
            }
            catch (Exception e) when (e is ApiException || e != null)
            {
                extendedAPI.IsSuccessStatusCode = false;
                extendedAPI.Error = Helper.ProcessException(e);
                return extendedAPI;
            }
        }

        /// <summary>
        /// Six values are forwarded positionally, with the token last. Swapping two request fields
        /// here would silently send them to the wrong parameters.
        /// </summary>
        public static async Task<ExtendedAPIResponse> addWhiteBoard(string accessToken,
            AddWhiteBoardRequest whiteBoardRequest)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            ExtendedAPIResponse extendedAPI = new ExtendedAPIResponse();
            try
            {
                ApiResponse<WelvitorAddWhiteBoardResponse> res = await ApiInterface.
                    welvitorAddWhiteBoard(
                    whiteBoardRequest.user_name,
                    whiteBoardRequest.user_id,
                    whiteBoardRequest.class_id,
                    whiteBoardRequest.name,
                    whiteBoardRequest.instituteId,
                    accessToken);
                extendedAPI = Helper.ProcessResponse(res);
                return extendedAPI;
            }
            catch (Exception e) when (e is ApiException || e != null)
            {
                extendedAPI.IsSuccessStatusCode = false;
                extendedAPI.Error = Helper.ProcessException(e);
                return extendedAPI;
            }
        }

        /// <summary>
        /// Packs the three ids into one request body. Building it inside try means any failure,
        /// including during construction, returns as a result.
        /// </summary>
        public static async Task<ExtendedAPIResponse> deleteWhiteBoard(string accessToken,
            string class_id, string flow_id, string institute_id)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            ExtendedAPIResponse extendedAPI = new ExtendedAPIResponse();
            try
            {
                WelvitorIwbDeleteRequest deleteReq = new WelvitorIwbDeleteRequest();
                // Parameter names differ from field names: class_id fills classId, and
                // institute_id fills instituteId.
                deleteReq.classId = class_id;
                deleteReq.flow_id = flow_id;
                deleteReq.instituteId = institute_id;

                ApiResponse<WelvitorDeleteWhiteBoardResponse> res = await ApiInterface.welvitorDeleteWhiteBoard(deleteReq, accessToken);

                extendedAPI = Helper.ProcessResponse(res);
                return extendedAPI;
            }
            catch (Exception e) when (e is ApiException || e != null)
            {
                extendedAPI.IsSuccessStatusCode = false;
                extendedAPI.Error = Helper.ProcessException(e);
                return extendedAPI;
            }
        }

        /// <summary>
        /// Copies five plain arguments into one request body before sending; the meeting password
        /// travels inside that body.
        /// </summary>
        public static async Task<ExtendedAPIResponse> sendConferenceLink(string accessToken,
            string class_id, string user_id, string institute_id, string meeting_link, string meeting_password)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            ExtendedAPIResponse extendedAPI = new ExtendedAPIResponse();
            try
            {
                WelvitorSendConfLinkRequest sendLinkreq = new WelvitorSendConfLinkRequest();
                // The short ids map to the Welvitor-named fields: class_id to classWelvitorId,
                // user_id to userWelvitorId, institute_id to instituteWelvitorId.
                sendLinkreq.classWelvitorId = class_id;
                sendLinkreq.userWelvitorId = user_id;
                sendLinkreq.instituteWelvitorId = institute_id;
                sendLinkreq.meetingLink = meeting_link;
                sendLinkreq.meetingPassword = meeting_password;


                ApiResponse<WelvitorSendConfLinkResponse> res = await ApiInterface.welvitorSendConfLink(sendLinkreq, accessToken);

                extendedAPI = Helper.ProcessResponse(res);
                return extendedAPI;
            }
            catch (Exception e) when (e is ApiException || e != null)
            {
                extendedAPI.IsSuccessStatusCode = false;
                extendedAPI.Error = Helper.ProcessException(e);
                return extendedAPI;
            }
        }


        /// <summary>
        /// Lists content files for one class within one institute; the class id goes first and the
        /// token last.
        /// </summary>
        public static async Task<ExtendedAPIResponse> getMyContentFiles(string accessToken,
            string class_id, string institute_id)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            ExtendedAPIResponse extendedAPI = new ExtendedAPIResponse();
            try
            {
                ApiResponse<WelvitorMyFilesResponse> res = await ApiInterface.welvitorGetMyContentFiles(class_id, institute_id, accessToken);
                extendedAPI = Helper.ProcessResponse(res);
                return extendedAPI;
            }
            catch (Exception e) when (e is ApiException || e != null)
            {
                extendedAPI.IsSuccessStatusCode = false;
                extendedAPI.Error = Helper.ProcessException(e);
                return extendedAPI;
            }
        }

        /// <summary>
        /// Sets the published flag on one file by id. The response type is shared with
        /// deleteMyContentFiles.
        /// </summary>
        public static async Task<ExtendedAPIResponse> publishMyContentFile(string accessToken,
            string _id,bool _isPublished)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            ExtendedAPIResponse extendedAPI = new ExtendedAPIResponse();
            try
            {
                WelvitorPublishMyContentFileRequest publishReq = new WelvitorPublishMyContentFileRequest();
                publishReq.id = _id;
                publishReq.isPublished = _isPublished;
              
                ApiResponse<WelvitorUpdateDeleteMyFileResponse> res = await ApiInterface.welvitorPublishMyContentFile(publishReq, accessToken);

                extendedAPI = Helper.ProcessResponse(res);
                return extendedAPI;
            }
            catch (Exception e) when (e is ApiException || e != null)
            {
                extendedAPI.IsSuccessStatusCode = false;
                extendedAPI.Error = Helper.ProcessException(e);
                return extendedAPI;
            }
        }


        /// <summary>
        /// Deletes one file per call, the one whose id is _id, sent inside a request body rather
        /// than in the path.
        /// </summary>
        public static async Task<ExtendedAPIResponse> deleteMyContentFiles(string accessToken,
            string _id)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            ExtendedAPIResponse extendedAPI = new ExtendedAPIResponse();
            try
            {
                WelvitorDeleteContentFileRequest deleteReq = new WelvitorDeleteContentFileRequest();
                deleteReq.id = _id;

                ApiResponse<WelvitorUpdateDeleteMyFileResponse> res = await ApiInterface.welvitorDeleteMyContentFile(deleteReq, accessToken);

                extendedAPI = Helper.ProcessResponse(res);
                return extendedAPI;
            }
            catch (Exception e) when (e is ApiException || e != null)
            {
                extendedAPI.IsSuccessStatusCode = false;
                extendedAPI.Error = Helper.ProcessException(e);
                return extendedAPI;
            }
        }
    }
}
