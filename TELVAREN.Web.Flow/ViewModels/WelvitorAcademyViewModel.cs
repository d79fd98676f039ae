/*
 * Keeps the signed-in session in static properties that the whole process shares, and calls the
 * academy content service through one lazily created instance. The content calls send
 * DefaultAccessToken, which is empty until performDefaultLogin succeeds. They also send the full
 * InstitutionWelvitorID array. Each call goes through ApiCall.Run, so failures come back as a
 * response and not as exceptions.
 */
using Refit;
using System;
using System.Configuration;
using System.Reflection;
using System.Threading.Tasks;
using log4net;
using TELVAREN.Web.Flow.ApiModels;
using TELVAREN.Web.Flow.ApiUtils;

namespace TELVAREN.Web.Flow.ViewModels
{
    public class WelvitorAcademyViewModel
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(WelvitorAcademyViewModel));

        public static string AccessToken { get; set; } = string.Empty;
        public static string DefaultAccessToken { get; set; } = string.Empty;
        public static string NotificationToken { get; set; } = string.Empty;
        public static string CBMSToken { get; set; } = string.Empty;
        public static string UserWelvitorType { get; set; } = string.Empty;
        /// <summary>
        /// These arrays start with one null element, so reading [0] does not throw but gives null
        /// until a login fills it.
        /// </summary>
        public static string[] ClassID { get; set; } = new string[1];
        public static string[] UserWelvitorID { get; set; } = new string[1];
        public static string[] InstitutionWelvitorID { get; set; } = new string[1];
        public static string[] UserName { get; set; } = new string[1];
        public static string[] UserPID { get; set; } = new string[1];
        public static string[] InstitutePID { get; set; } = new string[1];
        public static string[] UserRoles { get; set; } = new string[1];

        // Account of the default (curator) login used for the Calraro content calls.
        private static readonly string DefaultLoginEmail = ConfigurationManager.AppSettings["calraroDefaultEmail"] ?? string.Empty;
        /// <summary>
        /// A missing config key leaves the email or password as an empty string, and the login
        /// request is still sent with it.
        /// </summary>
        private static readonly string DefaultLoginPassword = ConfigurationManager.AppSettings["calraroDefaultPassword"] ?? string.Empty;

        private static WelvitorAcademyViewModel instance = null;
        /// <summary>
        /// The base address is read when the instance is created, that is on the first getInstance
        /// call.
        /// </summary>
        private ApiInterface ApiInterface = ApiCall.For(UrlUtils.baseCalraroAcademyUrl);

        private WelvitorAcademyViewModel()
        {
        }

        public static WelvitorAcademyViewModel getInstance()
        {
            // The instance is created on the first call and reused afterwards.
            if (instance == null)
                instance = new WelvitorAcademyViewModel();
            return instance;
        }

        public async Task<bool> performDefaultLogin()
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            try
            {
                // The role is sent as an empty string.
                ApiResponse<WelvitorDefaultLoginResponse> res = await ApiInterface.welvitorDefaultUserLogin(new WelvitorLoginRequest()
                {
                    email = DefaultLoginEmail,
                    password = DefaultLoginPassword,
                    role = ""
                });
                // The token is stored only for a success status with a body and a non-empty token.
                // Otherwise DefaultAccessToken keeps its earlier value and the method returns
                // false.
                if (res.IsSuccessStatusCode && res.Content != null && !string.IsNullOrEmpty(res.Content.accessToken))
                {
                    DefaultAccessToken = res.Content.accessToken;
                    return true;
                }
            }
            catch (Exception e) when (e is ApiException || e != null)
            {
                // Any exception is processed and logged, and the method then returns false.
                Helper.ProcessException(e);
            }
            return false;
        }

        public async Task<ExtendedAPIResponse> getBoardsList()
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            // The whole ID array is sent, not only its first element.
            return await ApiCall.Run(() => ApiInterface.getBoards(InstitutionWelvitorID, DefaultAccessToken));
        }

        public async Task<ExtendedAPIResponse> getCalraroPathDetails(string[] groupIds)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            return await ApiCall.Run(() => ApiInterface.getCalraroPathDetails(InstitutionWelvitorID, groupIds, DefaultAccessToken));
        }

        public async Task<ExtendedAPIResponse> getCalraroContent(string[] topicIds, string[] types)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            return await ApiCall.Run(() => ApiInterface.getCalraroContent(InstitutionWelvitorID, topicIds, types, DefaultAccessToken));
        }
    }
}
