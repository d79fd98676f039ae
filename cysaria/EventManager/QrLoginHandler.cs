/*
 * Runs a QR-code device login. It first requests a device token over HTTP, then raises an event
 * with the URL to encode in the QR code, and then opens a socket connection with that token. Alert
 * messages from the socket are unescaped, deserialized into a login response and passed on to
 * subscribers. Disposing stops the connection and drops it.
 */
using TELVAREN.Web.Flow;
using TELVAREN.Web.Flow.ApiModels;
using TELVAREN.Web.Flow.ViewModels;
using Newtonsoft.Json;
using Refit;
using SocketIOClient.Arguments;
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace TELVAREN.QUATELOR.ScratchPad.EventManager
{
    public class QrLoginHandler : IDisposable
    {
        /// <summary>
        /// Set once in the constructor; it is sent in the token request and appended to the QR
        /// login URL.
        /// </summary>
        public string UNIQUE_HARDWARE_ID { get; private set; }
        private SocketConnectionHandler ConnectionHandler;
        public event EventHandler<string> GenerateQRCodeEvt;
        public event EventHandler<WelvitorLoginRespModel> WelvitorLoginResponseEvt;

        public QrLoginHandler()
        {
            UNIQUE_HARDWARE_ID = "123456";
        }

        internal void StopConnectionHandler()
        {
            if (ConnectionHandler != null)
            {
                ConnectionHandler.Stop();
                // Clearing the field makes the next StartQrCodeGeneration build a new handler
                // instead of reusing the stopped one.
                ConnectionHandler = null;
            }
        }

        public async void StartQrCodeGeneration()
        {
            var  deviceToken = await GetDeviceToken();
               
            // An empty token means the request failed, so no QR URL is raised and no socket is
            // opened.
            if (!String.IsNullOrEmpty(deviceToken))
            {
                var devUrl = UrlUtils.WelvitorDeviceLoginUrl + UNIQUE_HARDWARE_ID;
                GenerateQRCodeEvt?.Invoke(this, devUrl);
                if (ConnectionHandler == null)
                {
                    ConnectionHandler = new SocketConnectionHandler();
                } 
                ConnectionHandler.Start(UrlUtils.welvitorBroadcast_URL, deviceToken, "");
                ConnectionHandler.StartedEvt += (object s, EventArgs e) =>
                {
                    Console.WriteLine("Login ConnectionHandler_StartedEvt ");

                };
                ConnectionHandler.StoppedEvt += (ResponseArgs res) =>
                {
                    Console.WriteLine("Login ConnectionHandler_StoppedEvt ");

                };
                ConnectionHandler.MessageRecvdEvt += (ResponseArgs res) =>
                {
                    Console.WriteLine("Login ConnectionHandler_MessageRecvdEvt " + res.Text);

                };
                ConnectionHandler.AlertRecvdEvt += (ResponseArgs res) =>
                {
                    HandleAlertRecvdEvt(res);
                };
            }
        }
       

        void HandleAlertRecvdEvt(ResponseArgs args)
        {
            Console.WriteLine("Login HandleAlertRecvdEvt text:" + args.Text);
            // Turns a JSON object sent as an escaped string into a nested object, e.g.
            // "message":"{\"a\":1}" becomes "message":{"a":1}, so it can deserialize into the
            // typed model.
            String txt = Regex.Unescape(args.Text).Replace("\"{", "{").Replace("}\"", "}");
            WelvitorQrLoginResponse welvitorResp = JsonConvert.DeserializeObject<WelvitorQrLoginResponse>(txt);
            // The event fires only when the inner message object is present.
            if (welvitorResp != null && welvitorResp.message != null && welvitorResp.message.message != null)
                WelvitorLoginResponseEvt?.Invoke(this, welvitorResp.message.message);
        }

        private async Task<String> GetDeviceToken()
        {
            dynamic resp = null;

            var reqdata = new GenerateTokenRequest
            {
                hardwareId = UNIQUE_HARDWARE_ID,
                hasRunnerApp = false
            };
            // Request failures are logged here and not rethrown, so the caller sees them only as
            // an empty token.
            try
            {
                resp = await DeviceLoginViewModel.getDeviceRegisterationToken(reqdata);

            }
            catch (Exception ex)
            {
                Console.WriteLine("Message:{0}", ex.Message);
            }

            if (resp != null && resp.Content != null)
            {
                // The response content is treated as a TokenResponse, and its token is read from
                // the data object.
                return (resp.Content as TokenResponse).data.token;
            }
            return "";
        }
        #region IDisposable Support
        public void Dispose()
        {
            StopConnectionHandler();
        }
        #endregion
    }
}
