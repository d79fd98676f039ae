using Refit;
using System;
using System.Net.Http;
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
        private ApiInterface apiInterface { get; set; }

        public MediaUploadModel()
        {
            var client = new HttpClient(new HttpLoggingHandler(null));
            client.BaseAddress = new Uri(UrlUtils.MediaUploadURL);
            apiInterface = RestService.For<ApiInterface>(client, new RefitSettings(new NewtonsoftJsonContentSerializer()));
        }

        public async Task<object> UploadMediaFile(byte[] content, MediaRequestDetails details, string fileName, string fileType, string mimeType)
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            ExtendedAPIResponse extendedAPI = new ExtendedAPIResponse();
            try
            {
                extendedAPI = Helper.ProcessResponse(await apiInterface.uploadMediaToCloud(new ByteArrayPart(content, fileName, mimeType), fileName, fileType, mimeType));
            }
            catch (Exception e) when (e is ApiException || e != null)
            {
                extendedAPI.IsSuccessStatusCode = false;
                extendedAPI.Error = Helper.ProcessException(e);
            }
            return extendedAPI;
        }
    }
}
