using Refit;
using System;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using log4net;
using TELVAREN.Web.Flow.ApiUtils;

namespace TELVAREN.Web.Flow.ViewModels
{
    public class PhETViewModel
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(PhETViewModel));

        public static ApiInterface ApiInterface { get; set; } = null;
        public static HttpClient HttpClient { get; set; } = null;

        static PhETViewModel()
        {
            HttpClient = new HttpClient(new HttpLoggingHandler())
            {
                BaseAddress = new Uri(UrlUtils.welvitorLogin_URL),
            };
            ApiInterface = RestService.For<ApiInterface>(HttpClient, new RefitSettings(new NewtonsoftJsonContentSerializer()));
        }

        public static async Task<ExtendedAPIResponse> getPhETWidgets()
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            ExtendedAPIResponse extendedAPI = new ExtendedAPIResponse();
            try
            {
                extendedAPI = Helper.ProcessResponse(await ApiInterface.getPhETData());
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
