/*
 * Fetches whiteboard contents through a Refit client that the static constructor builds once
 * against the flow base URL, with a logging handler on the shared HttpClient.
 * Helper.ProcessResponse maps the Refit response into an ExtendedAPIResponse. Any exception
 * becomes a failed result that carries Helper.ProcessException text, so it is not thrown to the
 * caller.
 */
using TELVAREN.Web.Flow.ApiUtils;
using Refit;
using System;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using log4net;

namespace TELVAREN.Web.Flow.ViewModels
{
    public class WelvitorFlowViewModel
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(WelvitorFlowViewModel));

        public static ApiInterface ApiInterface { get; set; } = null;
        public static string AccessToken { get; set; } = string.Empty;
        public static HttpClient HttpClient { get; set; } = null;
        public static bool IsBoardOpened { get; set; } = false;

        static WelvitorFlowViewModel()
        {
            HttpClient = new HttpClient(new HttpLoggingHandler())
            {
                BaseAddress = new Uri(UrlUtils.welvitorFlow_URL),
            };
            ApiInterface = RestService.For<ApiInterface>(HttpClient, new RefitSettings(new NewtonsoftJsonContentSerializer()));
        }


        public static async Task<ExtendedAPIResponse> getWhiteBoardContents(string flowid, string institute_id)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            ExtendedAPIResponse extendedAPI = new ExtendedAPIResponse();
            try
            {
                extendedAPI = Helper.ProcessResponse(await ApiInterface.welvitorGetBoardContents(flowid, institute_id));
            }
            catch (Exception e) when (e is ApiException || e != null)
            {
                // The assignment in try never finished, so this is still the fresh object:
                // StatusCode stays 0 and Content stays null.
                extendedAPI.IsSuccessStatusCode = false;
                extendedAPI.Error = Helper.ProcessException(e);
            }
            return extendedAPI;
        }
    }
}
