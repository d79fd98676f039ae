// Stand-in for Google.GData.Client (YouTube GData v2, a retired cloud service): contacts no service; a query returns an empty feed.
using System;
using System.Collections.Generic;

namespace Google.GData.Client
{
    public class FeedQuery
    {
        /// <summary>
        /// The base URI is dropped, so Uri stays null unless it is set, unlike Google's FeedQuery,
        /// which builds Uri from it.
        /// </summary>
        public FeedQuery(string baseUri)
        {
        }

        public Uri Uri { get; set; }
        public int StartIndex { get; set; }
        public int NumberToRetrieve { get; set; }
        public string ExtraParameters { get; set; }
    }

    public class Service
    {
        public Service(string applicationName)
        {
        }

        public AtomFeed Query(FeedQuery feedQuery)
        {
            return new AtomFeed();
        }
    }

    public class AtomFeed
    {
        public AtomFeed()
        {
            Entries = new AtomEntryCollection();
        }

        public AtomEntryCollection Entries { get; private set; }
    }

    public class AtomEntryCollection : List<AtomEntry>
    {
    }

    public class AtomEntry
    {
        public AtomContent Content { get; set; }
        public AtomUri AlternateUri { get; set; }
        public AtomTextConstruct Title { get; set; }
    }

    public class AtomContent
    {
        public string Content { get; set; }
    }

    public class AtomUri
    {
        public string Content { get; set; }
    }

    public class AtomTextConstruct
    {
        public string Text { get; set; }
    }

    public static class HttpUtility
    {
        public static string UrlEncode(string text)
        {
            return Uri.EscapeDataString(text);
        }
    }
}

namespace Google.GData.Extensions
{
    public class ExtensionBase
    {
    }
}
