/*
 * Runs keyword video searches against the YouTube Data API v3 using an API key fetched from a key
 * service and RSA-decrypted. UpdateDefaultAPIKey stores the client name and sets the shared
 * SearchKey; Search then builds the query URL with that key and deserializes the reply. When a
 * search fails with a quota error, Search hands off to UpdateAPIBackupKey, which asks the backup
 * service for another key and, if it differs, stores it and repeats the last search term. All
 * state is static and shared by every caller, and the Json.NET classes at the end shape the key
 * service reply and the API error body.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Text;

namespace YoutubeSearchAPIv3
{
    public class Youtube
    {
        public static Action KeyQuotaExpired;
        /// <summary>
        /// Key appended to every search URL; empty until UpdateDefaultAPIKey or the backup path
        /// succeeds, and a failed fetch leaves the previous value in place.
        /// </summary>
        public static string SearchKey = "";
        public static string KeyServiceUrl = "https://keys.example/api/v1/google-services/key";
        public static string BackupKeyServiceUrl = "https://keys-dev.example/api/v1/google-services/key";
        public static string SearchUrl = "https://www.googleapis.com/youtube/v3/search";
        /// <summary>
        /// Last term passed to Search, kept so the backup path can repeat the search without the
        /// caller supplying it again.
        /// </summary>
        static string _keyWorkSearched;
        /// <summary>
        /// Client name sent to the backup key service; only UpdateDefaultAPIKey sets it, so a
        /// backup request made before that call sends an empty client value.
        /// </summary>
        static YouTubeClientName _currentClientName;

        /// <summary>
        /// Fetches the key for this client and decrypts it into SearchKey. Any failure, whether a
        /// network error, a non-OK status, unreadable JSON or a decryption error, is written to the
        /// console and the method returns normally with SearchKey unchanged, so callers get no
        /// signal beyond the key's value.
        /// </summary>
        public static void UpdateDefaultAPIKey(YouTubeClientName youTubeClientName)
        {
            _currentClientName = youTubeClientName;
            string requestUrl = KeyServiceUrl + "?client=" + youTubeClientName;
            try
            {
                var webRequest = WebRequest.Create(requestUrl) as HttpWebRequest;
                using (var response = webRequest.GetResponse())
                {
                    var webresponse = response as HttpWebResponse;
                    if (webresponse != null)
                    {
                        // GetResponse already throws WebException for error statuses, so this
                        // check only routes other non-OK codes into the same catch.
                        if (webresponse.StatusCode != HttpStatusCode.OK)
                            throw new Exception(String.Format("Server error (HTTP {0}: {1}).", webresponse.StatusCode, webresponse.StatusDescription));
                        Stream stream = response.GetResponseStream();
                        StreamReader reader = new StreamReader(stream);
                        var results = reader.ReadToEnd();
                        APIKeyDetails apiResult = JsonConvert.DeserializeObject<APIKeyDetails>(results);
                        SearchKey = Decryption(apiResult.apiKey);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message.ToString());
                return;
            }
        }

        /// <summary>
        /// Returns up to 30 results ordered by view count, with strict safe search and embeddable
        /// videos only, plus a category filter when filterEduVideo is true. Returns null when the
        /// request fails without a recognizable quota error; only WebException is caught, so other
        /// failures reach the caller.
        /// </summary>
        public static List<YoutubeVideoData> Search(string word, bool filterEduVideo = true)
        {
            _keyWorkSearched = word;
            List<YoutubeVideoData> list = new List<YoutubeVideoData>();
            // {0} receives the optional category parameter and {1} the escaped term; a null word
            // formats as empty text, giving q= with no value. For example, word "solar system"
            // with filterEduVideo false yields
            // ...&q=solar%20system...&type=video&videoEmbeddable=true&key=...
            string url = string.Format(SearchUrl + "?" +
                                             "part=snippet" +
                                             "&q={1}" +
                                             "&maxResults=30" +
                                             "&order=viewCount" +
                                             "&safeSearch=strict" +
                                             "&type=video{0}" +
                                             "&videoEmbeddable=true" +
                                             "&key=" + SearchKey,
                                             filterEduVideo ? "&videoCategoryId=27" : "",
                                             word == null ? null : Uri.EscapeDataString(word));
            try
            {
                var webRequest = WebRequest.Create(url) as HttpWebRequest;
                using (var response = webRequest.GetResponse())
                {
                    var webresponse = response as HttpWebResponse;
                    if (webresponse != null)
                    {
                        if (webresponse.StatusCode != HttpStatusCode.OK)
                            throw new Exception(String.Format("Server error (HTTP {0}: {1}).", webresponse.StatusCode, webresponse.StatusDescription));

                        Stream stream = response.GetResponseStream();
                        DataContractJsonSerializer json = new DataContractJsonSerializer(typeof(Response));
                        var result = json.ReadObject(stream) as Response;

                        // The loop expects both result and its List to be present; otherwise a
                        // NullReferenceException escapes the WebException handler.
                        foreach (YoutubeVideoData data in result.List)
                            list.Add(data);
                    }
                    return list;
                }
            }
            catch (WebException ex)
            {
                // No response at all, as on a DNS or connection failure, means there is no error
                // body to inspect.
                if (ex.Response == null)
                {
                    Console.WriteLine(ex.Message);
                    return null;
                }

                // Error statuses arrive here with the API's JSON error body; quota exhaustion is
                // recognized either by the message text or by the first error's reason, and both
                // routes go to the backup key.
                var response = JsonConvert.DeserializeObject<WebError>(new StreamReader(ex.Response.GetResponseStream()).ReadToEnd());
                if (response != null && response.error != null && !string.IsNullOrWhiteSpace(response.error.message))
                {
                    if (response.error.message.Contains("The request cannot be completed because you have exceeded"))
                    {
                        return UpdateAPIBackupKey(filterEduVideo);
                    }
                    else if (response.error.errors != null && response.error.errors.Count > 0)
                    {
                        if (response.error.errors[0].reason == "quotaExceeded")
                            return UpdateAPIBackupKey(filterEduVideo);
                    }
                }

                Console.WriteLine(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Fetches a backup key and retries the stored search with it. If the backup key equals the
        /// current one it returns an empty list instead of retrying, which stops repeated retries
        /// once the service keeps returning the key already in use. Failures here are logged and
        /// also yield an empty list, unlike Search, which returns null.
        /// </summary>
        private static List<YoutubeVideoData> UpdateAPIBackupKey(bool filterEduVideo)
        {
            List<YoutubeVideoData> list = new List<YoutubeVideoData>();
            string url = BackupKeyServiceUrl + "?client=" + _currentClientName + "&backup=true";
            try
            {
                var webRequest = WebRequest.Create(url) as HttpWebRequest;
                using (var response = webRequest.GetResponse())
                {
                    var webresponse = response as HttpWebResponse;
                    if (webresponse != null)
                    {
                        if (webresponse.StatusCode != HttpStatusCode.OK)
                            throw new Exception(String.Format("Server error (HTTP {0}: {1}).", webresponse.StatusCode, webresponse.StatusDescription));
                        Stream stream = response.GetResponseStream();
                        StreamReader reader = new StreamReader(stream);
                        var results = reader.ReadToEnd();
                        APIKeyDetails apiResult = JsonConvert.DeserializeObject<APIKeyDetails>(results);
                        string backupKey = Decryption(apiResult.apiKey);
                        if (backupKey == SearchKey)
                            return list;
                        SearchKey = backupKey;

                        // Recurses into Search, which may come back here on another quota error.
                        return Search(_keyWorkSearched, filterEduVideo);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message.ToString());
            }

            return list;
        }

        /// <summary>
        /// Base64-decodes the text, decrypts it with the embedded RSA private key using OAEP
        /// padding and returns the plaintext as UTF-8. Null or non-Base64 input throws, as does
        /// data not encrypted for that key; both key-fetching callers catch and log these.
        /// </summary>
        public static string Decryption(string strText)
        {
            string rsaxml = "YOUR_RSA_PRIVATE_KEY_XML";

            using (var rsa = new RSACryptoServiceProvider(1024))
            {
                try
                {
                    string strdecrText = strText;
                    rsa.FromXmlString(rsaxml);
                    byte[] getTXT = Convert.FromBase64String(strdecrText);
                    byte[] dataDecoded = rsa.Decrypt(getTXT, true);

                    return Encoding.UTF8.GetString(dataDecoded).ToString();
                }
                finally
                {
                    // Clearing PersistKeyInCsp keeps the imported key from being stored in a CSP
                    // key container once the provider is disposed.
                    rsa.PersistKeyInCsp = false;
                }
            }
        }

        /// <summary>
        /// Decrypts bytes with a key given as RSAParameters; cryptographic failures are logged and
        /// return null rather than throwing.
        /// </summary>
        public static byte[] RSADecrypt(byte[] DataToDecrypt, RSAParameters RSAKeyInfo, bool DoOAEPPadding)
        {
            try
            {
                // Holds the decrypted output despite its name.
                byte[] encryptedData;
                using (RSACryptoServiceProvider RSA = new RSACryptoServiceProvider())
                {
                    RSA.ImportParameters(RSAKeyInfo);
                    encryptedData = RSA.Decrypt(DataToDecrypt, DoOAEPPadding);
                }
                return encryptedData;
            }
            catch (CryptographicException e)
            {
                Console.WriteLine(e.ToString());

                return null;
            }
        }
    }

    /// <summary>
    /// Json.NET shape of the key service reply; apiKey holds the encrypted Base64 key text that
    /// Decryption turns into SearchKey.
    /// </summary>
    public class APIKeyDetails
    {
        [JsonProperty("apiKey", NullValueHandling = NullValueHandling.Ignore)]
        public string apiKey { get; set; }
    }

    public class Error
    {
        [JsonProperty("code", NullValueHandling = NullValueHandling.Ignore)]
        public int code { get; set; }

        [JsonProperty("message", NullValueHandling = NullValueHandling.Ignore)]
        public string message { get; set; }

        [JsonProperty("errors", NullValueHandling = NullValueHandling.Ignore)]
        public List<ErrorDetails> errors { get; set; }
    }

    public class ErrorDetails
    {
        [JsonProperty("message", NullValueHandling = NullValueHandling.Ignore)]
        public string message { get; set; }

        [JsonProperty("domain", NullValueHandling = NullValueHandling.Ignore)]
        public string domain { get; set; }

        [JsonProperty("reason", NullValueHandling = NullValueHandling.Ignore)]
        public string reason { get; set; }
    }

    /// <summary>
    /// Root of the API's JSON error body, read with Json.NET in Search's WebException handler to
    /// spot quota errors.
    /// </summary>
    public class WebError
    {
        [JsonProperty("error", NullValueHandling = NullValueHandling.Ignore)]
        public Error error { get; set; }
    }
}
