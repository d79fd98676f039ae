/*
 * Exercises MediaUploader and MediaAsyncUploader against a LoopbackServer: a multipart media
 * upload, its refusals and error texts, a PDF sent by PUT, and a content upload that carries an
 * access token. Each test points a static upload URL at the server and sets the reply status and
 * body. It then checks both the returned model and the method, path, headers and body the server
 * saw. Temporary files are deleted in finally blocks even when an assertion fails.
 */
using System.IO;
using System.Text;
using System.Threading.Tasks;
using TELVAREN.Web.Flow;
using TELVAREN.Web.Flow.ApiModels;
using TELVAREN.WPF.Controls.JSONParser;
using TestSupport;
using Xunit;

namespace Controls.Tests
{
    // One class: the upload addresses are statics.
    public class UploaderTests
    {
        [Fact]
        public async Task UploadStream_PostsMultipart_AndReadsAnswer()
        {
            using (var server = new LoopbackServer())
            {
                // The trailing slash is trimmed because the uploader is expected to add its own
                // path, starting with /einsclass/uploaded.
                UrlUtils.MediaUploadURL = server.Url.TrimEnd('/');
                server.Body = "{\"success\":true,\"errorMsg\":\"\"}";
                var data = new MemoryStream(Encoding.UTF8.GetBytes("PNGDATA"));

                // The file name and file type are expected as headers. Of the six ids after the
                // file name, only "f1" is checked in the body.
                CloudUploadMediaResponse resp = await MediaUploader.UploadStream("image", data, "pic.png", "c1", "k1", "f1", "e1", "p1", "i1");

                Assert.True(resp.success);
                Assert.Equal("POST", server.Method);
                Assert.Equal("/einsclass/uploaded", server.Path);
                Assert.Equal("pic.png", server.Headers["sourcefilename"]);
                Assert.Equal("image", server.Headers["filetype"]);
                Assert.Contains("PNGDATA", server.RequestBody);
                Assert.Contains("\"f1\"", server.RequestBody);
            }
        }

        [Fact]
        public async Task UploadStream_RefusesEmptyStream_AndKeepsRefusalText()
        {
            // No server is started for these two calls, so both refusals must happen before any
            // request is sent.
            var empty = await MediaUploader.UploadStream("image", new MemoryStream(), "a.png", "c", "k", "f", "e", "p", "i");
            Assert.False(empty.success);
            Assert.Equal("stream null!", empty.errorMsg);

            var missing = await MediaUploader.UploadFile("image", Path.Combine(Path.GetTempPath(), "no-such-file.png"), "c", "k", "f", "e", "p", "i");
            Assert.Equal("file does not exists!", missing.errorMsg);

            using (var server = new LoopbackServer())
            {
                UrlUtils.MediaUploadURL = server.Url.TrimEnd('/');
                server.Status = 406;
                server.Body = "{\"success\":false,\"errorMsg\":\"Storage limit\"}";
                // A 406 reply's errorMsg is expected to be passed through, and a null file name is
                // still accepted.
                var resp = await MediaUploader.UploadStream("image", new MemoryStream(new byte[] { 1 }), null, "c", "k", "f", "e", "p", "i");
                Assert.Equal("Storage limit", resp.errorMsg);

                server.Status = 500;
                resp = await MediaUploader.UploadStream("image", new MemoryStream(new byte[] { 1 }), "b.png", "c", "k", "f", "e", "p", "i");
                // A 500 reply is expected to give the fixed text "failed", even though the body
                // still says Storage limit.
                Assert.Equal("failed", resp.errorMsg);
            }
        }

        [Fact]
        public async Task UploadPDFFileStream_MapsStatus()
        {
            string pdf = Path.GetTempFileName();
            File.WriteAllText(pdf, "%PDF-1.4");
            try
            {
                using (var server = new LoopbackServer())
                {
                    // The PDF goes to the exact URL given, by PUT, and the server's default reply
                    // is expected to mean success.
                    var ok = await MediaAsyncUploader.UploadPDFFileStream(server.Url + "pdf", pdf);
                    Assert.True(ok.success);
                    Assert.Equal("PUT", server.Method);

                    server.Status = 406;
                    var full = await MediaAsyncUploader.UploadPDFFileStream(server.Url + "pdf", pdf);
                    Assert.False(full.success);
                    // A 406 reply is expected to map to this fixed message.
                    Assert.Equal("Storage limit exhausted or upload failed", full.errorMsg);
                }
                // Port 1 would fail if contacted, so the empty path must be refused first, with
                // "filepath empty".
                Assert.Equal("filepath empty", (await MediaAsyncUploader.UploadPDFFileStream("http://127.0.0.1:1/", "")).errorMsg);
            }
            finally
            {
                File.Delete(pdf);
            }
        }

        [Fact]
        public async Task UploadContentFile_SendsTokenAndIds()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "notes");
            try
            {
                using (var server = new LoopbackServer())
                {
                    UrlUtils.MyContentUploadURL = server.Url.TrimEnd('/');
                    server.Body = "{\"message\":\"uploaded\",\"id\":\"f-9\"}";
                    var details = new ContentUploadRequestDetails { accessToken = "tok", classId = "k1", instituteId = "i1", teacherId = "t1" };

                    // The token is expected as an access_token header and the ids in the body,
                    // though only t1 is checked. The reply's id comes back in the response model.
                    var resp = await new MediaAsyncUploader().UploadContentFile(file, details);

                    Assert.Equal("f-9", resp.id);
                    Assert.Equal("/api/v1/myFiles/upload", server.Path);
                    Assert.Equal("tok", server.Headers["access_token"]);
                    Assert.Contains("t1", server.RequestBody);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
