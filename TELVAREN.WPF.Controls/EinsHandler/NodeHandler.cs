/*
 * Fetches one bot item by id from an HTTP service and turns the first JSON array element's image,
 * video and text lists into an EinsResultInfo wrapped in a NodeResult, and posts item content back
 * to the same address as JSON. Both methods build their own HttpClient with X-VER and X-UID
 * headers, block on the request, and report the outcome as a NodeStatus, where the code uses 0 for
 * success and 1 for every failure path. The address comes from the static BotItemsUrl, read once
 * from appSettings with a built-in fallback.
 */
using System;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using System.Text;
using System.Net.Http.Headers;

namespace TELVAREN.WPF.Controls.EinsHandler {
    public class NodeHandler {
        // Address of the bot items service (appSettings key Eins.BotItemsUrl)
        public static string BotItemsUrl = string.IsNullOrWhiteSpace(System.Configuration.ConfigurationManager.AppSettings["Eins.BotItemsUrl"])
            ? "http://bot.welvitor.example/botitems" : System.Configuration.ConfigurationManager.AppSettings["Eins.BotItemsUrl"];

        public NodeHandler()
        {
        }

        /// <summary>
        /// Only a parsed, non-empty array yields status 0. A missing or "0" keycode, a non-success
        /// HTTP status, a null body, an empty array or any exception inside the try block all leave
        /// result null with status 1.
        /// </summary>
        public NodeResult GetNodeContent(NodeQuery query) {
            NodeResult result = new NodeResult();
            // A keycode of "0" is treated like a missing one, so no request is sent.
            if (!string.IsNullOrEmpty(query.keycode) && query.keycode != "0" && query.keycode != "") {
                using (var searchClient = new HttpClient()) {
                    // The keycode is appended as-is, so keycode 42 requests BotItemsUrl +
                    // "?item_id=42".
                    var queryUrl = BotItemsUrl + "?item_id=" + query.keycode;
                    var urlString = string.Format("{0}", queryUrl);
                    // A null version or uid falls back to "1.0" or "SampleClient", the values
                    // PostNodeContent always sends.
                    searchClient.DefaultRequestHeaders.Add("X-VER", query.version != null ? query.version : "1.0");
                    searchClient.DefaultRequestHeaders.Add("X-UID", query.uid != null ? query.uid : "SampleClient");
                    // Blocks until the response arrives; an exception thrown here is outside the
                    // try block and reaches the caller.
                    System.Net.Http.HttpResponseMessage response = searchClient.GetAsync(urlString).Result;
                    if (response.IsSuccessStatusCode) {
                        var resultString = response.Content.ReadAsStringAsync().Result;
                        System.Console.WriteLine(resultString);
                        if (resultString != null) {
                            try {
                                // Throws if the body is not a JSON array, which the catch below
                                // turns into status 1.
                                dynamic jsonContent = JArray.Parse(resultString);
                                int itemCount = ((JArray)jsonContent).Count;
                                if (jsonContent != null && itemCount > 0) {
                                    // Only the first element is read; if it lacks item_images,
                                    // item_videos or item_text, taking Count on the null value
                                    // throws and ends in the catch.
                                    int numberOfImages = jsonContent[0]["item_images"].Count;
                                    int numberOfVideos = jsonContent[0]["item_videos"].Count;
                                    int numberOfTexts = jsonContent[0]["item_text"].Count;
                                    var newResult = new EinsResultInfo();
                                    for (var i = 0; i < numberOfImages; i++) {
                                        // Entries are inserted in order: all images, then all
                                        // videos, then all texts. Images pass an empty thumbnail.
                                        newResult.InsertResultInfo(EinsContentTypes.image, (string)jsonContent[0].item_images[i].url, (string)jsonContent[0].item_images[i].width, (string)jsonContent[0].item_images[i].height, "");
                                    }
                                    for (var i = 0; i < numberOfVideos; i++) {
                                        // The video thumbnail comes from the thumnailUrl property
                                        // and, unlike the other values, is passed without a string
                                        // cast.
                                        newResult.InsertResultInfo(EinsContentTypes.video, (string)jsonContent[0].item_videos[i].url, (string)jsonContent[0].item_videos[i].width, (string)jsonContent[0].item_videos[i].height, jsonContent[0].item_videos[i].thumnailUrl);
                                    }
                                    for (var i = 0; i < numberOfTexts; i++) {
                                        // Text entries put their text where images and videos put
                                        // their URL, with "0" for both dimensions.
                                        newResult.InsertResultInfo(EinsContentTypes.text, (string)jsonContent[0].item_text[i].text, "0", "0", "");
                                    }

                                    result.result = newResult;
                                    result.status = new NodeStatus(0);
                                } else {
                                    result.result = null;
                                    result.status = new NodeStatus(1);
                                }
                            } catch (Exception ex) {
                                result.result = null;
                                result.status = new NodeStatus(1);
                                System.Console.WriteLine(ex.Message);
                                System.Console.WriteLine(ex.StackTrace);
                            }
                        } else {
                            result.result = null;
                            result.status = new NodeStatus(1);
                        }
                    } else {
                        result.result = null;
                        result.status = new NodeStatus(1);
                    }
                }
            } else {
                result.result = null;
                result.status = new NodeStatus(1);
            }
            return result;
        }
        /// <summary>
        /// Returns status 1 without sending anything when content is null or serializes to null,
        /// otherwise status 0 for a 2xx response and 1 for any other; exceptions from the POST
        /// reach the caller.
        /// </summary>
        public NodeStatus PostNodeContent(NodeContentPost post) {
            if (post.content == null) {
                System.Console.WriteLine("content to post is null");
                return new NodeStatus(1);
            } else {
                var urlString = BotItemsUrl;
                HttpClient searchClient = new HttpClient();
                searchClient.DefaultRequestHeaders.Add("X-VER", "1.0");
                searchClient.DefaultRequestHeaders.Add("X-UID", "SampleClient");
                var jsonString = post.content.JsonString();
                if (jsonString != null) {
                    // The JSON is sent as UTF-8 bytes with an explicit application/json content
                    // type.
                    var content = new ByteArrayContent(Encoding.UTF8.GetBytes(jsonString));
                    content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                    var response = searchClient.PostAsync(urlString, content).Result;
                    if (response.IsSuccessStatusCode)
                    {
                        return new NodeStatus(0);
                    }
                    else
                    {
                        return new NodeStatus(1);
                    }
                }
                else
                {
                    return new NodeStatus(1);
                }
            }
        }
    }
}
