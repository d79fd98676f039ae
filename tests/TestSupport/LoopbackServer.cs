/*
 * Runs a throwaway HTTP endpoint for tests. The constructor picks a free port, starts an
 * HttpListener on it and queues one asynchronous accept. Each OnRequest queues the next accept,
 * records the request in the shared properties and in Requests, then answers from Files or from
 * the reply function. The last-request properties are overwritten by each request without locking,
 * so under concurrent requests they may mix values from different requests. Dispose closes the
 * listener, and an accept that then throws is caught, which ends the loop.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace TestSupport
{
    // HTTP server on 127.0.0.1: serves Files[path] when present, else Reply(path and query, body),
    // by default Status/Body; keeps every request and the details of the last one.
    public sealed class LoopbackServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Func<string, string, Tuple<int, string>> reply;

        public int Port { get; }
        public string Url => "http://127.0.0.1:" + Port + "/";
        public int Status { get; set; } = 200;
        public string Body { get; set; } = "{}";
        public Dictionary<string, byte[]> Files { get; } = new Dictionary<string, byte[]>();
        public ConcurrentQueue<Tuple<string, string>> Requests { get; } = new ConcurrentQueue<Tuple<string, string>>();
        public string Method { get; private set; }
        public string Path { get; private set; }
        public string Query { get; private set; }
        public NameValueCollection Headers { get; private set; }
        public string RequestBody { get; private set; }

        public LoopbackServer(Func<string, string, Tuple<int, string>> reply = null)
        {
            // The default reply reads Status and Body when each request arrives, so a test can
            // change them after construction.
            this.reply = reply ?? ((path, body) => Tuple.Create(Status, Body));
            Port = FreePort();
            listener.Prefixes.Add(Url);
            listener.Start();
            listener.BeginGetContext(OnRequest, null);
        }

        /// <summary>
        /// Binding to port 0 lets the OS assign a free loopback port, which is read and then
        /// released for HttpListener to bind.
        /// </summary>
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private void OnRequest(IAsyncResult ar)
        {
            HttpListenerContext ctx;
            // The next accept is queued before this request is handled, so requests can overlap.
            // Any exception here, such as one after Dispose, ends the loop without sending a
            // response.
            try { ctx = listener.EndGetContext(ar); listener.BeginGetContext(OnRequest, null); }
            catch (Exception) { return; }
            string body;
            using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            Method = ctx.Request.HttpMethod;
            Path = ctx.Request.Url.AbsolutePath;
            Query = ctx.Request.Url.Query;
            Headers = new NameValueCollection(ctx.Request.Headers);
            RequestBody = body;
            Requests.Enqueue(Tuple.Create(ctx.Request.Url.PathAndQuery, body));

            byte[] data;
            // Keys have no leading slash and no query, so a request for /img/a.png?x=1 looks up
            // "img/a.png". A file reply keeps the default status and gets no content type.
            if (!Files.TryGetValue(ctx.Request.Url.AbsolutePath.TrimStart('/'), out data))
            {
                // The reply gets the path with its query, e.g. "/api?q=1", together with the UTF-8
                // request body.
                Tuple<int, string> answer = reply(ctx.Request.Url.PathAndQuery, body);
                ctx.Response.StatusCode = answer.Item1;
                ctx.Response.ContentType = "application/json";
                data = Encoding.UTF8.GetBytes(answer.Item2);
            }
            ctx.Response.ContentLength64 = data.Length;
            ctx.Response.OutputStream.Write(data, 0, data.Length);
            ctx.Response.Close();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
