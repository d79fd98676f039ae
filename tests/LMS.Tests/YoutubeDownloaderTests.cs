/*
 * Drives the YouTube downloader against a local HTTP server that streams a fixed byte array in
 * 4096-byte chunks. Each test starts a download into a temp folder and waits for the
 * DownloadCompleted event, captured in a TaskCompletionSource. The server records every Range
 * header it receives, so the pause test can show the second request resuming at the partial file's
 * length. ChunkDelay slows streaming so that pause and cancel land mid-download, and Status makes
 * the server answer with an error instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using TELVAREN.LMS.Logic.Youtube;
using Xunit;

namespace LMS.Tests
{
    public class YoutubeDownloaderTests : IDisposable
    {
        private readonly string Folder = Path.Combine(Path.GetTempPath(), "lms-dl-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// 200000 bytes is 49 chunks of up to 4096, enough for several progress steps; the i * 7
        /// pattern lets a wrong offset show up as differing bytes.
        /// </summary>
        private readonly byte[] Data = Enumerable.Range(0, 200000).Select(i => (byte)(i * 7)).ToArray();
        private readonly LoopbackServer Server;
        private readonly YoutubeDownloader Downloader = new YoutubeDownloader();
        /// <summary>
        /// TrySetResult keeps the first completion only, so a second event cannot throw on the
        /// test's event thread.
        /// </summary>
        private readonly TaskCompletionSource<DownloadCompletedEventArgs> Completed = new TaskCompletionSource<DownloadCompletedEventArgs>();
        private readonly List<int> Percents = new List<int>();

        public YoutubeDownloaderTests()
        {
            Directory.CreateDirectory(Folder);
            Server = new LoopbackServer(Data);
            Downloader.DownloadCompleted += (s, e) => Completed.TrySetResult(e);
        }

        public void Dispose()
        {
            Server.Dispose();
            Directory.Delete(Folder, true);
        }

        private string Target { get { return Path.Combine(Folder, "lesson.mp4"); } }

        private void Start()
        {
            // Saved as "lesson" with extension "mp4", which is the Target path checked by the
            // tests.
            var info = new YoutubeVideoInfo() { Extention = "mp4", DownloadUrl = Server.Url, VideoTitle = "Lesson" };
            Downloader.Download(info, Folder, "lesson");
        }

        private DownloadCompletedEventArgs WaitCompleted()
        {
            // Waits up to 20 seconds so a hung download fails the test instead of blocking it.
            Assert.True(Completed.Task.Wait(20000), "download did not complete");
            return Completed.Task.Result;
        }

        [Fact]
        public void Download_WritesTheFile_WithProgressTo100()
        {
            Downloader.ProgressChanged += (s, e) => { lock (Percents) Percents.Add(e.Percent); };

            Start();
            var result = WaitCompleted();

            Assert.Null(result.Error);
            Assert.False(result.IsCancelled);
            Assert.Equal(Data, File.ReadAllBytes(Target));
            Assert.Equal(100, Percents.Last());
            // Progress values must never go down; OrderBy is stable, so repeated equal percentages
            // still pass.
            Assert.Equal(Percents.OrderBy(p => p), Percents);
        }

        [Fact]
        public void PauseAndContinue_ResumesAtTheByteOffset()
        {
            Server.ChunkDelay = 10;
            var paused = new ManualResetEventSlim();
            Downloader.ProgressChanged += (s, e) =>
            {
                // Pauses once, at the first report of 20% or more; the event guards against
                // pausing again on later reports.
                if (e.Percent >= 20 && !paused.IsSet)
                {
                    Downloader.Pause();
                    paused.Set();
                }
            };

            Start();
            Assert.True(paused.Wait(20000));
            // Gives the paused download time to stop writing before the file length is taken as
            // the resume offset.
            Thread.Sleep(300);
            long offset = new FileInfo(Target).Length;
            Server.ChunkDelay = 0;
            Downloader.Continue();
            var result = WaitCompleted();

            Assert.Null(result.Error);
            Assert.InRange(offset, 1, Data.Length - 1);
            // Exactly two requests reach the server: the first without a Range header, the second
            // asking for "bytes=offset-".
            Assert.Equal(new[] { null, "bytes=" + offset + "-" }, Server.Ranges);
            Assert.Equal(Data, File.ReadAllBytes(Target));
        }

        [Fact]
        public void Cancel_StopsAndDeletesThePartialFile()
        {
            Server.ChunkDelay = 10;
            var started = new ManualResetEventSlim();
            Downloader.ProgressChanged += (s, e) => started.Set();

            Start();
            Assert.True(started.Wait(20000));
            // Cancelling mid-stream must still raise DownloadCompleted, flagged as cancelled, and
            // leave no partial file behind.
            Downloader.Cancel();
            var result = WaitCompleted();

            Assert.True(result.IsCancelled);
            Assert.False(File.Exists(Target));
        }

        [Fact]
        public void HttpError_ReachesError()
        {
            // Any status other than 200 makes the server answer with that code and an empty body.
            Server.Status = 404;

            Start();
            var result = WaitCompleted();

            Assert.NotNull(result.Error);
            Assert.False(result.IsCancelled);
        }
    }

    /// <summary>
    /// Serves one byte array on 127.0.0.1, honouring "Range: bytes=N-".
    /// </summary>
    public class LoopbackServer : IDisposable
    {
        private readonly HttpListener Listener = new HttpListener();
        private readonly byte[] Data;
        public readonly List<string> Ranges = new List<string>();
        /// <summary>
        /// Volatile because the test thread changes these while request tasks read them.
        /// </summary>
        public volatile int ChunkDelay;
        public volatile int Status = 200;
        public string Url { get; private set; }

        public LoopbackServer(byte[] data)
        {
            Data = data;
            // Binding a TcpListener to port 0 lets the OS pick a free port, which is then released
            // and reused for the HttpListener prefix.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/video/";
            Listener.Prefixes.Add(Url);
            Listener.Start();
            // Serving runs in the background so the constructor returns as soon as the listener is
            // started.
            Task.Run(() => Serve());
        }

        private void Serve()
        {
            while (Listener.IsListening)
            {
                HttpListenerContext context;
                // GetContext throws once Dispose closes the listener, which ends the loop.
                try { context = Listener.GetContext(); }
                catch (Exception) { return; }
                // Each request is answered on its own task, so a slow, delayed stream does not
                // block the resumed request.
                Task.Run(() => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                string range = context.Request.Headers["Range"];
                lock (Ranges) Ranges.Add(range);
                if (Status != 200)
                {
                    response.StatusCode = Status;
                    return;
                }
                // Parses only open-ended ranges: "bytes=" is six characters, so "bytes=8192-"
                // yields 8192.
                int offset = range == null ? 0 : int.Parse(range.Substring(6).TrimEnd('-'));
                if (range != null)
                {
                    response.StatusCode = 206;
                    response.AddHeader("Content-Range", "bytes " + offset + "-" + (Data.Length - 1) + "/" + Data.Length);
                }
                // Content length is the bytes from the offset to the end, e.g. 200000 - 8192 =
                // 191808.
                response.ContentLength64 = Data.Length - offset;
                for (int i = offset; i < Data.Length; i += 4096)
                {
                    response.OutputStream.Write(Data, i, Math.Min(4096, Data.Length - i));
                    response.OutputStream.Flush();
                    // Flushing each chunk and then sleeping spreads the body over time so the
                    // client sees gradual progress.
                    if (ChunkDelay > 0) Thread.Sleep(ChunkDelay);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Closing happens on every path; errors are ignored because a paused or cancelled
                // client may already have dropped the connection.
                try { response.Close(); } catch (Exception) { }
            }
        }

        public void Dispose()
        {
            Listener.Close();
        }
    }
}
