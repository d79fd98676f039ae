/*
 * Turns Refit call outcomes into plain values: ProcessResponse copies status, content or error
 * text into an ExtendedAPIResponse, and ProcessException reduces an exception to its message while
 * logging at Debug level.
 */
using TELVAREN.Web.Flow.ApiModels;
using log4net;
using Newtonsoft.Json;
using Refit;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using static System.Console;

namespace TELVAREN.Web.Flow.ApiUtils
{
    public class Helper
    {
        protected static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Reads StatusCode, IsSuccessStatusCode, Content and Error.Message through dynamic
        /// binding, so a missing member fails only at runtime. On success it copies the content and
        /// flag; otherwise it copies only the error message.
        /// </summary>
        public static ExtendedAPIResponse ProcessResponse(dynamic data)
        {
            ExtendedAPIResponse apiResponse = new ExtendedAPIResponse()
            {
                StatusCode = data.StatusCode
            };
            if (data.IsSuccessStatusCode)
            {
                apiResponse.Content = data.Content;
                apiResponse.IsSuccessStatusCode = data.IsSuccessStatusCode;
            }
            else
            {
                apiResponse.Error = data.Error.Message;
            }

            return apiResponse;
        }

        /// <summary>
        /// Any Exception, Refit's ApiException included, has its message returned and its stack
        /// trace logged. A null or non-exception argument returns "Error".
        /// </summary>
        public static string ProcessException(dynamic exe)
        {
            string exectnContent = "Error";
            if (exe is Exception)
            {
                exectnContent = (exe as Exception).Message;
                log.Debug(exectnContent);
                log.Debug((exe as Exception).StackTrace);
            }
            else if (exe is ApiException)
            {
                exectnContent = (exe as ApiException).Message;
                log.Debug(exectnContent);
                log.Debug((exe as ApiException).StackTrace);
            }

            return exectnContent;
        }
    }
}
