using Refit;
using System;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using log4net;
using TELVAREN.Web.Flow.ApiModels;

namespace TELVAREN.Web.Flow.ViewModels
{
    public class CloudRecoViewModel
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(CloudRecoViewModel));

        public static ApiInterface ApiInterface { get; set; } = null;
        public static HttpClient HttpClient { get; set; } = null;

        static CloudRecoViewModel()
        {
            HttpClient = new HttpClient(new HttpLoggingHandler())
            {
                BaseAddress = new Uri(UrlUtils.myScriptCloud_URL),
            };
            ApiInterface = RestService.For<ApiInterface>(HttpClient, new RefitSettings(new NewtonsoftJsonContentSerializer()));
        }

        public static async Task<ApiResponse<HttpContent>> getMathRecoData(CloudRecoRequestModel body)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            return await ApiInterface.getMathRecoData(body);
        }

        public static async Task<ApiResponse<CloudTextRecoModel>> getTextRecoData(CloudRecoRequestModel body)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            return await ApiInterface.getTextRecoData(body);
        }
    }
}
