/*
 * Each address is read once, when the class is first used. Code can assign a property later, but
 * clients already built by ApiCall.For keep the old base address. Static clients, such as the one
 * in CloudRecoViewModel, capture the value from the first use of their class.
 */
using System.Configuration;

namespace TELVAREN.Web.Flow
{
    // Service addresses: appSettings keys of the same name override the defaults.
    public static class UrlUtils
    {
        public static string welvitorLogin_URL { get; set; } = Setting("welvitorLogin_URL", "https://api.welvitor.example/");
        public static string baseCalraroAcademyUrl { get; set; } = Setting("baseCalraroAcademyUrl", "https://academy.calraro.example/");
        public static string welvitorFlow_URL { get; set; } = Setting("welvitorFlow_URL", "https://flow.welvitor.example/");
        public static string welvitorBroadcast_URL { get; set; } = Setting("welvitorBroadcast_URL", "https://broadcast.welvitor.example/");
        public static string tutorPlusProductRegisterUrl { get; set; } = Setting("tutorPlusProductRegisterUrl", "https://lambda.welvitor.example/default/PRODUCT-REGISTRATION");
        public static string cysaRia_URL { get; set; } = Setting("cysaRia_URL", "https://app.cysaria.example");
        public static string welvitorCloud_URL { get; set; } = Setting("welvitorCloud_URL", "https://cloud.welvitor.example/");
        public static string MediaUploadURL { get; set; } = Setting("MediaUploadURL", "https://media.welvitor.example");
        public static string MyContentUploadURL { get; set; } = Setting("MyContentUploadURL", "https://api.welvitor.example");
        public static string WelvitorDeviceLoginUrl { get; set; } = Setting("WelvitorDeviceLoginUrl", "https://api.welvitor.example/api/v1/device/generateDeviceCode/");
        public static string welvitorLiveClassConnServer_URL { get; set; } = Setting("welvitorLiveClassConnServer_URL", "https://live.welvitor.example/");
        /// <summary>
        /// This is a path for the live-class socket connection, not a full address.
        /// </summary>
        public static string welvitorLiveClassConnSocket_PATH { get; set; } = Setting("welvitorLiveClassConnSocket_PATH", "/socket.io");
        public static string myScriptCloud_URL { get; set; } = Setting("myScriptCloud_URL", "https://cloud.myscript.example/");
        public static string awsLambda_URL { get; set; } = Setting("awsLambda_URL", "https://lambda.welvitor.example/");
        /// <summary>
        /// This is a path segment, not an address. It is passed as the upload path argument of the
        /// PDF export request.
        /// </summary>
        public static string pdfUploadPath { get; set; } = Setting("pdfUploadPath", "PDF-UPLOAD");

        private static string Setting(string key, string fallback)
        {
            string value = ConfigurationManager.AppSettings[key];
            // A missing key gives null and an empty value gives "". Both fall back to the default.
            // A value made only of spaces is kept as it is.
            return string.IsNullOrEmpty(value) ? fallback : value;
        }
    }
}
