/*
 * Uploads a file's bytes to the media service as multipart content and returns the wrapped
 * response.
 */
using Refit;
using System.Reflection;
using System.Threading.Tasks;
using log4net;
using TELVAREN.Web.Flow.ApiModels;
using TELVAREN.Web.Flow.ApiUtils;

namespace TELVAREN.Web.Flow
{
    public class MediaUploadModel
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(MediaUploadModel));
        private ApiInterface apiInterface = ApiCall.For(UrlUtils.MediaUploadURL);

        public async Task<object> UploadMediaFile(byte[] content, MediaRequestDetails details, string fileName, string fileType, string mimeType)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            // The bytes are sent as a ByteArrayPart named with the file name and MIME type. The
            // ExtendedAPIResponse from ApiCall.Run is returned boxed as object.
            return await ApiCall.Run(() => apiInterface.uploadMediaToCloud(new ByteArrayPart(content, fileName, mimeType), fileName, fileType, mimeType));
        }
    }
}
