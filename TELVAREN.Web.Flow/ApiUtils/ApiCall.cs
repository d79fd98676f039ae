/*
 * Builds Refit clients for a base URL and runs their requests. Failures come back as an
 * ExtendedAPIResponse instead of an exception.
 */
using Refit;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace TELVAREN.Web.Flow.ApiUtils
{
    internal static class ApiCall
    {
        internal static ApiInterface For(string baseUrl)
        {
            // Every call makes a new HttpClient that goes through the logging handler, with the
            // base URL fixed at that moment.
            HttpClient client = new HttpClient(new HttpLoggingHandler())
            {
                BaseAddress = new Uri(baseUrl),
            };
            return RestService.For<ApiInterface>(client, new RefitSettings(new NewtonsoftJsonContentSerializer()));
        }

        internal static async Task<ExtendedAPIResponse> Run<T>(Func<Task<ApiResponse<T>>> request)
        {
            ExtendedAPIResponse extendedAPI = new ExtendedAPIResponse();
            try
            {
                // Any exception, including a Refit ApiException, is caught. The result then
                // carries IsSuccessStatusCode false and the processed error.
                extendedAPI = Helper.ProcessResponse(await request());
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
