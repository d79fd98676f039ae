/*
 * Requests a PDF export with an empty ExportPdfRequest body. On failure it returns null instead of
 * throwing.
 */
using Refit;
using System;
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
        private ApiInterface apiInterface = ApiCall.For(UrlUtils.awsLambda_URL);

        public async Task<ApiResponse<PdfResponseModel>> exportPdfFile()
        {
            log.Debug(MethodBase.GetCurrentMethod().Name);
            try
            {
                // The two "application/json" arguments and the pdfUploadPath segment go to the API
                // call together with the request.
                return await apiInterface.exportPdfFile(new ExportPdfRequest(), "YOUR_API_KEY", "application/json", "application/json", UrlUtils.pdfUploadPath);
            }
            catch (Exception e) when (e is ApiException || e != null)
            {
                // The exception goes to ProcessException and its result is discarded. Callers must
                // therefore check for null as well as for the response status.
                Helper.ProcessException(e);
                return null;
            }
        }
    }
}
