/*
 * Tests the YouTube search client against a local server standing in for the search and key
 * services. A successful answer maps to video objects with id, snippet and thumbnail fields, and
 * the request URL carries fixed filters plus the search key. Other errors return null, while a
 * quota error makes the client fetch a key from the key service and then the backup key service,
 * keeping the old key when the returned one cannot be used.
 */
using System;
using System.Linq;
using TestSupport;
using YoutubeSearchAPIv3;
using Xunit;

namespace Libraries.Tests
{
    public class YoutubeTests
    {
        /// <summary>
        /// One search result with all three thumbnail sizes; the medium URL is the one checked.
        /// </summary>
        const string Found = "{\"kind\":\"youtube#searchListResponse\",\"etag\":\"e1\",\"nextPageToken\":\"CB4QAA\"," +
            "\"pageInfo\":{\"totalResults\":1200,\"resultsPerPage\":30},\"items\":[{\"kind\":\"youtube#searchResult\",\"etag\":\"e2\"," +
            "\"id\":{\"kind\":\"youtube#video\",\"videoId\":\"abc123\"},\"snippet\":{\"publishedAt\":\"2020-01-02T03:04:05Z\"," +
            "\"channelId\":\"ch1\",\"title\":\"Photosynthesis\",\"description\":\"How plants eat\",\"thumbnails\":{" +
            "\"default\":{\"url\":\"http://img/d.jpg\"},\"medium\":{\"url\":\"http://img/m.jpg\"},\"high\":{\"url\":\"http://img/h.jpg\"}}," +
            "\"channelTitle\":\"Science\",\"liveBroadcastContent\":\"none\"}}]}";

        /// <summary>
        /// A 403 error whose reason is quotaExceeded, the case that triggers the backup key lookup.
        /// </summary>
        const string Quota = "{\"error\":{\"code\":403,\"message\":\"quota\",\"errors\":[{\"message\":\"quota\",\"domain\":\"youtube.quota\",\"reason\":\"quotaExceeded\"}]}}";

        [Fact]
        public void Search_MapsTheVideoList()
        {
            using (var server = new LoopbackServer((path, body) => Tuple.Create(200, Found)))
            {
                Youtube.SearchUrl = server.Url + "youtube/v3/search";
                // SearchUrl and SearchKey are static settings shared by every test in this class.
                Youtube.SearchKey = "K1";

                var list = Youtube.Search("plant cells");

                var video = Assert.Single(list);
                Assert.Equal("abc123", video.Id.VideoId);
                Assert.Equal("Photosynthesis", video.Snippet.Title);
                Assert.Equal("Science", video.Snippet.ChannelTitle);
                Assert.Equal("http://img/m.jpg", video.Snippet.Thumbnails.Medium.Url);
                // The query's space is sent as %20 and the key is appended as the last parameter.
                Assert.Equal("/youtube/v3/search?part=snippet&q=plant%20cells&maxResults=30&order=viewCount&safeSearch=strict" +
                             "&type=video&videoCategoryId=27&videoEmbeddable=true&key=K1", server.Requests.First().Item1);
            }
        }

        [Fact]
        public void Search_ReturnsNullOnAnError()
        {
            using (var server = new LoopbackServer((path, body) => Tuple.Create(400, "{\"error\":{\"code\":400,\"message\":\"Bad Request\"}}")))
            {
                Youtube.SearchUrl = server.Url + "search";

                // With the second argument false, the category filter is left out; a 400 answer
                // gives null, not an empty list.
                Assert.Null(Youtube.Search("x", false));
                Assert.DoesNotContain("videoCategoryId", server.Requests.First().Item1);
            }
        }

        [Fact]
        public void Search_OnQuotaAsksTheKeyServiceForTheBackupKey()
        {
            // Requests to /search get the quota error; every other path gets a JSON body with an
            // apiKey field.
            using (var server = new LoopbackServer((path, body) => path.StartsWith("/search")
                       ? Tuple.Create(403, Quota) : Tuple.Create(200, "{\"apiKey\":\"bm85TIXhD2O3cFRcRG==\"}")))
            {
                Youtube.SearchUrl = server.Url + "search";
                Youtube.KeyServiceUrl = server.Url + "key";
                Youtube.BackupKeyServiceUrl = server.Url + "backupkey";
                Youtube.SearchKey = "K1";

                Youtube.UpdateDefaultAPIKey(YouTubeClientName.KN_Win_Prod_Teach);
                var list = Youtube.Search("x");

                // the key cannot be decrypted without the product's private key: the search key stays, no results
                Assert.Empty(list);
                Assert.Equal("K1", Youtube.SearchKey);
                // The client name's underscores become hyphens: KN_Win_Prod_Teach is sent as
                // KN-Win-Prod-Teach.
                Assert.Equal("/key?client=KN-Win-Prod-Teach", server.Requests.First().Item1);
                // The last request is to the backup key service with backup=true, made after the
                // search hit the quota error.
                Assert.Equal("/backupkey?client=KN-Win-Prod-Teach&backup=true", server.Requests.Last().Item1);
            }
        }
    }
}
