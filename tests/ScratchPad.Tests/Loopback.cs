/*
 * Starts one loopback server for the test run and points every service address of the start path
 * at it. Tests choose the answers by replacing Reply.
 */
using System;
using TELVAREN.License.Activater.Utils;
using TELVAREN.Utils.IO;
using TELVAREN.Web.Flow;
using TestSupport;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ScratchPad.Tests
{
    // One loopback server for the whole run: every service address of the start path points at it.
    public static class Loopback
    {
        public static Func<string, string, Tuple<int, string>> Reply = (path, body) => Tuple.Create(404, "{}");
        public static readonly LoopbackServer Server = Start();

        private static LoopbackServer Start()
        {
            // The lambda reads Reply when a request arrives, not when the server starts, so later
            // assignments by tests take effect.
            LoopbackServer server = new LoopbackServer((path, body) => Reply(path, body));
            UrlUtils.welvitorLogin_URL = server.Url;
            UrlUtils.welvitorBroadcast_URL = server.Url;
            UrlUtils.WelvitorDeviceLoginUrl = server.Url + "device/";
            Globals.ENB.AuthUrlSetting = server.Url + "licence";
            NetworkHelper.ProbeHost = "127.0.0.1:" + server.Port;
            return server;
        }
    }
}
