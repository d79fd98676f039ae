using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Libraries.Tests
{
    // HTTP stand-in on 127.0.0.1: records each request and answers with Reply(path+query, body)
    sealed class LoopbackServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public readonly string Url;
        public readonly List<string> Requests = new List<string>();
        public readonly List<string> Bodies = new List<string>();
        readonly Func<string, string, Tuple<int, string>> Reply;

        public LoopbackServer(Func<string, string, Tuple<int, string>> reply)
        {
            Reply = reply;
            Url = "http://127.0.0.1:" + FreePort() + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            listener.BeginGetContext(OnRequest, null);
        }

        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        void OnRequest(IAsyncResult ar)
        {
            HttpListenerContext ctx;
            try { ctx = listener.EndGetContext(ar); listener.BeginGetContext(OnRequest, null); }
            catch (Exception) { return; }
            string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
            string path = ctx.Request.Url.PathAndQuery;
            lock (Requests) { Requests.Add(path); Bodies.Add(body); }
            Tuple<int, string> answer = Reply(path, body);
            byte[] data = Encoding.UTF8.GetBytes(answer.Item2);
            ctx.Response.StatusCode = answer.Item1;
            ctx.Response.ContentType = "application/json";
            ctx.Response.ContentLength64 = data.Length;
            ctx.Response.OutputStream.Write(data, 0, data.Length);
            ctx.Response.Close();
        }

        public void Dispose() { listener.Close(); }
    }
}
