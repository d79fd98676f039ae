/*
 * Runs the QR sign-in end to end. The device token comes from the loopback server, and the
 * signed-in user arrives as a socket alert from a node socket.io server that echoes back the token
 * the client connected with.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using TELVAREN.QUATELOR.ScratchPad.LicenseControlLogic.ViewModel;
using TELVAREN.Web.Flow;
using TELVAREN.Web.Flow.ApiModels;
using TestSupport;
using Xunit;

namespace ScratchPad.Tests
{
    // QR sign-in of the login window: the device token from the loopback server, the signed-in user
    // as the socket event `alert` from a socket.io server run by node (tests/socketio holds the socket.io package).
    public class QrSignInTests
    {
        /// <summary>
        /// The JavaScript run by node -e emits 'alert' on each connection. Its message is a JSON
        /// string holding the handshake token as access_token and the title 'login'. The server
        /// listens on the port given in process.argv[1] and prints 'ready'.
        /// </summary>
        private const string Server =
            "const http = require('http').createServer(); " +
            "require('socket.io')(http).on('connection', s => s.emit('alert', { message: JSON.stringify(" +
            "{ message: { access_token: s.handshake.query.token, first_name: 'Bea' }, title: 'login' }) })); " +
            "http.listen(+process.argv[1], '127.0.0.1', () => console.log('ready'));";

        [Fact]
        public async Task QrSignIn_HandsOverTheUserOfTheSocketAlert()
        {
            Loopback.Reply = (path, body) => path == "/galileo/token"
                ? Tuple.Create(200, "{\"data\":{\"token\":\"dev-7\"}}")
                : Tuple.Create(404, "{}");
            int port = LoopbackServer.FreePort();
            // The working folder is four levels above the test output folder, so require finds the
            // socket.io package there.
            ProcessStartInfo start = new ProcessStartInfo("node", "-e \"" + Server + "\" " + port)
            {
                WorkingDirectory = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../socketio")),
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            string broadcast = UrlUtils.welvitorBroadcast_URL;
            using (Process node = Process.Start(start))
            {
                try
                {
                    // Waiting for 'ready' makes sure the view model connects only after node is
                    // listening.
                    Assert.Equal("ready", node.StandardOutput.ReadLine());
                    TaskCompletionSource<WelvitorLoginRespModel> user = new TaskCompletionSource<WelvitorLoginRespModel>();
                    using (LoginViewModel vm = new LoginViewModel())
                    {
                        // once the QR code shows, the sign-in socket goes to node
                        vm.GenerateQRCodeEvt += (s, url) => UrlUtils.welvitorBroadcast_URL = "http://127.0.0.1:" + port + "/";
                        vm.WhiteBoardEvent += (s, resp) => user.TrySetResult(resp);
                        await Task.WhenAny(user.Task, Task.Delay(20000));
                    }

                    Assert.True(user.Task.IsCompleted);
                    // dev-7 came from the loopback token reply and made the round trip through
                    // node's handshake query.
                    Assert.Equal("dev-7", (await user.Task).accessToken);
                    Assert.Equal("Bea", (await user.Task).first_name);
                }
                finally
                {
                    // Restores the broadcast address for the other tests and stops node even when
                    // an assertion failed.
                    UrlUtils.welvitorBroadcast_URL = broadcast;
                    if (!node.HasExited)
                        node.Kill();
                }
            }
        }
    }
}
