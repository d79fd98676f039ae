/*
 * Fetches plain-text extracts for a title from the MediaWiki API and returns one string per page
 * found. The nested classes model only the JSON path query.pages.*.extract that Newtonsoft fills
 * in.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using Newtonsoft.Json;

namespace WikipediaApi
{   
    public class WikiSearch
    {
        public static string ApiUrl = "http://en.wikipedia.org/w/api.php";

        public static List<string> Search(string keyword)
        {
            List<string> resultList = new List<string>();

            WebClient wc = new WebClient();
            // Spaces become underscores before escaping, so "New York" is sent as titles=New_York,
            // and the redirects flag makes the API resolve redirected titles.
            string url = ApiUrl + "?format=json&action=query&redirects&prop=extracts&explaintext=1&titles=" + Uri.EscapeDataString(keyword.Replace(' ', '_'));

            using (Stream stream = wc.OpenRead(url))
            using (StreamReader sr = new StreamReader(stream))
            {
                try
                {
                    var result = new JsonSerializer().Deserialize<Result>(new JsonTextReader(sr));
                    foreach (var page in result.query.pages.Values)
                    {
                        resultList.Add(page.extract);
                    }
                    
                }
                catch(Exception ex)
                {
                    // A parse failure yields a one-item list holding this message instead of an
                    // exception.
                    resultList.Add("Error: No Search Result Found. " + ex.Message);
                }
            }
            return resultList;
        }

        public class Result
        {
            public Query query { get; set; }
        }

        public class Query
        {
            /// <summary>
            /// Keys are page ID strings and go unused, since only the values are read.
            /// </summary>
            public Dictionary<string, Page> pages { get; set; }
        }

        public class Page
        {
            public string extract { get; set; }
        }
    }
}
