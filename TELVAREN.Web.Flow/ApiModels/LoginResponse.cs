/*
 * Request and response payloads for the web API, each a plain class whose public fields
 * Newtonsoft.Json maps to keys named in JsonProperty. Key names mix camelCase and snake_case and
 * often differ from the field name, so the attribute, not the field, sets the wire name. A few
 * classes take every value through a constructor, while the rest are filled field by field. The
 * response classes wrap their data in nested objects, most under a "public" key. Several models
 * nest one another, such as the stroke groups inside CloudRecoRequestModel and the export options
 * inside Configuration.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TELVAREN.Web.Flow.ApiModels
{
    public class LoginRequest
    {
        /// <summary>
        /// The username field goes out under the "email" key, so whatever identifier the caller
        /// stores here is sent as the email.
        /// </summary>
        [JsonProperty("email")]
        public string username;
        [JsonProperty("password")]
        public string password;
    }

    public class SignUpRequest
    {
        [JsonProperty("first_name")]
        public string firstName;
        [JsonProperty("last_name")]
        public string lastName;
        [JsonProperty("username")]
        public string userName;
        [JsonProperty("email")]
        public string email;
        [JsonProperty("password")]
        public string password;
    }

    public class LiveRoomAttendee
    {
        [JsonProperty("firstName")]
        public string firstName;
        [JsonProperty("lastName")]
        public string lastName;
        [JsonProperty("welvitorID")]
        public string welvitorID;
        [JsonProperty("profileURL")]
        public string profileUrl;
    }

    public class LiveRoomCreateRequest
    {
        [JsonProperty("name")]
        public string name;
        [JsonProperty("instituteID")]
        public string instituteID;
        [JsonProperty("flowID")]
        public string flowID;
        /// <summary>
        /// Serialized as a JSON array of LiveRoomAttendee objects, and a null list is written as
        /// null. LiveMeetingRequest is the only class here that sets NullValueHandling.Ignore.
        /// </summary>
        [JsonProperty("attendees")]
        public List<LiveRoomAttendee> attendees;
    }

    /// <summary>
    /// Carries only the flow id and the attendee list, with no name or institute id, unlike
    /// LiveRoomCreateRequest.
    /// </summary>
    public class LiveRoomUpdateRequest
    {
        [JsonProperty("flowID")]
        public string flowID;
        [JsonProperty("attendees")]
        public List<LiveRoomAttendee> attendees;
    }

    /// <summary>
    /// NullValueHandling.Ignore drops any field left null. For example, setting only FlowID yields
    /// {"flowID":"…"} with no className or conferenceType keys.
    /// </summary>
    public class LiveMeetingRequest
    {
        [JsonProperty("flowID",NullValueHandling =NullValueHandling.Ignore)]
        public string FlowID;
        [JsonProperty("className", NullValueHandling = NullValueHandling.Ignore)]
        public string ClassName;
        [JsonProperty("conferenceType", NullValueHandling = NullValueHandling.Ignore)]
        public string ConferenceType;
    }

    /// <summary>
    /// Same email and password keys as LoginRequest, plus a "role" key.
    /// </summary>
    public class WelvitorLoginRequest
    {
        [JsonProperty("email")]
        public string email;
        [JsonProperty("password")]
        public string password;
        [JsonProperty("role")]
        public string role;
    }
    public class WelvitorSignUpRequest
    {
        [JsonProperty("email")]
        public string email;
        [JsonProperty("clientType")]
        public string clientType;
        [JsonProperty("clientSource")]
        public string clientSource;
    }

    public class WelvitorLogoutRequest
    {
        [JsonProperty("access_token")]
        public string access_token;
    }

    public class ClearNotificationRequest
    {
        [JsonProperty("receiverId")]
        public string receiverId;
    }

   

    /// <summary>
    /// All four keys are snake_case and match the field names exactly.
    /// </summary>
    public class WelvitorUserClassesRequest
    {
        [JsonProperty("access_token")]
        public string access_token;
        [JsonProperty("role")]
        public string role;
        [JsonProperty("user_welvitor_id")]
        public string user_welvitor_id;
        [JsonProperty("institute_welvitor_id")]
        public string institute_welvitor_id;
    }
    public class WelvitorIwbDeleteRequest
    {
        [JsonProperty("classId")]
        public string classId;
        [JsonProperty("flow_id")]
        public string flow_id;
        [JsonProperty("instituteId")]
        public string instituteId;
    }
    public class WelvitorAttendanceRequest
    {
        [JsonProperty("classId")]
        public string classId;
        [JsonProperty("instituteId")]
        public string instituteId;
        /// <summary>
        /// The present and absent lists are serialized as two separate string arrays in one
        /// attendance body.
        /// </summary>
        [JsonProperty("present")]
        public List<string> present;
        [JsonProperty("absent")]
        public List<string> absent;
    }
    public class RenameWhiteBoardRequest
    {
        /// <summary>
        /// This class uses camelCase keys ("flowId", "classId") for its snake_case fields.
        /// PublishWhiteBoardRequest sends the snake_case keys instead.
        /// </summary>
        [JsonProperty("flowId")]
        public string flow_id;
        [JsonProperty("classId")]
        public string class_id;
        [JsonProperty("name")]
        public string name;
    }
    public class PublishWhiteBoardRequest
    {
        [JsonProperty("flow_id")]
        public string flow_id;
        [JsonProperty("class_id")]
        public string class_id;
        /// <summary>
        /// isPublic is a string here, so the constructor's third argument is sent as a JSON string,
        /// not as a boolean like BoardDetailModel.isPublic.
        /// </summary>
        [JsonProperty("isPublic")]
        public string isPublic;
        
        /// <summary>
        /// The arguments go in the order flow, class, publish flag. All three are strings, so
        /// swapping two of them still compiles.
        /// </summary>
        public PublishWhiteBoardRequest(string _flowId, string _classId, string _publish)
        {
            flow_id = _flowId;
            class_id = _classId;
            isPublic = _publish;
        }
    }
    public class WelvitorWhiteBoardRequest
    {
        [JsonProperty("classId")]
        public string classId;
        [JsonProperty("user_welvitor_id")]
        public string user_welvitor_id;
    }
    public class AddWhiteBoardRequest
    {
        [JsonProperty("name")]
        public string name;
        [JsonProperty("user_id")]
        public string user_id;
        [JsonProperty("user_name")]
        public string user_name;
        [JsonProperty("class_id")]
        public string class_id;
        [JsonProperty("instituteId")]
        public string instituteId;
    }
    /// <summary>
    /// No default type is set, and base64 carries the payload inline. ExportPdfRequest has no such
    /// field.
    /// </summary>
    public class ExportPdfRequest2
    {
        [JsonProperty("type")]
        public string type;
        [JsonProperty("base64")]
        public string base64;
    }
    public class ExportPdfRequest
    {
        /// <summary>
        /// Initialized to "upload_pdf", so each new instance sends that type unless a caller
        /// overwrites it.
        /// </summary>
        [JsonProperty("type")]
        public string type = "upload_pdf";
    }

    public class BackgroundRequestDetails
    {
     
            [JsonProperty("flowId")]
            public string flowId;
            [JsonProperty("pageId")]
            public string pageId;
            [JsonProperty("instituteWelvitorId")]
            public string instituteWelvitorId;
            [JsonProperty("classWelvitorId")]
            public string classWelvitorId;
            [JsonProperty("creatorId")]
            public string creatorId;

    }

    public class MediaRequestDetails
    {
        [JsonProperty("creatorId")]
        public string creatorId;
        [JsonProperty("classId")]
        public string classId;
        [JsonProperty("flowId")]
        public string flowId;
        [JsonProperty("elementId")]
        public string elementId;
        [JsonProperty("pageId")]
        public string pageId;
        [JsonProperty("instituteWelvitorId")]
        public string instituteWelvitorId;
        /// <summary>
        /// The only constructor requires all six values in this order. They are all strings, so a
        /// transposed classId and flowId compile without warning.
        /// </summary>
        public MediaRequestDetails(string _creatorId, string _classId, string _flowId, string _elementId, string _pageId, string _instituteWelvitorId)
        {
            creatorId = _creatorId;
            classId = _classId;
            flowId = _flowId;
            elementId = _elementId;
            pageId = _pageId;
            instituteWelvitorId = _instituteWelvitorId;
        }
    }

    public class WelvitorSendConfLinkRequest
    {
        [JsonProperty("classWelvitorId")]
        public string classWelvitorId;
        [JsonProperty("instituteWelvitorId")]
        public string instituteWelvitorId;
        [JsonProperty("userWelvitorId")]
        public string userWelvitorId;
        [JsonProperty("meetingLink")]
        public string meetingLink;
        /// <summary>
        /// meetingPassword is serialized under the plain "password" key.
        /// </summary>
        [JsonProperty("password")]
        public string meetingPassword;
    }
    public class WelvitorDeleteContentFileRequest
    {
        [JsonProperty("id")]
        public string id;
    }
    public class WelvitorPublishMyContentFileRequest
    {
        [JsonProperty("id")]
        public string id;
        [JsonProperty("isPublished")]
        public bool isPublished;
    }
    public class ContentUploadRequestDetails
    {
        /// <summary>
        /// accessToken goes out under the snake_case "access_token" key, while the other keys here
        /// are camelCase.
        /// </summary>
        [JsonProperty("access_token")]
        public string accessToken;
        [JsonProperty("instituteId")]
        public string instituteId;
        [JsonProperty("classId")]
        public string classId;
        [JsonProperty("teacherId")]
        public string teacherId;
    }
    public class GenerateTokenRequest
    {
        [JsonProperty("hardwareId")]
        public string hardwareId;
        [JsonProperty("hasRunnerApp")]
        public bool hasRunnerApp;
    }
    /// <summary>
    /// ImageRequest has the same four keys as TopicRequest but no constructor, so callers set each
    /// field themselves.
    /// </summary>
    public class ImageRequest
    {
        [JsonProperty("board")]
        public string board;
        [JsonProperty("className")]
        public string className;
        [JsonProperty("subject")]
        public string subject;
        [JsonProperty("unitName")]
        public string unitName;
    }

    public class TopicRequest
    {
        [JsonProperty("board")]
        public string board;
        [JsonProperty("className")]
        public string className;
        [JsonProperty("subject")]
        public string subject;
        [JsonProperty("unitName")]
        public string unitName;
        /// <summary>
        /// Assigns the values positionally: board, class name, subject, unit.
        /// </summary>
        public TopicRequest(string _board, string _class, string _subject, string _unit)
        {
            board = _board;
            className = _class;
            subject = _subject;
            unitName = _unit;
        }
    }
    public class CloudRecoRequestModel
    {
        [JsonProperty("contentType")]
        public string contentType;
        [JsonProperty("conversionState")]
        public string conversionState;
        /// <summary>
        /// The list is serialized as nested arrays: each group holds "strokes", and each stroke
        /// holds "x" and "y" integer arrays.
        /// </summary>
        [JsonProperty("strokeGroups")]
        public List<RStrokeGroup> strokeGroups;
        [JsonProperty("xDPI")]
        public int xDPI;
        [JsonProperty("yDPI")]
        public int yDPI;
        /// <summary>
        /// The caller's stroke list is stored by reference. Changes the caller makes to it before
        /// serialization therefore appear in the request.
        /// </summary>
        public CloudRecoRequestModel(string contenttype, string convstate, List<RStrokeGroup> strokegroups,int xdpi, int ydpi)
        {
            contentType = contenttype;
            conversionState = convstate;
            strokeGroups = strokegroups;
            xDPI = xdpi; yDPI = ydpi;
        }
    }
    /// <summary>
    /// Serializes to
    /// {"export":{"image-resolution":n,"jiix":{"bounding-box":b,"strokes":b,"text":{"chars":b,"words":b}}},"lang":s}.
    /// The hyphenated keys exist only through the attributes.
    /// </summary>
    public class Configuration
    {
        [JsonProperty("export")]
        public Export export;
        [JsonProperty("lang")]
        public string lang;
    }
    public class Export
    {
        [JsonProperty("image-resolution")]
        public int imageResolution;
        [JsonProperty("jiix")]
        public Jiix jiix;
    }

    public class Jiix
    {
        [JsonProperty("bounding-box")]
        public bool boundingBox;
        [JsonProperty("strokes")]
        public bool strokes;
        [JsonProperty("text")]
        public Texts text;
    }

    public class Texts
    {
        [JsonProperty("chars")]
        public bool chars;
        [JsonProperty("words")]
        public bool words;
    }
    public class RStrokeGroup
    {
        [JsonProperty("strokes")]
        public List<RStroke> strokes;
        /// <summary>
        /// Only the strokes list is stored and serialized.
        /// </summary>
        public RStrokeGroup(int style, List<RStroke> rStrokes)
        {
            strokes = rStrokes;
        }
    }

    public class RStroke
    {
        [JsonProperty("x")]
        public List<int> x;
        [JsonProperty("y")]
        public List<int> y;
        /// <summary>
        /// Both coordinate lists are kept by reference and written as separate "x" and "y" arrays.
        /// </summary>
        public RStroke(List<int> lx, List<int> ly)
        {
            x = lx;
            y = ly;
        }
    }
    public class CloudRecoUsage
    {
        [JsonProperty("macId")]
        public string macId;
        [JsonProperty("module")]
        public string module;
        [JsonProperty("operation")]
        public string operation;
        [JsonProperty("type")]
        public string type;
        /// <summary>
        /// The arguments go in the order machine id, module, operation, type.
        /// </summary>
        public CloudRecoUsage(string _macId, string _module, string _operation, string _type)
        {
            macId = _macId;
            module = _module;
            operation = _operation;
            type = _type;
        }
    }
    public class ErrorModel
    {
        /// <summary>
        /// errMsg takes its value from the "message" key.
        /// </summary>
        [JsonProperty("message")]
        public string errMsg;
    }
    public class ClassModel
    {
        [JsonProperty("cid")]
        public string cid;
        [JsonProperty("cuid")]
        public string cuid;
        [JsonProperty("ca")]
        public string ca;
        [JsonProperty("subjects")]
        public List<string> subjects;
    }
    /// <summary>
    /// uid is read from the "result" key. Inside ClassDetailResponse, the full path is
    /// result.result, next to result.classes.
    /// </summary>
    public class ClassResult
    {
        [JsonProperty("result")]
        public string uid;
        [JsonProperty("classes")]
        public List<ClassModel> classes;
    }
    public class ClassDetailResponse
    {
        [JsonProperty("status")]
        public string status;
        [JsonProperty("result")]
        public ClassResult result;
    }

    public class LoginRespModel
    {
        [JsonProperty("access_token")]
        public string accessToken;
        [JsonProperty("message")]
        public string message;
    }
    /// <summary>
    /// The token sits at public.access_token, with the message next to it in the same nested
    /// object.
    /// </summary>
    public class LoginResponse
    {
        [JsonProperty("public")]
        public LoginRespModel publics;
    }

    public class UserModel
    {
        [JsonProperty("una")]
        public string una;
        [JsonProperty("uid")]
        public string uid;
        [JsonProperty("role")]
        public string role;
        [JsonProperty("pkey")]
        public string pkey;
    }

    /// <summary>
    /// The nested "public" object carries the message, the "welvitor_id" and an access token.
    /// </summary>
    public class SignUpResponse
    {
        [JsonProperty("public")]
        public SignUpResponseModel signUpResponseModel;
    }

    public class SignUpResponseModel
    {
        [JsonProperty("message")]
        public string message;
        [JsonProperty("welvitor_id")]
        public string welvitorId;
        [JsonProperty("access_token")]
        public string accessToken;
    }
}
