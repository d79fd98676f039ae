/*
 * Requests a device registration token through a Refit client that the static constructor builds
 * once against the broadcast base URL, with a logging handler on its HttpClient. The client and
 * the HttpClient are static and shared by all callers, so assigning either property replaces it
 * for every later call. Unlike the other view models, this one does not catch exceptions from the
 * call.
 */
using TELVAREN.Web.Flow.ApiModels;
using Refit;
using System;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using log4net;

namespace TELVAREN.Web.Flow.ViewModels
{
    public class DeviceLoginViewModel
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(DeviceLoginViewModel));

        public static ApiInterface ApiInterface { get; set; } = null;
        public static string AccessToken { get; set; } = string.Empty;
        public static HttpClient HttpClient { get; set; } = null;

        static DeviceLoginViewModel()
        {
            HttpClient = new HttpClient(new HttpLoggingHandler())
            {
                BaseAddress = new Uri(UrlUtils.welvitorBroadcast_URL),
            };
            ApiInterface = RestService.For<ApiInterface>(HttpClient, new RefitSettings(new NewtonsoftJsonContentSerializer()));
        }

        public static async Task<ApiResponse<TokenResponse>> getDeviceRegisterationToken(GenerateTokenRequest body)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);      
            // The Refit ApiResponse is returned as it is, so the caller reads its status and error
            // itself.
            return await ApiInterface.getDeviceRegisterationToken(body);
        }
    }
}
