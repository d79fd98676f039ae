/*
 * Logs at debug level each HTTP request and its response status, then passes the response on
 * unchanged.
 */
using log4net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace TELVAREN.Web.Flow
{
    public class HttpLoggingHandler : DelegatingHandler
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(HttpLoggingHandler));

        /// <summary>
        /// Without an inner handler it creates its own HttpClientHandler, so it can be handed
        /// straight to an HttpClient, as ApiCall.For does.
        /// </summary>
        public HttpLoggingHandler(HttpMessageHandler innerHandler = null)
            : base(innerHandler ?? new HttpClientHandler())
        {
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            log.Debug($"Request: {request.Method} {request.RequestUri}");
            HttpResponseMessage response = await base.SendAsync(request, cancellationToken);
            // The status is logged both as a number and as a name, such as "404 NotFound". If the
            // send throws, no response line is logged.
            log.Debug($"Response: {request.Method} {request.RequestUri} {(int)response.StatusCode} {response.StatusCode}");
            return response;
        }
    }
}
