/*
 * Carries one API call's outcome: body content, error text, success flag and HTTP status.
 */
using System.Net;

namespace TELVAREN.Web.Flow.ApiUtils
{
    public class ExtendedAPIResponse
    {
        public object Content { get; set; }
        public string Error { get; set; }
        public bool IsSuccessStatusCode { get; set; }
        public HttpStatusCode StatusCode { get; set; }
    }
}
