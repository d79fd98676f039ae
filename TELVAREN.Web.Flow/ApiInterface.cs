/*
 * Declares the app's remote HTTP calls as a Refit interface: Refit generates the implementation,
 * turning each attribute into a verb, a relative path, query strings, headers and a JSON or
 * multipart body. The paths fall under several prefixes (/api/v1, /g-api, /class, /default,
 * /talnelor and others), so each client has to be created with the base address that matches the
 * calls it makes. Many calls carry the session token as an access_token header. Results wrapped in
 * ApiResponse expose status, headers and error without throwing, while the few calls that return a
 * bare model throw on a non-success status.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using TELVAREN.Web.Flow.ApiModels;
using Newtonsoft.Json;
using Refit;

namespace TELVAREN.Web.Flow
{
	/// <summary>
	/// Refit builds the implementation at runtime, for example
	/// RestService.For&lt;ApiInterface&gt;(httpClient). Method names are never sent; only the
	/// attributes and the parameter bindings shape each request.
	/// </summary>
	public interface ApiInterface
	{
		/// <summary>
		/// The institute id goes out in a header named instituteid, with no underscore. Header
		/// names must match the server exactly, and they differ between calls: institute_id on
		/// welvitorGetBoardContents and institute_welvitor_id on welvitorGetUserClasses.
		/// </summary>
		[Get("/api/v1/license/read")]
		Task<ApiResponse<UserFeatureLicenseResp>> welvitorGetFeatureLicense([Header("instituteid")]string institute_id, [Header("access_token")]string accessToken);
		
		/// <summary>
		/// The request object is serialized as the JSON body, and only the token travels as a
		/// header.
		/// </summary>
		[Post("/api/v1/license/increment")]
		Task<ApiResponse<UserFeatLicIncrementResp>> welvitorIncrementFeatureLicense([Body] FeatureIncrementRequest incRequest, [Header("access_token")]string accessToken);

		[Post("/api/v1/teacher/login")]
		Task<ApiResponse<LoginResponse>> loginUser([Body] LoginRequest loginRequest);

		[Post("/api/v1/teacher/signup")]
		Task<ApiResponse<SignUpResponse>> signUpUser([Body]SignUpRequest signUpRequest);

		[Get("/api/v1/teacher/class/get")]
		Task<ApiResponse<ClassDetailsResponse>> getClasses([Header("access_token")]string accessToken);

		/// <summary>
		/// CollectionFormat.Multi repeats the key once per array element, so {"a","b"} becomes
		/// ?institute_id=a&amp;institute_id=b. AliasAs fixes the wire name whatever the C#
		/// parameter is called.
		/// </summary>
		[Get("/g-api/group/get-my-groups")]
		Task<ApiResponse<BoardDetailResponse>> getBoards([Query(CollectionFormat.Multi), AliasAs("institute_id")]string[] institute_id, [Header("access_token")]string accessToken);
		
		[Get("/g-api/group/get-info")]
		Task<ApiResponse<CalraroPathDetailResponse>> getCalraroPathDetails([Query(CollectionFormat.Multi), AliasAs("institute_id")]string[] institute_id, [Query(CollectionFormat.Multi), AliasAs("group_id")]string[] groupId, [Header("access_token")]string accessToken);

		[Get("/g-api/topic/get-info")]
		Task<ApiResponse<TopicDetailResponse>> getTopicDeatils([Query(CollectionFormat.Multi), AliasAs("institute_id")]string[] institute_id, [Query(CollectionFormat.Multi), AliasAs("topic_id")]string[] topicId, [Header("access_token")]string accessToken);

		/// <summary>
		/// The three arrays expand independently, for example
		/// topic_id=t1&amp;type=image&amp;type=video. No pairing between a topic and a type is
		/// sent.
		/// </summary>
		[Get("/g-api/content/getContent")]
		Task<ApiResponse<CalraroContentResponse>> getCalraroContent([Query(CollectionFormat.Multi), AliasAs("institute_id")]string[] institute_id, [Query(CollectionFormat.Multi), AliasAs("topic_id")]string[] topicId, [Query(CollectionFormat.Multi), AliasAs("type")]string[] type, [Header("access_token")]string accessToken);
		

		/// <summary>
		/// The string in Query sets the key exactly as written. Casing differs between calls
		/// (flowID here, flow_id on the whiteboard calls) and must be kept.
		/// </summary>
		[Get("/api/v1/room/read")]
		Task<ApiResponse<LiveRoomResponse>> welvitorGetLiveRoom([Query("flowID")]string flowID, [Header("access_token")]string accessToken);

		[Get("/api/v1/session/getSummary")]
		Task<ApiResponse<LiveSessionSummaryResponse>> welvitorGetLiveSessionSummary([Query("sessionID")]string sessionID, [Header("access_token")]string accessToken);
		
		[Post("/api/v1/room/create")]
		Task<ApiResponse<LiveRoomResponse>> welvitorCreateLiveRoom([Body] LiveRoomCreateRequest liveRoomRequest, [Header("access_token")]string accessToken);
		
		[Post("/api/v1/room/updateAttendees")]
		Task<ApiResponse<LiveRoomUpdateResponse>> welvitorUpdateLiveRoom([Body] LiveRoomUpdateRequest liveRoomRequest, [Header("access_token")]string accessToken);
		
		/// <summary>
		/// Start, join and end share the same LiveMeetingRequest body and LiveRoomResponse result;
		/// only the path selects the action.
		/// </summary>
		[Post("/api/v1/room/startMeeting")]
		Task<ApiResponse<LiveRoomResponse>> welvitorStartLiveMeeting([Body] LiveMeetingRequest liveRoomRequest, [Header("access_token")]string accessToken);
		
		[Post("/api/v1/room/joinMeeting")]
		Task<ApiResponse<LiveRoomResponse>> welvitorJoinLiveMeeting([Body] LiveMeetingRequest liveRoomRequest, [Header("access_token")]string accessToken);
		
		[Post("/api/v1/room/endMeeting")]
		Task<ApiResponse<LiveRoomResponse>> welvitorEndLiveMeeting([Body] LiveMeetingRequest liveRoomRequest, [Header("access_token")]string accessToken);
		
		/// <summary>
		/// These /class lookups return the bare model rather than ApiResponse, so a failed status
		/// reaches the caller as a thrown ApiException. Unattributed parameters such as boardName
		/// fill the path placeholder of the same name and are URL-escaped.
		/// </summary>
		[Get("/class/getClassNames/{boardName}")]
		Task<ClassNamesResponse> getClassesName(String boardName);

		[Get("/class/getSubjects/{boardName}/{className}")]
		Task<SubjectNamesResponse> getSubjectNames(String boardName, String className);

		[Get("/class/getUnits/{boardName}/{className}/{subject}")]
		Task<UnitNamesResponse> getUnitNames(String boardName, String className, string subject);

		[Post("/class/getTopicsInfo")]
		Task<TopicResponse> getTopicNames(TopicRequest topicRequest);

		[Get("/class/getTopicDetails/images/{topicId}")]
		Task<ImageResponse> getImagesOfTopic(String topicId);

		[Get("/class/getTopicDetails/videos/{topicId}")]
		Task<VideoResponse> getVideosOfTopic(String topicId);

		[Get("/class/getTopicDetails/texts/{topicId}")]
		Task<TextResponse> getTextOfTopic(String topicId);

		[Get("/class/getAvailableBoards")]
		Task<BoardModelResponse> getAvailableBoards();
		
		[Post("/api/v1/galileo/login")]
		Task<ApiResponse<WelvitorLoginResponse>> welvitorLoginUser([Body] WelvitorLoginRequest loginRequest);
		
		[Post("/api/v1/galileo/coupon/redeem")]
		Task<ApiResponse<WelvitorSignUpResponse>> welvitorSignUpUser([Body]WelvitorSignUpRequest signupRequest);
		
		[Post("/g-api/curator/login")]
		Task<ApiResponse<WelvitorDefaultLoginResponse>> welvitorDefaultUserLogin([Body] WelvitorLoginRequest loginRequest);
		
		[Get("/api/v1/galileo/logout")]
		Task<ApiResponse<WelvitorLogOutResponse>> welvitorLogOutUser([Header("access_token")]string access_token);
		
		/// <summary>
		/// flowId has no attribute but matches {flowId} in the template, so it fills the path,
		/// while access_token becomes a header.
		/// </summary>
		[Get("/api/v1/galileo/getGoLiveURL/{flowId}")]
		Task<ApiResponse<WelvitorGoLiveResponse>> welvitorGetGoLiveUrl(string flowId, [Header("access_token")]string access_token);
		
		/// <summary>
		/// Placeholders bind by name, not by position. The first argument, flowId, still lands in
		/// the second segment: ("f1","w9","x") requests /getTeacherURL/w9/f1/x.
		/// </summary>
		[Get("/api/v1/bbb/getTeacherURL/{welvitorId}/{flowId}/{liveType}")]
		Task<ApiResponse<WelvitorGoLiveTeacherResponse>> welvitorGetGoLiveTeacherUrl(string flowId, string welvitorId, string liveType);

		/// <summary>
		/// HttpContent as the result type leaves the response body undeserialized, so the caller
		/// reads it itself. The POST sends no body, only the path and the token.
		/// </summary>
		[Post("/api/v1/bbb/endMeeting/{welvitorId}/{flowId}")]
		Task<ApiResponse<HttpContent>> welvitorEndGoLiveMeeting(string flowId, string welvitorId, [Header("access_token")]string access_token);

		[Get("/api/v1/bbb/getStudentURL/{welvitorId}/{flowId}/{liveType}")]
		Task<ApiResponse<WelvitorGoLiveStudentResponse>> welvitorGetGoLiveStudentUrl(string flowId, string welvitorId, string liveType);
		
		/// <summary>
		/// All four identity values for this call travel as headers; none goes in the query or a
		/// body.
		/// </summary>
		[Get("/api/v1/admin/class/getUserClasses")]
		Task<ApiResponse<WelvitorUserClassesResponse>> welvitorGetUserClasses([Header("access_token")]string access_token, [Header("role")]string role, [Header("user_welvitor_id")]string user_welvitor_id, [Header("institute_welvitor_id")]string institute_welvitor_id);
		
		[Get("/api/v1/admin/class/getUsers/learner/{welvitorId}")]
		Task<ApiResponse<WelvitorStudentResponse>> welvitorGetStudents(string welvitorId, [Header("access_token")]string access_token);

		[Get("/api/v1/galileo/getTeachAssessmentList/{assessmentId}")]
		Task<ApiResponse<WelvitorAssessmentResponse>> welvitorGetTeachAssessmentList(string assessmentId, [Header("access_token")]string access_token);

		[Post("/api/v1/student/attendance")]
		Task<ApiResponse<WelvitorAttendanceResponse>> welvitorStudentAttendance([Body]WelvitorAttendanceRequest attendanceRequest, [Header("access_token")]string access_token);

		/// <summary>
		/// Publishing is a GET with every field in the query. isPublic is a string, so the caller
		/// decides its exact text.
		/// </summary>
		[Get("/api/v1/flow/publishIwb")]
		Task<ApiResponse<WelvitorUserWhiteBoardsResponse>> welvitorPublishWhiteBoard([Query("flow_id")] string flow_id, [Query("class_id")] string class_id, [Query("isPublic")] string isPublic, [Header("access_token")]string access_token);


		[Post("/api/v1/flow/renameIwb")]
		Task<ApiResponse<WelvitorRenameWhiteBoardsResponse>> welvitorRenameWhiteBoard([Body]RenameWhiteBoardRequest welvitorIwbRenameRequest, [Header("access_token")]string access_token);

		[Get("/api/v1/flow/getWhiteBoard")]
		Task<ApiResponse<WelvitorUserWhiteBoardsResponse>> welvitorGetUserWhiteBoards([Query("role")] string role, [Query("class_id")] string class_id, [Header("access_token")] string access_token, [Header("user_welvitor_id")] string user_welvitor_id);


		[Get("/talnelor/flowItem/{flowid}")]
		Task<ApiResponse<WelvitorWhiteBoardContentsResponse>> welvitorGetBoardContents(string flowid, [Header("institute_id")] string institute_id);

		/// <summary>
		/// Posts to a fixed path and sends every header value the caller supplies, Auth included.
		/// exportPdfFile below instead takes its last path segment from uploadpath and sends no
		/// Auth header.
		/// </summary>
		[Post("/default/Lambda_S3_Upload")]
		Task<ApiResponse<PdfResponseModel2>> exportPdfFile2([Body]ExportPdfRequest2 pdfRequest, [Header("Auth")]string auth, [Header("x-api-key")]string x_api_key, [Header("Accept")]string accept, [Header("Content-Type")]string content_type);

		/// <summary>
		/// uploadpath is the last parameter, yet it fills the {uploadpath} segment because binding
		/// is by name.
		/// </summary>
		[Post("/default/{uploadpath}")]
		Task<ApiResponse<PdfResponseModel>> exportPdfFile([Body]ExportPdfRequest pdfRequest, [Header("x-api-key")]string x_api_key, [Header("Accept")]string accept, [Header("Content-Type")]string content_type, string uploadpath);
	
		/// <summary>
		/// Creation is a GET whose five fields are all query parameters. Refit encodes each value,
		/// so a name containing spaces or &amp; still arrives as one value.
		/// </summary>
		[Get("/api/v1/flow/addIWB")]
		Task<ApiResponse<WelvitorAddWhiteBoardResponse>> welvitorAddWhiteBoard([Query("username")] string username, [Query("user_id")] string user_id, [Query("class_id")] string class_id, [Query("name")] string name, [Query("instituteId")] string instituteId, [Header("access_token")]string access_token);


		/// <summary>
		/// Refit attaches the JSON body even though the verb is DELETE.
		/// </summary>
		[Delete("/api/v1/flow/removeIwb")]
		Task<ApiResponse<WelvitorDeleteWhiteBoardResponse>> welvitorDeleteWhiteBoard([Body]WelvitorIwbDeleteRequest welvitorIwbDeleteRequest, [Header("access_token")]string access_token);


		/// <summary>
		/// No token header is declared; the notification calls send only the receivers query value
		/// or the clear request body.
		/// </summary>
		[Get("/galileo/notification")]
		Task<ApiResponse<NotificationResponseModel>> getAllNotification([Query("receivers")] string receivers);

		[Post("/galileo/notification/delete")]
		Task<ApiResponse<NotificationResponseModel>> clearNotification([Body]ClearNotificationRequest clearNotificationRequest);

		/// <summary>
		/// The endpoint answers with a JSON array, which is deserialized straight into a list.
		/// </summary>
		[Get("/api/v1/PhET/getData")]
		Task<ApiResponse<List<WelvitorPhETResponse>>> getPhETData();


		[Post("/api/v1/thirdParty/sendConfLink")]
		Task<ApiResponse<WelvitorSendConfLinkResponse>> welvitorSendConfLink([Body]WelvitorSendConfLinkRequest welvitorSendConfLinkRequest, [Header("access_token")]string access_token);


		[Get("/api/v1/myFiles/fetch")]
		Task<ApiResponse<WelvitorMyFilesResponse>> welvitorGetMyContentFiles([Query("classId")] string classId, [Query("instituteId")] string instituteId, [Header("access_token")]string access_token);

		[Get("/api/v1/myFiles/get")]
		Task<ApiResponse<WelvitorMyFileEntityResponse>> welvitorGetMyFile([Query("id")] string id, [Query("instituteId")] string instituteId, [Header("access_token")]string access_token);

		[Post("/api/v1/myFiles/delete")]
		Task<ApiResponse<WelvitorUpdateDeleteMyFileResponse>> welvitorDeleteMyContentFile([Body]WelvitorDeleteContentFileRequest welvitorDeleteContentFileRequest, [Header("access_token")]string access_token);

		[Post("/api/v1/myFiles/update")]
		Task<ApiResponse<WelvitorUpdateDeleteMyFileResponse>> welvitorPublishMyContentFile([Body]WelvitorPublishMyContentFileRequest welvitorPublishMyContentFileRequest, [Header("access_token")]string access_token);

		/// <summary>
		/// Multipart sends fstream as a form part named uploaded, delimited by the given boundary
		/// string. The defaulted parameters go out as request headers, not as part metadata, and
		/// describe the file as a JPEG image unless the caller passes other values.
		/// </summary>
		[Multipart("----MyGreatBoundary")]
		[Post("/api/v1/myFiles/upload")]
		Task<ApiResponse<WelvitorMyContentFileUploadResponse>> uploadToMyContentCloud([AliasAs("uploaded")] ByteArrayPart fstream, [Header("srcfilename")] string sourceFilename, [Header("filetype")] string fileType = "image", [Header("mimetype")] string mimeType = "image/jpeg", [Header("Accept")]string accept = "application/json", [Header("Content-Type")]string content_type = "multipart/form-data", [Header("Connection")]string connn= "Keep-Alive");

		/// <summary>
		/// Same multipart shape and header defaults as uploadToMyContentCloud, but posted to
		/// /talnelor/uploaded and read as CloudUploadMediaResponse.
		/// </summary>
		[Multipart("----MyGreatBoundary")]
		[Post("/talnelor/uploaded")]
		Task<ApiResponse<CloudUploadMediaResponse>> uploadMediaToCloud([AliasAs("uploaded")] ByteArrayPart fstream, [Header("srcfilename")] string sourceFilename, [Header("filetype")] string fileType = "image", [Header("mimetype")] string mimeType = "image/jpeg", [Header("Accept")]string accept = "application/json", [Header("Content-Type")]string content_type = "multipart/form-data", [Header("Connection")]string connn= "Keep-Alive");

		/// <summary>
		/// The fixed Headers entries apply on every call, and the parameters add Accept, hmac and
		/// applicationKey per request. Accept defaults to image/png and the result stays raw
		/// HttpContent for the caller to read. getTextRecoData posts the same model to the same
		/// path and differs only in Accept and result type.
		/// </summary>
		[Headers("Content-Type:application/json", "Connection:keep-alive")]
		[Post("/api/v4.0/iink/batch")]
		Task<ApiResponse<HttpContent>> getMathRecoData([Body] CloudRecoRequestModel body, [Header("Accept")] string accept = "image/png", [Header("hmac")] string hmac = "YOUR_HMAC_KEY", [Header("applicationKey")] string applicationKey = "YOUR_APPLICATION_KEY");

		/// <summary>
		/// With this Accept value the response is deserialized into CloudTextRecoModel.
		/// BodySerializationMethod.Serialized makes the JSON encoding of the body explicit.
		/// </summary>
		[Headers("Content-Type:application/json", "Connection:keep-alive")]
		[Post("/api/v4.0/iink/batch")]
		Task<ApiResponse<CloudTextRecoModel>> getTextRecoData([Body(BodySerializationMethod.Serialized)] CloudRecoRequestModel body, [Header("Accept")] string accept = "application/vnd.myscript.jiix", [Header("hmac")] string hmac = "YOUR_HMAC_KEY", [Header("applicationKey")] string applicationKey = "YOUR_APPLICATION_KEY");

		/// <summary>
		/// Every header is fixed in the attribute, so callers pass only the usage body and cannot
		/// vary any header per call.
		/// </summary>
		[Headers("Auth:allow", "x-api-key:YOUR_API_KEY", "Accept:application/json", "Content-Type:application/json")]
		[Post("/default/CLOUD-AI-PACK-LICENSING")]
		Task<ApiResponse<CloudRecoCheck>> getMyScriptUsageInfo([Body] CloudRecoUsage body);
		
		/// <summary>
		/// deviceId fills the last path segment, and the request carries no token header.
		/// </summary>
		[Get("/api/v1/device/generateDeviceCode/{deviceId}")]
		Task<ApiResponse<CodeGenerationResponse>> generateDeviceCode(string deviceId);

		[Post("/galileo/token")]
		Task<ApiResponse<TokenResponse>> getDeviceRegisterationToken([Body] GenerateTokenRequest body);

		/// <summary>
		/// An empty path posts to the base address itself, so the client used for these two calls
		/// must be created with the full endpoint URL. The two calls differ only in their body and
		/// result types.
		/// </summary>
		[Post("")]
		Task<ApiResponse<TPProductRegisterRespModel>> postRegisterProduct([Body] ProductRegisterRequestBody body, [Header("Auth")] string auth, [Header("x-api-key")] string x_api_key, [Header("Accept")] string accept, [Header("Content-Type")] string content_type);

		[Post("")]
		Task<ApiResponse<TPIsProductRegisteredRespModel>> getIsProductRegistered([Body] IsProductRegisteredReqBody body, [Header("Auth")] string auth, [Header("x-api-key")] string x_api_key, [Header("Accept")] string accept, [Header("Content-Type")] string content_type);
	}

}
