/*
 * Two reply shapes for PDF files: PdfResponseModel carries upload and file URLs with name, code,
 * MIME type and extension, while PdfResponseModel2 holds only a message, url and code.
 */
using Newtonsoft.Json;

namespace TELVAREN.Web.Flow.ApiModels
{
    public class PdfResponseModel
    {
        [JsonProperty("uploadUrl")]
        public string uploadUrl;

        [JsonProperty("fileUrl")]
        public string fileUrl;

        [JsonProperty("fileCode")]
        public string fileCode;

        [JsonProperty("fileName")]
        public string fileName;

        [JsonProperty("mimeType")]
        public string mimeType;

        [JsonProperty("fileExtension")]
        public string fileExtension;
    }

    public class PdfResponseModel2
    {
        [JsonProperty("message")]
        public string message;

        [JsonProperty("url")]
        public string url;

        [JsonProperty("code")]
        public string code;
    }
}
