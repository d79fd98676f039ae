/*
 * Tests the Wikipedia search against a local server returning canned JSON: the extract of each
 * returned page becomes one result string, the query URL is built from the title, and an answer
 * that is not JSON yields a single error message instead of an exception.
 */
using System;
using System.Linq;
using TestSupport;
using WikipediaApi;
using Xunit;

namespace Libraries.Tests
{
    public class WikipediaTests
    {
        [Fact]
        public void Search_ReturnsThePageExtracts()
        {
            using (var server = new LoopbackServer((path, body) => Tuple.Create(200,
                "{\"batchcomplete\":\"\",\"query\":{\"pages\":{\"736\":{\"pageid\":736,\"title\":\"Albert Einstein\",\"extract\":\"Albert Einstein was a physicist.\"}}}}")))
            {
                // ApiUrl is static, so each test points it at its own server before searching.
                WikiSearch.ApiUrl = server.Url + "w/api.php";

                var result = WikiSearch.Search("Albert Einstein");

                Assert.Equal(new[] { "Albert Einstein was a physicist." }, result);
                // The space in the title becomes an underscore in the titles parameter, and the
                // request asks for plain-text extracts following redirects.
                Assert.Equal("/w/api.php?format=json&action=query&redirects&prop=extracts&explaintext=1&titles=Albert_Einstein",
                             server.Requests.First().Item1);
            }
        }

        [Fact]
        public void Search_ReportsAnUnreadableAnswer()
        {
            using (var server = new LoopbackServer((path, body) => Tuple.Create(200, "<html>maintenance</html>")))
            {
                WikiSearch.ApiUrl = server.Url + "w/api.php";

                var result = WikiSearch.Search("x");

                // An HTML answer cannot be parsed, so the result holds one string carrying the
                // error prefix.
                Assert.StartsWith("Error: No Search Result Found. ", Assert.Single(result));
            }
        }
    }
}
