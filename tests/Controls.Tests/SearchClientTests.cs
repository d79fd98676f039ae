/*
 * Runs the cloud image search and the bot-item handler against a local LoopbackServer. Each test
 * sets the server's reply body and status, then inspects the method, query and body of the request
 * the server recorded.
 */
using Newtonsoft.Json.Linq;
using TELVAREN.WPF.Controls.EinsHandler;
using TELVAREN.WPF.Controls.SearchLogic;
using TestSupport;
using Xunit;

namespace Controls.Tests
{
    // One class: the service addresses are statics.
    public class SearchClientTests
    {
        [Fact]
        public void CloudImageSearch_PostsTerm_MapsResults_ReturnsOwnList()
        {
            using (var server = new LoopbackServer())
            {
                TelvarenCloudApi.EinsSearchUrl = server.Url + "search/getResults";
                server.Body = "{\"result\":[{\"title\":\"Cat\",\"contentUrl\":\"http://127.0.0.1/cat.png\",\"width\":\"640\",\"height\":\"480\"," +
                              "\"thumbnail\":{\"width\":\"64\",\"height\":\"48\",\"thumbnailUrl\":\"http://127.0.0.1/cat-t.png\"}}]}";

                // The quotes in the term check that it reaches the server intact as an escaped
                // JSON string value.
                var first = TelvarenCloudApi.Instance.SearchImagesSync("cat \"tabby\"");

                Assert.Equal("POST", server.Method);
                Assert.Equal("cat \"tabby\"", (string)JObject.Parse(server.RequestBody)["searchTerm"]);
                Assert.Single(first);
                Assert.Equal("http://127.0.0.1/cat.png", first[0].Url);
                Assert.Equal("http://127.0.0.1/cat-t.png", first[0].Thumbnail.Url);

                // After a second search finds nothing, the first list still holds its item. Each
                // call is therefore expected to return a new list rather than refill a shared one.
                server.Body = "{\"result\":[]}";
                var second = TelvarenCloudApi.Instance.SearchImagesSync("dog");
                Assert.Empty(second);
                Assert.Single(first);

                server.Status = 500;
                // A server error is expected to give null rather than an empty list, so callers
                // can tell a failure from no results.
                Assert.Null(TelvarenCloudApi.Instance.SearchImagesSync("dog"));
            }
        }

        [Fact]
        public void BotItems_GetMapsEachKind_PostAnswersStatus()
        {
            using (var server = new LoopbackServer())
            {
                NodeHandler.BotItemsUrl = server.Url + "botitems";
                server.Body = "[{\"item_images\":[{\"url\":\"http://127.0.0.1/a.png\",\"width\":\"10\",\"height\":\"20\"}]," +
                              "\"item_videos\":[{\"url\":\"http://127.0.0.1/v.mp4\",\"width\":\"30\",\"height\":\"40\"}]," +
                              "\"item_text\":[{\"text\":\"hello\"},{\"text\":\"world\"}]}]";

                // The keycode is expected to go out as the item_id query parameter. Images, videos
                // and texts are read from the one reply object.
                NodeResult got = new NodeHandler().GetNodeContent(new NodeQuery { keycode = "12345" });

                Assert.Equal(0, got.status.code);
                Assert.Equal("?item_id=12345", server.Query);
                Assert.Single(got.result.getImageResult());
                Assert.Single(got.result.getVideoResult());
                Assert.Equal(2, got.result.getTextResult().Count);

                // With the same server reply, keycode "0" is expected to give status code 1
                // instead of 0.
                Assert.Equal(1, new NodeHandler().GetNodeContent(new NodeQuery { keycode = "0" }).status.code);

                server.Body = "{}";
                // Posting back the fetched result checks that the image URL is written under
                // item_images. Code 0 means success and 1 means failure, as the 500 reply shows.
                Assert.Equal(0, new NodeHandler().PostNodeContent(new NodeContentPost { content = got.result }).code);
                Assert.Equal("http://127.0.0.1/a.png", (string)JObject.Parse(server.RequestBody)["item_images"][0]["url"]);
                server.Status = 500;
                Assert.Equal(1, new NodeHandler().PostNodeContent(new NodeContentPost { content = got.result }).code);
            }
        }
    }
}
