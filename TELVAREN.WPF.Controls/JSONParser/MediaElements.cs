/*
 * Converts coordinates between a fixed 1280x720 reference space and the primary screen, and
 * provides routines that upload local files or streams to remote media services. UploadFile opens
 * a file and hands it to the HttpClient-based UploadStream, which posts a multipart form made of a
 * JSON details part and a file part. The second UploadStream overload, UploadContentFile and
 * UploadPDFFileStream use RestSharp instead. In the methods that check for them, missing files,
 * empty streams and unexpected status codes come back as failure objects rather than exceptions.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Net;
using System.Web;
using System.IO;
using RestSharp;
using System.Threading;
using System.Net.Http;
using TELVAREN.Web.Flow;
using TELVAREN.Web.Flow.ApiModels;

namespace TELVAREN.WPF.Controls.JSONParser
{
    /// <summary>
    /// Maps between the 1280x720 reference layout and the primary screen size by plain ratios; each
    /// pair of methods converts in opposite directions.
    /// </summary>
    public class DispUtil
    {
        public static Tuple<double, double> DevicePixelsToDisplayPixels(double Width, double Height)
        {
            // On a 1920x1080 screen the factor is 1.5 on both axes, so (640,360) becomes
            // (960,540); on a screen with a different aspect ratio, the two axes scale by
            // different factors.
            double scaledWidth = ((System.Windows.SystemParameters.PrimaryScreenWidth) / 1280d) * Width;
            double scaledHeight = ((System.Windows.SystemParameters.PrimaryScreenHeight) / 720d) * Height;
            return new Tuple<double, double>(scaledWidth, scaledHeight);
        }

        public static Tuple<double, double> DisplayPixelsToDevicePixels(double Width, double Height)
        {
            // Inverse of the method above: (960,540) on a 1920x1080 screen gives back (640,360).
            double scaledWidth = (1280d * Width) / System.Windows.SystemParameters.PrimaryScreenWidth;
            double scaledHeight = (720d * Height) / System.Windows.SystemParameters.PrimaryScreenHeight;
            return new Tuple<double, double>(scaledWidth, scaledHeight);
        }

        /// <summary>
        /// Text sizes use the width ratio only, so a value scales the same whatever the screen
        /// height; 20 becomes 30 on a 1920-wide screen.
        /// </summary>
        public static double DevicePixelsToDisplayPixelsText(double value)
        {
            return ((double)(System.Windows.SystemParameters.PrimaryScreenWidth) / 1280d) * value;
        }

        public static double DisplayPixelsToDevicePixelsText(double value)
        {
            return (1280d * value) / System.Windows.SystemParameters.PrimaryScreenWidth;
        }
    }

    public class MediaUploader
    {
        /// <summary>
        /// Being async void, this method cannot be awaited, and callers never see its failures.
        /// Every exception, including a missing file in ReadAllBytes, is caught and written to the
        /// console. The whole file is read into memory and passed to MediaUploadModel with a MIME
        /// type guessed from srcFilename.
        /// </summary>
        public static async void UploadFile2(string srcFilename, string fileType,string filePath, string creatorId, string classId, string flowId, string elementId, string pageId)
        {
            try
            {
                MediaUploadModel muObj = new MediaUploadModel();
                MediaRequestDetails mediaDetails = new MediaRequestDetails(creatorId, classId, flowId, elementId, pageId, "");
         
                byte[] fileContent = File.ReadAllBytes(filePath);

                string mimeType = MimeMapping.MimeUtility.GetMimeMapping(srcFilename);
                string filename = srcFilename;
                var resp = await muObj.UploadMediaFile(fileContent, mediaDetails, filename, fileType, mimeType);
                if (resp != null)
                {
                    System.Console.WriteLine("Got response after upload to server");
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("upload failed:" + ex.Message);
            }
        }

        /// <summary>
        /// Returns a failure object when the file is absent; otherwise it sends only the file name,
        /// not the full path, as the upload filename.
        /// </summary>
        public static async System.Threading.Tasks.Task<CloudUploadMediaResponse> UploadFile(string fileType, string filePath, string creatorId, string classId, string flowId, string elementId, string pageId, string instituteWelvitorId)
        {

            if ( File.Exists(filePath))
            {
                // The await sits inside the using block, so the file stays open until UploadStream
                // finishes and is closed afterwards.
                using (FileStream fileStream = File.OpenRead(filePath))
                {
                    string filename = Path.GetFileName(filePath);
                    return await UploadStream( fileType,  fileStream, filename,  creatorId,  classId,  flowId,  elementId,  pageId,  instituteWelvitorId);
                }
            }
            return new CloudUploadMediaResponse() { success = false, errorMsg = "file does not exists!" };
        }

        public static async System.Threading.Tasks.Task<CloudUploadMediaResponse> UploadStream(string fileType, Stream stream, string filename, 
                string creatorId, string classId, string flowId, string elementId, string pageId, string instituteWelvitorId)
        {
            // The stream must support Length and Seek; a null or zero-length stream yields a
            // failure object without any request being sent.
            if ( stream == null || (stream !=null && stream.Length <= 0))
            {
                return new CloudUploadMediaResponse() { success = false, errorMsg = "stream null!" };
            }
            if ( string.IsNullOrEmpty(filename))
            {
                // Without a name, a random GUID with a .png extension is used, and that extension
                // also decides the MIME type looked up below.
                filename = Guid.NewGuid().ToString() + ".png";
            }

            // The handler, client and form content are created for each call and disposed when the
            // method returns.
            using (var httpClientHandler = new HttpLoggingHandler(null))
            using (var client = new HttpClient(httpClientHandler))
            using (var content = new MultipartFormDataContent())
            {
                // Filename, file type and MIME type travel as default request headers on this
                // client, in addition to the form parts.
                client.DefaultRequestHeaders.Add("User-Agent", "Welvitor UploadMedia Api");
                client.DefaultRequestHeaders.Add("sourcefilename", filename);
                client.DefaultRequestHeaders.Add("filetype", fileType);
                client.DefaultRequestHeaders.Add("Accept", "application/json");
                string mimeType = MimeMapping.MimeUtility.GetMimeMapping(filename);
                client.DefaultRequestHeaders.Add("mimeType", mimeType);
             
                // First form part, named action: the request details serialized to JSON, with its
                // Content-Type replaced to declare UTF-8 JSON.
                var stringContent =
                    new System.Net.Http.StringContent(JsonConvert.SerializeObject(new MediaRequestDetails(creatorId, classId, flowId, elementId, pageId, instituteWelvitorId)));
                stringContent.Headers.Remove("Content-Type");
                stringContent.Headers.Add("Content-Type", "application/json; charset=utf-8");
                stringContent.Headers.Add("Content-Disposition", "form-data; name=\"action\"");
                content.Add(stringContent, "action");
                // Rewinds so the whole stream is sent even if its position was moved before this
                // call.
                stream.Seek(0, SeekOrigin.Begin);
                var streamContent = new StreamContent(stream);
                streamContent.Headers.Remove("Content-Type");
                streamContent.Headers.Add("Content-Type", "application/octet-stream");
                // Second part: the raw bytes as application/octet-stream, with an explicit
                // Content-Disposition naming the part and the file.
                streamContent.Headers.Add("Content-Disposition", "form-data; name=\"uploaded\"; filename=\""+filename+"\"" );

                content.Add(streamContent, "file", filename);
              
                // Posts to the /einsclass/uploaded path under UrlUtils.MediaUploadURL.
                var response = await client.PostAsync(UrlUtils.MediaUploadURL + "/einsclass/uploaded",  content);
                var resultContent = response.Content.ReadAsStringAsync();
                System.Console.WriteLine("upload status code:" + response.StatusCode);
                // Default result, kept for any status other than OK or NotAcceptable.
                CloudUploadMediaResponse resp = new CloudUploadMediaResponse() { success = false, errorMsg = "failed" };
                switch (response.StatusCode)
                {
                    // Both OK and NotAcceptable carry a JSON body that becomes the result, so a
                    // NotAcceptable reply reports whatever success flag and error message the
                    // server put in it.
                    case System.Net.HttpStatusCode.OK:
                    case System.Net.HttpStatusCode.NotAcceptable:
                        {
                            CloudUploadMediaResponse api_resp=
                                    JsonConvert.DeserializeObject<CloudUploadMediaResponse>(resultContent.Result);
                            System.Console.WriteLine(api_resp.success.ToString() + ", err:" + api_resp.errorMsg);
                            resp = api_resp;
                            break;
                        }
                    default:
                        {
                            System.Console.WriteLine("resp failed:" + resultContent.Result);
                            break;
                        }
                }
                return resp;
            }
        }

        /// <summary>
        /// Overload for page backgrounds: filename is a local path given to RestSharp, which reads
        /// the file and sends it as the uploaded part next to the id fields. The response body is
        /// deserialized without any check of the status code.
        /// </summary>
        public static async System.Threading.Tasks.Task<BgUploadMediaResponse> UploadStream( string filename,
                    string creatorId, string flowId, string pageId, string instituteWelvitorId, string classWelvitorId)
        {
            BackgroundRequestDetails bgReqDetails = new BackgroundRequestDetails() { flowId = flowId, pageId = pageId,
                 instituteWelvitorId=instituteWelvitorId, classWelvitorId=classWelvitorId, creatorId=creatorId};
            var cl = new RestClient(UrlUtils.MediaUploadURL + "/einsclass/uploadBackground");
            cl.ConfigureWebRequest(r =>
            {
                // Turns off the Expect: 100-continue handshake so the body is sent right after the
                // headers, and keeps the connection alive.
                r.ServicePoint.Expect100Continue = false;
                r.KeepAlive = true;
            });
            cl.Timeout = -1;
            RestRequest request = new RestRequest(Method.POST);
            request.AddHeader("Content-Type", "multipart/form-data");
            request.AddParameter("flowId", bgReqDetails.flowId);
            request.AddParameter("pageId", bgReqDetails.pageId);
            request.AddParameter("instituteWelvitorId", bgReqDetails.instituteWelvitorId);
            request.AddParameter("classWelvitorId", bgReqDetails.classWelvitorId);
            request.AddParameter("creatorId", bgReqDetails.creatorId);
            request.AddFile("uploaded", filename);
            IRestResponse resp = await cl.ExecuteAsync(request);
            return JsonConvert.DeserializeObject<BgUploadMediaResponse>(resp.Content);
        }
    }

    public class MediaAsyncUploader
    {
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(MediaAsyncUploader));
        public EventHandler<float> progressEvent;

        /// <summary>
        /// Returns a failure object (empty id, message failed) only when the file is missing;
        /// otherwise the reply body is deserialized whatever its status code.
        /// </summary>
        public async Task<WelvitorMyContentFileUploadResponse> UploadContentFile(string filePath, ContentUploadRequestDetails bgDetails)
        {
            WelvitorMyContentFileUploadResponse resp = new WelvitorMyContentFileUploadResponse() { id = "", message = "failed"}; 
            if (!File.Exists(filePath))
            {
                 return resp;
            }
            using (System.IO.FileStream fs = System.IO.File.Open(filePath, FileMode.Open))
            {
                BinaryReader br = new BinaryReader(fs);
                br.ReadBytes((Int32)fs.Length);
            }
            var cl = new RestClient(UrlUtils.MyContentUploadURL + "/api/v1/myFiles/upload");
            cl.ConfigureWebRequest(r =>
            {
                r.ServicePoint.Expect100Continue = false;
                r.KeepAlive = true;
            });
            cl.Timeout = -1;
            RestRequest request = new RestRequest(Method.POST);
            request.AddHeader("Content-Type", "multipart/form-data");
            request.AddHeader("Accept", "application/json");
            // The access token from the request details goes in a header named access_token; the
            // class, institute and teacher ids go as form fields.
            request.AddHeader("access_token", bgDetails.accessToken);
            request.AddParameter("classId", bgDetails.classId);
            request.AddParameter("instituteId", bgDetails.instituteId);
            request.AddParameter("teacherId", bgDetails.teacherId);
            // The MIME type is guessed from the path's extension and set on the file part.
            string mimeType = MimeMapping.MimeUtility.GetMimeMapping(filePath);
            System.Console.WriteLine("Uploading file:{0} Mimetype :{1}", filePath, mimeType);
            request.AddFile("file", filePath, mimeType);
            IRestResponse resp2 = await cl.ExecuteAsync(request);

            return JsonConvert.DeserializeObject<WelvitorMyContentFileUploadResponse>(resp2.Content);
        }

        /// <summary>
        /// PUTs a single file to a caller-supplied URL with Content-Type application/pdf; an empty
        /// or missing path returns a failure object before any request is made.
        /// </summary>
        public static async Task<CloudUploadMediaResponse>
                                        UploadPDFFileStream(string uploadUrl, string filepath)

        {
            if ( string.IsNullOrEmpty(filepath))
            {
                return new CloudUploadMediaResponse()
                       { success = false, errorMsg = "filepath empty" };
            }
            if (!File.Exists(filepath))
            {
                return new CloudUploadMediaResponse()
                       { success = false, errorMsg = "file does not exist" };
            }

            var cl = new RestClient(uploadUrl);
            cl.ConfigureWebRequest(r =>
            {
                r.ServicePoint.Expect100Continue = false;
                r.KeepAlive = true;
            });
            cl.Timeout = -1;
            var cancellationTokenSource = new CancellationTokenSource();

            RestRequest request = new RestRequest(Method.PUT);
            request.AddHeader("Content-Type", "application/pdf");
            request.AddFile("file", filepath);
               
            IRestResponse resp = await cl.ExecuteAsync(request, cancellationTokenSource.Token);
          
            // Writes the request parameters and the reply to the console after the call.
            var sb2 = new System.Text.StringBuilder();
            foreach (var parameter in request.Parameters)
            {
                sb2.AppendFormat("{0}: {1}\r\n", parameter.Name, parameter.Value);
            }
            System.Console.WriteLine("resp req params:" + sb2.ToString());
            System.Console.WriteLine("resp recd:" + resp.Content);
            CloudUploadMediaResponse mgtResp = new CloudUploadMediaResponse() { success = false, errorMsg = "failed" };
            // Only the status code decides the result, and the body is logged but never parsed. OK
            // gives success with an empty message, NotAcceptable gives a storage-limit message,
            // and any other status keeps the default failure.
            switch (resp.StatusCode)
            {
                case System.Net.HttpStatusCode.OK:
                    System.Console.WriteLine("resp ok:" + resp.Content);
                    mgtResp.success = true;
                    mgtResp.errorMsg = "";
                    break;
                case System.Net.HttpStatusCode.NotAcceptable:
                    System.Console.WriteLine("resp upload not acceptable:" + resp.Content);
                    mgtResp.success = false;
                    mgtResp.errorMsg = "Storage limit exhausted or upload failed";
                    break;
                default:
                    System.Console.WriteLine("resp failed:" + resp.Content);
                    break;
            }
            return mgtResp;
        }
    }
}
