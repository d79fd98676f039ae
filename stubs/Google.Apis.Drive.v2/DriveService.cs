// Stand-in for Google.Apis.Drive.v2: the service offers only its HTTP client, a plain HttpClient.
using System.Net.Http;

namespace Google.Apis.Drive.v2
{
    public class DriveService
    {
        public DriveService()
        {
            HttpClient = new HttpClient();
        }

        public HttpClient HttpClient { get; private set; }
    }
}
