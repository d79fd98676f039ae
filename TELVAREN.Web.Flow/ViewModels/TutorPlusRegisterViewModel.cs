/*
 * Wraps a Refit client for the product registration service. registerProduct posts a registration
 * body and turns the response, or any exception, into an ExtendedAPIResponse. IsProductRegistered
 * sends the existence check and reduces its outcome to a bool. Both methods use the one client
 * that the constructor builds.
 */
using System;
using System.Threading.Tasks;
using TELVAREN.Web.Flow.ApiModels;
using Refit;
using TELVAREN.Web.Flow.ApiUtils;

namespace TELVAREN.Web.Flow.ViewModels
{
    public class TutorPlusRegisterViewModel 
    {
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(TutorPlusRegisterViewModel));
        private ApiInterface apiInterface { get; set; }

        /// <summary>
        /// Each instance builds its own HttpClient with the logging handler and the registration
        /// base URL. Refit uses the Newtonsoft serializer so that the JsonProperty names apply.
        /// </summary>
        public TutorPlusRegisterViewModel()
        {
            if (apiInterface == null)
            {
                var client = new System.Net.Http.HttpClient(new HttpLoggingHandler(null));
                client.BaseAddress = new Uri(UrlUtils.tutorPlusProductRegisterUrl);
                apiInterface = RestService.For<ApiInterface>(client, new RefitSettings(new NewtonsoftJsonContentSerializer()));
            }
        }

        public async Task<ExtendedAPIResponse> registerProduct(ProductRegisterRequestBody productRegisterRequestBody)
        {
            log.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name);
            ExtendedAPIResponse extendedAPI = new ExtendedAPIResponse();
            try
            {
                // The filter matches every exception, so the caller always gets a response, with
                // IsSuccessStatusCode false and a processed Error on failure.
                extendedAPI = Helper.ProcessResponse(await apiInterface.postRegisterProduct(productRegisterRequestBody, "allow", "YOUR_API_KEY", "application/json", "application/json"));
            }
            catch(Exception E) when(E is ApiException || E is Exception)
            {
                extendedAPI.IsSuccessStatusCode = false;
                extendedAPI.Error = Helper.ProcessException(E);
            }

            return extendedAPI;
        }

        public async Task<bool> IsProductRegistered (IsProductRegisteredReqBody productRegisterCheckBody)
        {
            log.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name);
            try
            {
                var isProductRegistered = await apiInterface.getIsProductRegistered(productRegisterCheckBody, "allow", "YOUR_API_KEY", "application/json", "application/json");
                // True only when the call succeeds and the service reports exists as true.
                return isProductRegistered.IsSuccessStatusCode && isProductRegistered.Content.exists;
            }
            catch(Exception ex) when(ex is ApiException || ex is Exception)
            {
                // Any failure also yields false, so callers cannot tell a failed request from an
                // unregistered product.
                return false;
            }
        }
    }
}
