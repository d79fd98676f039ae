/*
 * Fetches the PhET widget list through a static client. Any failure comes back inside the
 * ExtendedAPIResponse.
 */
using System.Reflection;
using System.Threading.Tasks;
using log4net;
using TELVAREN.Web.Flow.ApiUtils;

namespace TELVAREN.Web.Flow.ViewModels
{
    public class PhETViewModel
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(PhETViewModel));

        private static readonly ApiInterface ApiInterface = ApiCall.For(UrlUtils.welvitorLogin_URL);

        public static async Task<ExtendedAPIResponse> getPhETWidgets()
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            return await ApiCall.Run(() => ApiInterface.getPhETData());
        }
    }
}
