/*
 * Queries the YouTube GData video feed for videos in the Education category with strict safe
 * search. It turns the returned Atom entries into online-video files through the factory. Search
 * chains the two steps and returns null when the search word is blank. GetThumbnails skips entries
 * that have no usable image, as well as any entry whose handling throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Google.GData.Client;
using Google.GData.Extensions;
using TELVAREN.LMS.Logic;
using System.Text.RegularExpressions;
using System.IO;

namespace TELVAREN.LMS.Helper
{
    public class YoutubeSearch
    {
        public static AtomFeed SearchRawResult(String searchword)
        {
            // Retrieves 30 results by default.
            return SearchRawResult(searchword, 30);
        }

        public static AtomFeed SearchRawResult(String searchword, int amount)
        {
            if (!String.IsNullOrWhiteSpace(searchword))
            {
                // Trimmed and URL-encoded before it is appended as the q parameter.
                String encoded = Google.GData.Client.HttpUtility.UrlEncode(searchword.Trim());
                string todo = "http://gdata.youtube.com/feeds/videos?category=Education&format=5&safeSearch=strict&q=" + encoded;
                FeedQuery query = new FeedQuery("");
                Service service = new Service("youtube");
                query.Uri = new Uri(todo);
                // Retrieves the first amount entries; format=5 is sent both in the URI and as an
                // extra parameter.
                query.StartIndex = 0;
                query.NumberToRetrieve = amount;
                query.ExtraParameters = "format=5";

                AtomFeed mFeed = service.Query(query);
                return mFeed;
            }

            return null;
        }

        public static IList<LMSFile> GetThumbnails(AtomFeed resultFeed, ILMSFactory factory)
        {
            IList<LMSFile> thumbList = new List<LMSFile>();

            foreach (AtomEntry entry in resultFeed.Entries)
            {
                try
                {
                    String img = "";
                    // When both the content and the alternate URI exist as local files, the
                    // content string itself is used as the image path.
                    if (System.IO.File.Exists(entry.Content.Content) &&
                        System.IO.File.Exists(entry.AlternateUri.Content))
                    {
                        img = entry.Content.Content;
                    }
                    else
                    {
                        Regex reImg = new Regex("<img[^>]+>");
                        var matches = reImg.Matches(entry.Content.Content);
                        foreach (Match matched in matches)
                        {
                            int posStartSrc = matched.ToString().IndexOf("src=");
                            int posEndSrc = matched.ToString().IndexOf(".jpg");

                            if (posStartSrc > 0 && posEndSrc > 0 && (posEndSrc - posStartSrc) > 0)
                            {
                                img = matched.ToString().Substring(posStartSrc + 5, posEndSrc - posStartSrc - 1);
                            }
                        }
                    }

                    // Entries that yield no image path are skipped, so the list can be shorter
                    // than the feed.
                    if (!String.IsNullOrEmpty(img))
                    {
                        var thumb = factory.CreateOnlineVideo(entry.AlternateUri.Content, img, entry.Title.Text) as LMSOnlineVideo;
                        
                        thumbList.Add(thumb);
                    }
                }
                catch (Exception)
                {
                } //do nth: eat the exception...
                //apparently some exception arise from downloading some picture etc...
            }
            return thumbList;
        }

        public static IList<LMSFile> Search(String searchword, int amount, ILMSFactory factory)
        {
            AtomFeed resultFeed = SearchRawResult(searchword, amount);

            if (resultFeed == null)
            {
                // Null marks a blank search word and differs from an empty list, which means the
                // search ran but no entry produced a thumbnail.
                return null;
            }
            return GetThumbnails(resultFeed, factory);
        }
    }
}
