/*
 * Runs one media search at a time on a BackgroundWorker and reports the results through
 * BotResultEventHandler. SearchMedia records the keyword and media type in fields. The worker then
 * rejects keywords that hit the bad-word list and queries the providers for that type: the image
 * search for images, YouTube, Vimeo and DailyMotion for video, Wikipedia for text. The completion
 * handler copies image, YouTube and Wikipedia results into the shared resultInfo, posts the
 * keyword to cloud storage with a per-type tag, and raises the event. A rejected keyword or a
 * failed search ends without raising it.
 */
using Google.API.Search;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.SearchLogic;
using DailyMotionAPI;
using log4net;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using VimeoAPI.BusinessObject;
using YoutubeSearchAPIv3;

namespace TELVAREN.WPF.Controls.EinsHandler
{
    public class CloudSearchHandler
    {
        private EinsContentTypes currentMediaType;
        /// <summary>
        /// True from SearchMedia until the completion handler finishes; while it is set, further
        /// SearchMedia calls are dropped, not queued.
        /// </summary>
        private Boolean IsSearching;
        /// <summary>
        /// Loaded once in the constructor from the unsafe-words file, one entry per non-empty line.
        /// It stays empty when the file is missing, and an empty list turns the bad-word check off.
        /// </summary>
        protected List<string> BadWordList;
        protected static readonly ILog log = LogManager.GetLogger(typeof(CloudSearchHandler));

        /// <summary>
        /// Reused for every search. Each of its result lists is cleared and refilled only when the
        /// matching provider returned a list, so lists for other media types keep their earlier
        /// contents.
        /// </summary>
        private EinsResultInfo resultInfo;
        private string currKeyword;
        public event EinsBotResultEventHandler BotResultEventHandler;

        public CloudSearchHandler()
        {
            IsSearching = false;
            BadWordList = new List<string>();
            resultInfo = new EinsResultInfo();
            InitializeBadWordArray();
        }

        /// <summary>
        /// Clear first so that calling this again reloads the list instead of appending duplicates.
        /// </summary>
        private void InitializeBadWordArray()
        {
            BadWordList.Clear();
            if (File.Exists(ResLibHelper.UnsafeWordsFilePath))
            {
                using (FileStream fs = File.OpenRead(ResLibHelper.UnsafeWordsFilePath))
                {
                    using (StreamReader reader = new StreamReader(fs))
                    {
                        while (!reader.EndOfStream)
                        {
                            string word = reader.ReadLine();
                            if (!string.IsNullOrEmpty(word))
                                BadWordList.Add(word);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns "^^" with badWordCount 1 as soon as one entry of BadWordList occurs as a whole
        /// word in data. Otherwise it returns data unchanged with badWordCount 0.
        /// </summary>
        public string ReplaceBadWords(string data, List<string> badWords, out int badWordCount)
        {
            badWordCount = 0;
            if (BadWordList != null && BadWordList.Count > 0)
            {
                // Each entry is regex-escaped and joined into one alternation between word
                // boundaries. For example, "cat" and "dog" give \b(cat|dog)\b, which matches "Dog
                // food" but not "catalog".
                var wholeWord = new Regex(@"\b(" + string.Join("|", BadWordList.Select(Regex.Escape).ToArray()) + @")\b");
                // Only the input is lowercased, so only list entries written in lowercase can
                // match.
                var wordMatches = wholeWord.Matches(data.ToLower());
                foreach (Match wordMatch in wordMatches)
                {
                    badWordCount = 1;
                    return "^^";
                }
            }

            return data;
        }

        public void SearchMedia(EinsContentTypes t, string keyword)
        {
            if (!IsSearching)
            {
                // Keyword and type are stored before the worker starts because DoWork and the
                // completion handler read them from these fields.
                currKeyword = keyword;
                currentMediaType = t;
                IsSearching = true;
                // A new worker is created per search. BackgroundWorker raises RunWorkerCompleted
                // through the synchronization context captured at RunWorkerAsync, so a search
                // started on a UI thread has its results handled on that thread.
                BackgroundWorker searchWorker = new BackgroundWorker();
                searchWorker.DoWork += SearchBackgroundWorker_DoWork;
                searchWorker.RunWorkerCompleted += SearchBackgroundWorker_RunWorkerCompleted;
                searchWorker.RunWorkerAsync(keyword);
            }
        }

        private void SearchBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The bad-word rejection in DoWork is thrown as InvalidOperationException and arrives
            // here as e.Error. The search ends with only a console message and no event.
            if (e.Error is System.InvalidOperationException)
            {
                var error = e.Error.Message;
                System.Console.WriteLine("error searching " + error);
                IsSearching = false;
                return;
            }
            else if (e.Result != null)
            {
                var unifyResult = e.Result as UniSearchHelperObject;

                // A null list leaves the previous results of that kind in resultInfo untouched.
                if (unifyResult.ICloudResult != null)
                {
                    if (resultInfo.getImageResult().Count != 0)
                        resultInfo.getImageResult().Clear();

                    for (int i = 0; i < unifyResult.ICloudResult.Count; i++)
                    {
                        resultInfo.InsertResultInfo(EinsContentTypes.Image,
                            unifyResult.ICloudResult[i].Url,
                            unifyResult.ICloudResult[i].Width,
                            unifyResult.ICloudResult[i].Height, "");
                    }

                    // The keyword is posted whenever the image list is non-null, even when it is
                    // empty.
                    CloudStoreHelper.PostKeywordToCloud(currKeyword, "askeins-image");
                }

                if (unifyResult.YoutubeResult != null)
                {
                    if (resultInfo.getVideoResult().Count != 0)
                        resultInfo.getVideoResult().Clear();
                    for (int i = 0; i < unifyResult.YoutubeResult.Count; i++)
                    {                        
                        // Each video becomes an embed address built from its id, with a fixed 480
                        // by 360 size and the default thumbnail address as the last argument.
                        resultInfo.InsertResultInfo(EinsContentTypes.Video,
                            "https://www.youtube-nocookie.com/embed/" + unifyResult.YoutubeResult[i].Id.VideoId, 
                            "480", "360", unifyResult.YoutubeResult[i].Snippet.Thumbnails.Default.Url);                        
                    }

                    CloudStoreHelper.PostKeywordToCloud(currKeyword, "askeins-video");
                }

                if (unifyResult.WikipediaResult != null)
                {
                    if (resultInfo.getTextResult().Count != 0)
                        resultInfo.getTextResult().Clear();
                    for (int i = 0; i < unifyResult.WikipediaResult.Count; i++)
                    {
                        // Wikipedia entries are plain strings and go in as text results with "0"
                        // for both sizes.
                        resultInfo.InsertResultInfo(EinsContentTypes.Text, 
                            unifyResult.WikipediaResult[i], "0", "0", "");
                    }

                    CloudStoreHelper.PostKeywordToCloud(currKeyword, "askeins-text");                    
                }

                // Cleared before the event is raised, so a subscriber may start the next search
                // from inside its handler.
                IsSearching = false;

                if (BotResultEventHandler != null)
                {
                    BotResultEventHandler(this, new EinsBotResultArgs(resultInfo));
                }                
            }
            else
            {
                System.Console.WriteLine("CouldNotLoadMedia");
                IsSearching = false;
            }
        }

        /// <summary>
        /// Runs on a worker thread. e.Result ends up as either a UniSearchHelperObject holding the
        /// lists of the selected media type, with the others null, or null when the search failed.
        /// </summary>
        private void SearchBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            IList<IImageResult> googleData = null;
            List<CloudImageInfo> parsedResult = null;
            List<YoutubeVideoData> YoutubeResult = null;
            List<VideoExtracted> VimeoResult = null;
            List<DailyMotionVideo> DailyMotionResult = null;
            IList<string> WikipediaResult = null;

            e.Result = null;
            string data = e.Argument as string;

            int badWordCount = 0;
            var replaceResult = ReplaceBadWords(data, BadWordList, out badWordCount);

            // The exception ends DoWork before any provider is queried. It reaches the completion
            // handler as e.Error rather than as a null result.
            if (badWordCount == 1) {
                data = replaceResult;
                throw new System.InvalidOperationException("BadWord");
            }

            // Each provider call sits in its own try, so one failing provider does not stop the
            // later ones. The blocks run in order, and the last block that runs for the media type
            // sets hasError.
            bool hasError = false;

            try
            {
                if (currentMediaType == EinsContentTypes.Image)
                {
                    MyCloudSearch myCloudSearch = new MyCloudSearch(data);
                    parsedResult = myCloudSearch.Search();
                }
            }
            catch (Exception exp)
            {
                log.Debug(exp.Message);
                log.Debug(exp.StackTrace);
                hasError = true;
            }

            try
            {
                if (currentMediaType == EinsContentTypes.Video)
                {
                    YoutubeResult = YoutubeSearchv3.SearchRawResult(data);
                    hasError = false;
                }
            }
            catch (Exception exp)
            {
                log.Debug(exp.Message);
                log.Debug(exp.StackTrace);
                hasError = true;
            }

            try
            {
                if (currentMediaType == EinsContentTypes.Video)
                {
                    VimeoResult = VimeoAPI.Vimeo.Search(data);
                    hasError = false;
                }
            }
            catch (Exception exp)
            {
                log.Debug(exp.Message);
                log.Debug(exp.StackTrace);
                hasError = true;
            }

            try
            {
                if (currentMediaType == EinsContentTypes.Video)
                {
                    DailyMotionResult = DailyMotion.Search(data);
                    hasError = false;
                }
            }
            catch (Exception exp)
            {
                log.Debug(exp.Message);
                log.Debug(exp.StackTrace);
                // For video, this block settles the outcome: a DailyMotion success clears any
                // earlier failure. A DailyMotion failure counts only when YouTube and Vimeo both
                // gave null. Example: YouTube throws, Vimeo returns a list, DailyMotion throws;
                // hasError ends false and the Vimeo list is kept.
                hasError = YoutubeResult == null && VimeoResult == null;
            }

            try
            {
                if (currentMediaType == EinsContentTypes.Text)
                {
                    WikipediaResult = WikipediaApi.WikiSearch.Search(data);
                    hasError = false;
                }
            }
            catch (Exception exp)
            {
                log.Debug(exp.Message);
                log.Debug(exp.StackTrace);
                hasError = true;
            }

            // With hasError set, every list is dropped and the completion handler only logs
            // "CouldNotLoadMedia".
            if (!hasError)
            {
                UniSearchHelperObject unifyResult = new UniSearchHelperObject();
                unifyResult.GoogleResult = googleData;
                unifyResult.ICloudResult = parsedResult;
                unifyResult.YoutubeResult = YoutubeResult;
                unifyResult.VimeoResult = VimeoResult;
                unifyResult.DailyMotionResult = DailyMotionResult;
                unifyResult.WikipediaResult = WikipediaResult;
                e.Result = unifyResult;
            }
            else
            {
                e.Result = null;
            }
        }

    }
}
