using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace ScratchPad.Tests
{
    // HTTP server on 127.0.0.1 answering every request with the reply the test chooses.
    public sealed class LoopbackServer
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Func<string, string, Tuple<int, string>> reply;

        public int Port { get; }
        public string Url => "http://127.0.0.1:" + Port + "/";
        public ConcurrentQueue<Tuple<string, string>> Requests { get; } = new ConcurrentQueue<Tuple<string, string>>();

        // reply(path, body) -> (status, JSON or text)
        public LoopbackServer(Func<string, string, Tuple<int, string>> reply)
        {
            this.reply = reply;
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            listener.BeginGetContext(OnRequest, null);
        }

        private void OnRequest(IAsyncResult ar)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(ar);
                listener.BeginGetContext(OnRequest, null);
            }
            catch (Exception)
            {
                return;
            }
            string body = new StreamReader(context.Request.InputStream).ReadToEnd();
            string path = context.Request.Url.AbsolutePath;
            Requests.Enqueue(Tuple.Create(path, body));
            Tuple<int, string> answer = reply(path, body);
            byte[] bytes = Encoding.UTF8.GetBytes(answer.Item2);
            context.Response.StatusCode = answer.Item1;
            context.Response.ContentType = answer.Item2.StartsWith("{") ? "application/json" : "text/plain";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
