/*
 * Sends a synchronous form-encoded POST and returns the response body as text. Any failure raises
 * the static HasError event with a null sender, logs the error and throws
 * ApplicationException("Network Error"), which RegisterOnline catches.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using TELVAREN.License.Activater.Activation;

namespace TELVAREN.License.Activater.Utils
{
    class WebHelper
    {
        public static event EventHandler HasError;

        public static string SendHtmlRequest(string urlToRead, string param, WebProxy proxy, int timeout)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(urlToRead);

                // A null proxy means the system default proxy.
                if (proxy == null)
                    request.Proxy = System.Net.WebRequest.DefaultWebProxy;
                else
                    request.Proxy = proxy;

                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                // ContentLength counts characters; Encoding.ASCII writes one byte per character of
                // the digit-and-comma payload, so the count matches the bytes sent.
                request.ContentLength = param.Length;
                // In milliseconds; RegisterOnline passes 10000, which is 10 seconds.
                request.Timeout = timeout;

                var sw = new StreamWriter(request.GetRequestStream(), Encoding.ASCII);
                sw.Write(param);
                sw.Close();

                // HTTP error statuses throw WebException here, and the catch below turns them into
                // the same "Network Error".
                var response = request.GetResponse();
                var sr = new StreamReader(response.GetResponseStream());

                String htmlContent = sr.ReadToEnd();

                sr.Close();

                Console.WriteLine("[License Control] HTML Response: " + htmlContent.ToString());
                
                return (htmlContent.ToString());
            }
            catch (Exception e)
            {
                if (HasError != null)
                    HasError(null, EventArgs.Empty);

                Console.WriteLine("[License Control] " + e.Message);
                Console.WriteLine("[License Control] " + e.StackTrace);

                throw new ApplicationException("Network Error");
            }
        }
    }
}
