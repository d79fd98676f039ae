/*
 * Fetches and clears notifications on the broadcast service through a shared static client. Both
 * calls report failure in the ExtendedAPIResponse and do not throw.
 */
using Refit;
using System;
using System.Reflection;
using System.Threading.Tasks;
using log4net;
using TELVAREN.Web.Flow.ApiModels;
using TELVAREN.Web.Flow.ApiUtils;

namespace TELVAREN.Web.Flow.ViewModels
{
    public class NotificationApiViewModel
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(NotificationApiViewModel));

        private static readonly ApiInterface ApiInterface = ApiCall.For(UrlUtils.welvitorBroadcast_URL);

        public static async Task<ExtendedAPIResponse> fetchNotification(FetchNotificationRequest request)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            ExtendedAPIResponse extendedAPI = new ExtendedAPIResponse();
            try
            {
                // Only the receiver type is sent with this call.
                ApiResponse<NotificationResponseModel> res = await ApiInterface.getAllNotification(request.receiverType);
                extendedAPI = Helper.ProcessResponse(res);
                // On success Content is replaced by the payload's data member, or by null if the
                // body is missing. On failure the processed response is left as it is.
                if (extendedAPI.IsSuccessStatusCode)
                    extendedAPI.Content = res.Content?.data;
            }
            catch (Exception e) when (e is ApiException || e != null)
            {
                extendedAPI.IsSuccessStatusCode = false;
                extendedAPI.Error = Helper.ProcessException(e);
            }
            return extendedAPI;
        }

        public static async Task<ExtendedAPIResponse> clearNotification(ClearNotificationRequest request)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            // ApiCall.Run is enough here because the processed response is returned without
            // changes.
            return await ApiCall.Run(() => ApiInterface.clearNotification(request));
        }
    }
}
