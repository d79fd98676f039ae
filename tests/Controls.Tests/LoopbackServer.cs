using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Controls.Tests
{
    // Answers every request with one canned status/body and keeps the last request seen.
    internal sealed class LoopbackServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public string Url { get; }
        public int Status { get; set; } = 200;
        public string Body { get; set; } = "{}";
        public string Method { get; private set; }
        public string Path { get; private set; }
        public string Query { get; private set; }
        public WebHeaderCollection Headers { get; } = new WebHeaderCollection();
        public string RequestBody { get; private set; }

        public LoopbackServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = $"http://127.0.0.1:{port}";
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            Task.Run(Loop);
        }

        private async Task Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await listener.GetContextAsync(); }
                catch { return; }
                Method = ctx.Request.HttpMethod;
                Path = ctx.Request.Url.AbsolutePath;
                Query = ctx.Request.Url.Query;
                Headers.Clear();
                Headers.Add(ctx.Request.Headers);
                using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                    RequestBody = reader.ReadToEnd();
                byte[] data = Encoding.UTF8.GetBytes(Body);
                ctx.Response.StatusCode = Status;
                ctx.Response.ContentType = "application/json";
                ctx.Response.ContentLength64 = data.Length;
                ctx.Response.OutputStream.Write(data, 0, data.Length);
                ctx.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
