/*
 * Sends handwriting recognition requests for math and for text through a shared static client.
 * Exceptions are not caught here, so callers must handle them.
 */
using Refit;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using log4net;
using TELVAREN.Web.Flow.ApiModels;
using TELVAREN.Web.Flow.ApiUtils;

namespace TELVAREN.Web.Flow.ViewModels
{
    public class CloudRecoViewModel
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(CloudRecoViewModel));

        /// <summary>
        /// This static client is built the first time the class is used, so it uses the address as
        /// it was at that moment.
        /// </summary>
        private static readonly ApiInterface ApiInterface = ApiCall.For(UrlUtils.myScriptCloud_URL);

        public static async Task<ApiResponse<HttpContent>> getMathRecoData(CloudRecoRequestModel body)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            // Math results come back as raw HttpContent for the caller to read. Text results come
            // back deserialised into CloudTextRecoModel.
            return await ApiInterface.getMathRecoData(body);
        }

        public static async Task<ApiResponse<CloudTextRecoModel>> getTextRecoData(CloudRecoRequestModel body)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            return await ApiInterface.getTextRecoData(body);
        }
    }
}
