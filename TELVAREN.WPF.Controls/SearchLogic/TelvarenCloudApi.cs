/*
 * Image search that asks a remote service for pictures matching a keyword and turns each JSON hit
 * into a CloudImageInfo with a nested CloudImageInfo for its thumbnail. Callers go through the
 * lazily created singleton and call SearchImagesSync, which posts the keyword to the EinsSearchUrl
 * service. Four private methods each target a different service, and the DuckDuckGo and Qwant
 * variants fall back to the CloudSearchUrl search when a request or status check fails. Every
 * variant clears and refills the one shared SearchResults list, and all of them block on HTTP
 * tasks with .Result, so the calling thread waits for the network.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using TELVAREN.Utils;
using System;
using System.Text;
using log4net;
using Newtonsoft.Json.Linq;
using System.Net;
using System.Web;
using System.Text.RegularExpressions;
using TELVAREN.Utils.IO;

    namespace TELVAREN.WPF.Controls.SearchLogic
    {
        /// <summary>
        /// Holds one shared result buffer, so a new search empties the list a previous search may
        /// have returned, except where a copy is returned.
        /// </summary>
        public class TelvarenCloudApi
        {
            protected static readonly log4net.ILog log =
            log4net.LogManager.GetLogger(typeof(TelvarenCloudApi));
            /// <summary>
            /// Reused by every search method: each one starts with Clear() and then appends the new
            /// hits.
            /// </summary>
            private List<CloudImageInfo> SearchResults;
            /// <summary>
            /// Created on the first read of Instance and kept for the life of the process.
            /// </summary>
            private static TelvarenCloudApi _Instance;
            public bool isSearching;

            // Search service addresses: appSettings keys CloudApi.DuckDuckGoUrl, CloudApi.QwantUrl, CloudApi.EinsSearchUrl, CloudApi.CloudSearchUrl
            public static string DuckDuckGoUrl = Setting("CloudApi.DuckDuckGoUrl", "https://duckduckgo.com");
            public static string QwantUrl = Setting("CloudApi.QwantUrl", "https://api.qwant.com");
            public static string EinsSearchUrl = Setting("CloudApi.EinsSearchUrl", "https://images.portal.example/search/getResults");
            public static string CloudSearchUrl = Setting("CloudApi.CloudSearchUrl", "http://cloud-search.example/mycloud");

            /// <summary>
            /// Reads an appSettings entry once, when the static URL fields are initialised, and
            /// falls back to the default if the entry is missing, empty or only whitespace.
            /// </summary>
            private static string Setting(string key, string defaultValue)
            {
                string value = System.Configuration.ConfigurationManager.AppSettings[key];
                return string.IsNullOrWhiteSpace(value) ? defaultValue : value;
            }

            /// <summary>
            /// Lazily builds the single instance on first access; the constructor is private, so
            /// this property is the only way to get one.
            /// </summary>
            public static TelvarenCloudApi Instance
            {
                get
                {
                    if (_Instance == null)
                    {
                        _Instance = new TelvarenCloudApi();
                    }
                    return _Instance;
                }
            }

            private TelvarenCloudApi()
            {
                SearchResults = new List<CloudImageInfo>();
                isSearching = false;
            }

            /// <summary>
            /// Uses only the Eins POST search, so the result may be null when the request fails or
            /// the status is not successful.
            /// </summary>
            public List<CloudImageInfo> SearchImagesSync(string keyword)
            {
                return SearchSyncEins(keyword);
            }

             /// <summary>
             /// Two-step search: the first GET fetches an HTML page to extract a vqd token, and the
             /// second GET asks the i.js endpoint for JSON image results using that token.
             /// </summary>
             private List<CloudImageInfo> SearchSyncDDG(string keyword)
            {
                SearchResults.Clear();

                using (HttpClient httpClient = new HttpClient())
                {
                    // The Replace undoes double encoding of an already escaped space; for example,
                    // the input "a%20b" becomes "a%2520b" after UrlEncode and is turned back into
                    // "a%20b".
                    string requestUrl = DuckDuckGoUrl + "/?q=" +
                       HttpUtility.UrlEncode(keyword.Trim()).Replace("%2520", "%20");
                    string url = string.Format("{0}", requestUrl);
                    HttpResponseMessage res = httpClient.GetAsync(url).Result;
                    if (res.IsSuccessStatusCode)
                    {
                        string htmlString = res.Content.ReadAsStringAsync().Result;
                        // The match includes the leading "vqd=" and the trailing "&". For page
                        // text "vqd=123&x", Value is "vqd=123&", so the next URL reads
                        // "...&vqd=123&i=wt-wt...". If there is no match, Value is empty and the
                        // URL becomes "...&i=wt-wt...".
                        Regex regex = new Regex("vqd=(\\d+)\\&");
                        Match result = regex.Match(htmlString);
                        if (result.Success)
                        {
                            Console.WriteLine(result.Value);
                        }
                        string vqd = result.Value;
                        requestUrl = DuckDuckGoUrl + "/i.js?q=" +
                        HttpUtility.UrlEncode(keyword.Trim()).Replace("%2520", "%20") + "&" + vqd + "i=wt-wt&o=json&f=,,,&p=2";
                        url = string.Format("{0}", requestUrl);
                        res = httpClient.GetAsync(url).Result;
                        if (res.IsSuccessStatusCode)
                        {
                            htmlString = res.Content.ReadAsStringAsync().Result;
                            var joJsonBing = JObject.Parse(htmlString);

                            JArray results = (JArray)joJsonBing["results"];
                            Console.WriteLine("response items:" + results);
                            int items = results.Count;
                            for (int i = 0; i < items; i++)
                            {
                                var V = (JObject)results[i];

                                // Title, image URL and size come from each JSON item; the
                                // thumbnail gets fixed 120 by 90 dimensions rather than values
                                // from the response.
                                SearchResults.Add(new CloudImageInfo{
                                Title=(string)V["title"],
                                Url=(string)V["image"],
                                Height=(string)V["height"],
                                Width=(string)V["width"],
                                Thumbnail=new CloudImageInfo{
                                Url=(string)V["thumbnail"],
                                Height="120",
                                Width="90"
                                }
                            });
                            }
                            return SearchResults; 
                        }
                    }
                }
                // Reached when either request does not return a success status, so the search
                // continues against the CloudSearchUrl service.
                return SearchSyncTelvaren(keyword);
            }

            /// <summary>
            /// Single GET to the Qwant image API asking for up to 40 medium, safe-search results;
            /// any non-success status or non-"success" body falls through to SearchSyncTelvaren.
            /// </summary>
            private List<CloudImageInfo> SearchSyncQwant(string keyword)
            {
                SearchResults.Clear();

                using (HttpClient httpClient = new HttpClient())
                {
                    int iMaxResults = 40;
                    // The keyword is escaped twice: EscapeDataString turns "a b" into "a%20b", and
                    // UrlEncode then turns that into "a%2520b".
                    string requestUrl = QwantUrl + "/api/search/images?count=" +
                                        iMaxResults +
                                        "&device=desktop&extensionDisabled=true&safesearch=1&locale=en_us&q=" +
                                        HttpUtility.UrlEncode(System.Uri.EscapeDataString(keyword)) +
                                        "&t=images" +
                                        "&size=medium";

                    string url = string.Format("{0}", requestUrl);

                    // The X-VER header carries this assembly's version, and X-UID carries the
                    // value returned by NetworkHelper.GetMacAddress.
                    System.Version versionInfo = Assembly.GetExecutingAssembly().GetName().Version;
                    httpClient.DefaultRequestHeaders.Add("X-VER", versionInfo.ToString());
                    httpClient.DefaultRequestHeaders.Add("X-UID", TELVAREN.Utils.IO.NetworkHelper.GetMacAddress());
                    httpClient.DefaultRequestHeaders.Add("User-Agent",
                        "Mozilla/5.0 (Windows NT 6.2; WOW64; rv:19.0) Gecko/20100101 Firefox/19.0");
                    Console.WriteLine("Url:"+url);
                    HttpResponseMessage res = httpClient.GetAsync(url).Result;
                    if (res.IsSuccessStatusCode)
                    {
                        string htmlString = res.Content.ReadAsStringAsync().Result;
                        dynamic joJsonBing = JObject.Parse(htmlString);
                        Console.WriteLine("qwant response status:" + joJsonBing.status);
                        if (joJsonBing.status == "success")
                        {
                            // The loop count is the total field of the response, and each index is
                            // read from data.result.items.
                            int items = joJsonBing.data.result.total;
                            
                            for (int i = 0; i < items; i++)
                            {
                                SearchResults.Add(new CloudImageInfo{
                                Title=joJsonBing.data.result.items[i].title,
                                Url=joJsonBing.data.result.items[i].media,
                                Height=joJsonBing.data.result.items[i].height,
                                Width=joJsonBing.data.result.items[i].width,
                                Thumbnail=new CloudImageInfo{
                                Url="https:"+joJsonBing.data.result.items[i].thumbnail,
                                Height=joJsonBing.data.result.items[i].thumb_height,
                                Width=joJsonBing.data.result.items[i].thumb_width
                                }});
                            }
                            // Returns the shared list itself, so the next search on this instance
                            // clears what the caller holds.
                            return SearchResults; 
                        }
                    }
                }
                return SearchSyncTelvaren(keyword);
            }

            /// <summary>
            /// Posts a hand-built JSON body and copies the "result" array into CloudImageInfo
            /// objects. It returns null when the status is not successful or when a
            /// non-WebException exception is caught and logged, and it converts a WebException into
            /// an ApplicationException with a user-facing message.
            /// </summary>
            private List<CloudImageInfo> SearchSyncEins(string keyword)
            {
                SearchResults.Clear();
                var baseUri = EinsSearchUrl;
                System.Version versionInfo = Assembly.GetExecutingAssembly().GetName().Version;
                string macAddr = TELVAREN.Utils.IO.NetworkHelper.GetMacAddress();
                // JavaScriptStringEncode escapes quotes and backslashes so the keyword cannot
                // break the JSON; for example, say "hi" is sent as say \"hi\". The count is sent
                // as the string "25", and the headers below carry fixed values instead of the
                // version and MAC address.
                var jObject = "{\"searchTerm\":\"" + HttpUtility.JavaScriptStringEncode(keyword) + "\",\"app\":\"SampleApp\",\"appID\":\"SampleApp\",\"appVersion\":\"" + versionInfo +
                            "\",\"macAddress\":\"" + macAddr + "\",\"count\":\"25\"}";
                try
                {
                    HttpClient httpClient = new HttpClient();
                    httpClient.DefaultRequestHeaders.Add("X-VER", "1.0");
                    httpClient.DefaultRequestHeaders.Add("X-UID", "SampleApp");
                    Console.WriteLine("Post Image search string: " + jObject);
                    // The body is sent as raw UTF-8 bytes, and the content type is set to
                    // application/json by hand because ByteArrayContent has no media type.
                    var stringContent = new ByteArrayContent(Encoding.UTF8.GetBytes(jObject));
                    stringContent.Headers.ContentType =
                               new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
                    if (jObject != null)
                    {
                        HttpResponseMessage res = httpClient.PostAsync(baseUri, stringContent).Result;

                        Console.WriteLine("Post Image search response: " + res);
                        if (res.IsSuccessStatusCode)
                        {
                            Task<string> res_json = res.Content.ReadAsStringAsync();
                            Console.WriteLine("telvaren response:" + res_json.Result);
                            // The dynamic JObject lets the loop read
                            // result[i].thumbnail.thumbnailUrl and similar paths by name; a
                            // missing "result" key would throw at runtime and end up in the
                            // general catch.
                            dynamic joJsonBing = JObject.Parse(res_json.Result);

                            Console.WriteLine("telvaren response result:" + joJsonBing.result);
                            for (int i = 0; i < joJsonBing.result.Count; i++)
                            {
                                SearchResults.Add(new CloudImageInfo
                                {
                                    Title = joJsonBing.result[i].title,
                                    Url = joJsonBing.result[i].contentUrl,
                                    Height = joJsonBing.result[i].height,
                                    Width = joJsonBing.result[i].width,
                                    Thumbnail = new CloudImageInfo
                                    {
                                        Width = joJsonBing.result[i].thumbnail.width,
                                        Height = joJsonBing.result[i].thumbnail.height,
                                        Url = joJsonBing.result[i].thumbnail.thumbnailUrl
                                    }
                                });
                            }
                            // Returns a copy, so a later call that clears SearchResults does not
                            // empty the list this caller received.
                            return new List<CloudImageInfo>(SearchResults);
                        }
                        return null;
                    }
                    return null;

                }
                catch (WebException)
                {
                    throw new ApplicationException(
                        "Network problem occured! Please check your internet connection.");
                }
                catch (Exception e)
                {
                    // Failures other than WebException are only logged at debug level, and the
                    // method then returns null.
                    log.Debug(e.Message);
                    log.Debug(e.StackTrace);
                }
                return null;
            }

            /// <summary>
            /// GET search against CloudSearchUrl with the same double-escaped keyword and the
            /// version and MAC headers used by the Qwant search. It returns the shared list on
            /// success and null otherwise.
            /// </summary>
            private List<CloudImageInfo> SearchSyncTelvaren(string keyword)
            {
                SearchResults.Clear();

                using (HttpClient httpClient = new HttpClient())
                {
                    int iMaxResults = 40;
                    string requestUrl = CloudSearchUrl + "?q=" + HttpUtility.UrlEncode(System.Uri.EscapeDataString(keyword)) + "&count=" + iMaxResults;
                    string url = string.Format("{0}", requestUrl);
                    System.Version versionInfo = Assembly.GetExecutingAssembly().GetName().Version;
                    httpClient.DefaultRequestHeaders.Add("X-VER", versionInfo.ToString());
                    httpClient.DefaultRequestHeaders.Add("X-UID", TELVAREN.Utils.IO.NetworkHelper.GetMacAddress());
                    HttpResponseMessage res = httpClient.GetAsync(url).Result;
                    if (res.IsSuccessStatusCode)
                    {
                        string htmlString = res.Content.ReadAsStringAsync().Result;
                        dynamic joJsonBing = JObject.Parse(htmlString);

                        Console.WriteLine("telvaren response status:" + joJsonBing.status);
                        // Reads exactly iMaxResults (40) entries by index from the "result" array
                        // instead of using the array's own length.
                        for (int i = 0; i < iMaxResults; i++)
                        {

                            SearchResults.Add(new CloudImageInfo
                            {
                                Title=joJsonBing.result[i].title,
                                Url=joJsonBing.result[i].media,
                                Height=joJsonBing.result[i].height,
                                Width=joJsonBing.result[i].width,
                                Thumbnail=new CloudImageInfo{
                                Width=joJsonBing.result[i].thumb_width,
                                Height=joJsonBing.result[i].thumb_height,
                                Url="https:"+joJsonBing.result[i].thumbnail
                                }
                            });
                        }
                        // Returns the shared buffer, not a copy, so the next search clears it.
                        return SearchResults;
                    }
                    return null;
                }
            }


        }
    }
