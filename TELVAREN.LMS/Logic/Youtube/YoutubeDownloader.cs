/*
 * Downloads one chosen stream to a file, resuming from the bytes already on disk. Download,
 * Continue and Cancel each chain a step onto Worker, so a new step starts only after the previous
 * one has ended. Pause and Cancel signal the current CancellationTokenSource, which aborts the
 * transfer. A paused run keeps its partial file, and Continue later requests the rest with an HTTP
 * Range header. Progress and completion events are raised on the worker thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace TELVAREN.LMS.Logic.Youtube
{
    /// <summary>
    /// Downloads one stream to a file on a worker; can pause, continue (HTTP Range) and cancel.
    /// Events are raised off the UI thread.
    /// </summary>
    public class YoutubeDownloader
    {
        private static readonly HttpClient Client = new HttpClient();

        public event DownloadProgressChangedEventHandler ProgressChanged;
        public event DownloadCompletedEventHandler DownloadCompleted;

        private YoutubeVideoInfo Info;
        private string FilePath;
        private CancellationTokenSource Stopper;
        /// <summary>
        /// Starts as a completed task, so the first ContinueWith runs at once.
        /// </summary>
        private Task Worker = Task.FromResult(0);

        public IList<YoutubeVideoInfo> GetQualityList(string url)
        {
            return YoutubeUrlParser.GetYouTubeVideoUrls(url).ToList();
        }

        public void Download(YoutubeVideoInfo info, string folder, string fileNameNoExt)
        {
            Info = info;
            // An earlier file of that name is deleted so that the first run starts at offset 0
            // instead of appending to it.
            FilePath = System.IO.Path.Combine(folder, fileNameNoExt + "." + info.Extention);
            if (System.IO.File.Exists(FilePath))
            {
                System.IO.File.Delete(FilePath);
            }
            Continue();
        }

        public void Pause()
        {
            // Only requests a stop; the running step then ends without raising any event.
            Stopper.Cancel();
        }

        public void Continue()
        {
            // Each run captures its own source, so a later Continue that replaces Stopper does not
            // affect an earlier run's token.
            var stopper = new CancellationTokenSource();
            Stopper = stopper;
            // Unwrap makes Worker wait for the whole async run, not only for its start.
            Worker = Worker.ContinueWith(t => Run(stopper.Token)).Unwrap();
        }

        public void Cancel()
        {
            Stopper.Cancel();
            // The delete waits until the running step has ended, then the completed event reports
            // a cancel.
            Worker = Worker.ContinueWith(t =>
            {
                System.IO.File.Delete(FilePath);
                OnCompleted(true, null);
            });
        }

        private async Task Run(CancellationToken token)
        {
            // A run queued behind a pause that has already been signalled does nothing.
            if (token.IsCancellationRequested)
            {
                return;
            }
            // The bytes already on disk are the resume point.
            long offset = System.IO.File.Exists(FilePath) ? new FileInfo(FilePath).Length : 0;
            try
            {
                var request = new HttpRequestMessage(HttpMethod.Get, Info.DownloadUrl);
                if (offset > 0)
                {
                    // Requests the bytes from offset to the end, e.g. 'bytes=500000-' after 500000
                    // bytes.
                    request.Headers.Range = new RangeHeaderValue(offset, null);
                }
                // Headers are read first so the body can be streamed in chunks. The registration
                // disposes the response on cancel so that an open read ends.
                using (var response = await Client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token))
                using (token.Register(() => response.Dispose()))
                {
                    response.EnsureSuccessStatusCode();
                    // A server that ignores Range answers 200 with the whole body, so the file is
                    // rewritten from the start instead of appended to.
                    if (response.StatusCode != HttpStatusCode.PartialContent)
                    {
                        offset = 0;
                    }
                    long? length = response.Content.Headers.ContentLength;
                    // Content-Length counts only the part sent, so the offset is added back: 400
                    // bytes on disk plus 600 sent give a total of 1000. Without a length the total
                    // is -1.
                    long total = length.HasValue ? offset + length.Value : -1;
                    using (var input = await response.Content.ReadAsStreamAsync())
                    using (var output = new FileStream(FilePath, offset > 0 ? FileMode.Append : FileMode.Create, FileAccess.Write))
                    {
                        byte[] buffer = new byte[16384];
                        long done = offset;
                        int last = -1;
                        int read;
                        while ((read = await input.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
                        {
                            output.Write(buffer, 0, read);
                            done += read;
                            // For example, 250 of 1000 bytes gives 25.
                            int percent = total > 0 ? (int)(done * 100 / total) : 0;
                            // An event is raised only when the whole percent changes, not for
                            // every 16 KB buffer.
                            if (percent != last && ProgressChanged != null)
                            {
                                ProgressChanged(this, new DownloadProgressChangedEventArgs(percent));
                            }
                            last = percent;
                        }
                    }
                }
                // A stop that arrives after the last byte still counts as a pause or cancel, not
                // as success.
                token.ThrowIfCancellationRequested();
                OnCompleted(false, null);
            }
            catch (Exception) when (token.IsCancellationRequested)
            {
                // paused or cancelled: the file keeps what came so far
            }
            catch (Exception ex)
            {
                // Any other failure, including a non-success status, ends the download with its
                // error.
                OnCompleted(false, ex);
            }
        }

        private void OnCompleted(bool cancelled, Exception error)
        {
            if (DownloadCompleted != null)
            {
                DownloadCompleted(this, new DownloadCompletedEventArgs(cancelled, error));
            }
        }
    }
}
