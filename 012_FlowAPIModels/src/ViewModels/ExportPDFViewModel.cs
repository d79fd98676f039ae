using Refit;
using System;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using log4net;
using TELVAREN.Web.Flow.ApiModels;
using TELVAREN.Web.Flow.ApiUtils;

namespace TELVAREN.Web.Flow.ViewModels
{
    public class ExportPDFViewModel
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(ExportPDFViewModel));
        private ApiInterface apiInterface { get; set; }

        public ExportPDFViewModel()
        {
            var client = new HttpClient(new HttpLoggingHandler(null));
            client.BaseAddress = new Uri(UrlUtils.awsLambda_URL);
            apiInterface = RestService.For<ApiInterface>(client, new RefitSettings(new NewtonsoftJsonContentSerializer()));
        }

        public async Task<ApiResponse<PdfResponseModel>> exportPdfFile()
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            try
            {
                return await apiInterface.exportPdfFile(new ExportPdfRequest(), "YOUR_API_KEY", "application/json", "application/json", UrlUtils.pdfUploadPath);
            }
            catch (Exception e) when (e is ApiException || e != null)
            {
                Helper.ProcessException(e);
                return null;
            }
        }
    }
}
