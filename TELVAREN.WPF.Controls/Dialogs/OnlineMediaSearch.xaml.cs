/*
 * Searches online sources for images, videos or wiki text that match the typed keyword, and shows
 * the hits in the results panel. A type button sets the media type and starts a BackgroundWorker.
 * Its DoWork first rejects keywords that contain a word from the unsafe-words file, then queries
 * the sources for that type, and falls back to a local offline folder when the online queries
 * count as failed. RunWorkerCompleted, back on the UI thread, fills the thumbnails or wiki text,
 * reports each source that returned a list to the cloud store, and re-enables the search panel.
 * IsSearching and CurrentType are shared between the UI handlers and the worker.
 */
namespace TELVAREN.WPF.Controls.Dialogs
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net.Http;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using TELVAREN.WPF.Controls.Buttons;
    using TELVAREN.WPF.Controls.Helpers;
    using TELVAREN.WPF.Controls.SearchLogic;
    using Google.API.Search;
    using log4net;
    using MimeMapping;
    using VimeoAPI;
    using VimeoAPI.BusinessObject;
    using WikipediaApi;
    using YoutubeSearchAPIv3;

    /// <summary>
    /// Interaction logic for OnlineMediaSearch.xaml
    /// </summary>
    public partial class OnlineMediaSearch : UserControl
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(TELVAREN.WPF.Controls.Dialogs.OnlineMediaSearch));

        public event DropLayer.DropLayerEventHandler Dropped;

        /// <summary>
        /// Reads and writes the input box text, which is also the value the worker receives as its
        /// search argument.
        /// </summary>
        public string Keyword
        {
            get
            {
                return this.InputBox.InputString;
            }
            set
            {
                this.InputBox.InputString = value;
            }
        }

        // Bad word array.
        protected List<string> BadWordList;

        /// <summary>
        /// Get the bad word array file. after initialize, array count can be more 0.
        /// </summary>
        private void initializeBadWordArray()
        {
            // Loads one word per line from the unsafe-words file and skips empty lines. If the
            // file is absent, the list stays empty, which turns filtering off in ReplaceBadWords.
            this.BadWordList.Clear();

            if (File.Exists(ResLibHelper.UnsafeWordsFilePath))
            {
                using (FileStream fileStream = File.OpenRead(ResLibHelper.UnsafeWordsFilePath))
                {
                    using (StreamReader streamReader = new StreamReader(fileStream))
                    {
                        while (!streamReader.EndOfStream)
                        {
                            string str = streamReader.ReadLine();
                            if (!string.IsNullOrEmpty(str))
                            {
                                this.BadWordList.Add(str);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns "^^" and sets the count to 1 when the text contains a listed word.
        /// </summary>
        public string ReplaceBadWords(string data, List<string> badWords, out int badWordCount)
        {
            badWordCount = 0;
            // With no loaded words, the input comes back unchanged and the count stays 0.
            if (this.BadWordList == null || this.BadWordList.Count <= 0)
            {
                return data;
            }

            // Builds one alternation of the escaped words bounded by \b, so only whole words
            // match. With the list [cat], "Cat food" is lowercased to "cat food" and matches,
            // while "category" does not.
            Regex regex = new Regex(@"\b(" + string.Join("|", this.BadWordList.Select(Regex.Escape).ToArray()) + @")\b");
            MatchCollection MC = regex.Matches(data.ToLower());
            // The first match ends the method, returning the marker "^^" with a count of 1; the
            // count is never set above 1.
            foreach (Match match in MC)
            {
                badWordCount = 1;
                return "^^";
            }
            return data;
        }
        
        /// <summary>
        /// Guards against overlapping searches: set in SearchMedia before the worker starts, and
        /// cleared in RunWorkerCompleted.
        /// </summary>
        private bool IsSearching = false;
        /// <summary>
        /// The media type of the running search; DoWork reads it on the worker thread to pick which
        /// sources to query.
        /// </summary>
        private MediaType CurrentType;
        
        public OnlineMediaSearch(IEmptyDialog parent, Window root)
        {
            InitializeComponent();
            this.UniSearchResults.RootWindow = root;
            this.InputBox.ConfirmButtonVisible = false;
            this.InputBox.WritingField.EnterPressed += this.WritingField_EnterPressed;
            this.UniSearchResults.Dropped += this.UniSearchResults_Dropped;
            
            this.VideoBlock.Text = LangSource.Get("VideoBtnLabel");
            this.ImageBlock.Text = LangSource.Get("ImageBtnLabel");
            this.BadWordList = new List<string>();
            this.initializeBadWordArray();
        }
        
        /// <summary>
        /// Enter always starts an image search, whichever type button is checked.
        /// </summary>
        private void WritingField_EnterPressed(object sender, EventArgs e)
        {
            this.ImageBtn_Click(this, null);
        }
        
        private void SearchMedia(MediaType t)
        {
            // The panel is disabled before the guard. A click during a running search therefore
            // leaves it disabled until that search completes and RunWorkerCompleted re-enables it.
            this.SearchPanel.IsEnabled = false;
            this.LoadingText.Visibility = Visibility.Hidden;
            if (!this.IsSearching)
            {
                this.CurrentType = t;
                // Checks exactly the one button that matches the requested type, so the three
                // behave as a radio group.
                this.ImageBtn.IsChecked = new bool?(this.CurrentType == MediaType.Image);
                this.VideoBtn.IsChecked = new bool?(this.CurrentType == MediaType.Video);
                this.WikiBtn.IsChecked = new bool?(this.CurrentType == MediaType.Text);

                // Paging buttons are hidden for text searches, which display only the first wiki
                // entry rather than pages of thumbnails.
                if (this.WikiBtn.IsChecked == true)
                {
                    this.UniSearchResults.PrevBtn.Visibility = Visibility.Hidden;
                    this.UniSearchResults.NextBtn.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.UniSearchResults.PrevBtn.Visibility = Visibility.Visible;
                    this.UniSearchResults.NextBtn.Visibility = Visibility.Visible;
                }
                this.LoadingText.Text = LangSource.Get("Loading");
                this.LoadingText.FontSize = 40.0;
                this.LoadingText.Visibility = Visibility.Visible;

                this.IsSearching = true;

                //start search
                BackgroundWorker SearchBackgroundWorker = new BackgroundWorker();
                SearchBackgroundWorker.DoWork += this.SearchBackgroundWorker_DoWork;
                SearchBackgroundWorker.RunWorkerCompleted += this.SearchBackgroundWorker_RunWorkerCompleted;
                // The keyword is read once and passed as the worker argument, so later edits to
                // the input box do not affect this search.
                SearchBackgroundWorker.RunWorkerAsync(this.InputBox.InputString);
            }
        }

        private void SearchBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // An exception thrown in DoWork arrives here as e.Error. The "BadWord" message from
            // the keyword check gets its own text; every other failure shows the no-results text.
            if (e.Error != null)
            {
                string errorMsg = e.Error.Message;

                if (errorMsg == "BadWord")
                    this.LoadingText.Text = LangSource.Get("ExplicitKeywordSearch");
                else
                    this.LoadingText.Text = LangSource.Get("NoResults");

                this.LoadingText.FontSize = 20.0;
                this.LoadingText.Visibility = Visibility.Visible;
                this.IsSearching = false;
                this.SearchPanel.IsEnabled = true;
                return;
            }

            // A null result means the online search counted as failed and SearchOffline found
            // nothing; the else branch then shows the could-not-load text.
            if (e.Result != null)
            {
                UniSearchHelperObject obj = e.Result as UniSearchHelperObject;
                // Old thumbnails and wiki text are cleared first, so hits from the previous search
                // do not mix with this one's.
                this.UniSearchResults.ClearThumbs();
                this.UniSearchResults.Wikitext.Visibility = Visibility.Hidden;
                this.UniSearchResults.WikiPasteToolTip.Visibility = Visibility.Hidden;
                
                // Each non-null source list, even an empty one, is added to the panel and reported
                // to the cloud store with a tag that names the media kind and source. An offline
                // result always carries a non-null ICloudResult, so it is reported under the image
                // tag.
                if (obj.GoogleResult != null)
                {
                    this.UniSearchResults.SetThumbs(GoogleSearch.GetThumbnails(obj.GoogleResult), true);
                    CloudStoreHelper.PostKeywordToCloud(this.Keyword, "image-google");
                }
                if (obj.ICloudResult != null)
                {
                    this.UniSearchResults.SetThumbs(MyCloudSearch.GetThumbnails(obj.ICloudResult), true);
                    CloudStoreHelper.PostKeywordToCloud(this.Keyword, "image-cnxcloud");
                }
                if (obj.YoutubeResult != null)
                {
                    this.UniSearchResults.SetThumbs(YoutubeSearchv3.GetThumbnails(obj.YoutubeResult), true);
                    CloudStoreHelper.PostKeywordToCloud(this.Keyword, "video-youtube");
                }
                if (obj.VimeoResult != null)
                {
                    this.UniSearchResults.SetThumbs(VimeoSearch.GetThumbnails(obj.VimeoResult), true);
                    CloudStoreHelper.PostKeywordToCloud(this.Keyword, "video-vimeo");
                }
                if (obj.DailyMotionResult != null)
                {
                    this.UniSearchResults.SetThumbs(DailyMotionSearch.GetThumbnails(obj.DailyMotionResult), true);
                    CloudStoreHelper.PostKeywordToCloud(this.Keyword, "video-dailymotion");
                }
                // The wiki text needs a non-empty list because the first entry is shown.
                if (obj.WikipediaResult != null && obj.WikipediaResult.Count > 0)
                {
                    this.UniSearchResults.Wikitext.Visibility = Visibility.Visible;
                    this.UniSearchResults.WikiPasteToolTip.Visibility = Visibility.Visible;
                    this.UniSearchResults.Wikitext.Text = obj.WikipediaResult.First<string>();
                    CloudStoreHelper.PostKeywordToCloud(this.Keyword, "text-wiki");
                }
                this.UniSearchResults.StartLoading();
                // The no-results text appears when every list is null or empty. LoadingText is
                // still visible from SearchMedia, so only its text and size change here.
                if (
                    (obj.GoogleResult == null || obj.GoogleResult.Count == 0)
                    && (obj.ICloudResult == null || obj.ICloudResult.Count == 0)
                    && (obj.YoutubeResult == null || obj.YoutubeResult.Count == 0)
                    && (obj.VimeoResult == null || obj.VimeoResult.Count == 0)
                    && (obj.DailyMotionResult == null || obj.DailyMotionResult.Count == 0)
                    && (obj.WikipediaResult == null || obj.WikipediaResult.Count == 0)
                    )
                {
                    this.LoadingText.FontSize = 20.0;
                    this.LoadingText.Text = LangSource.Get("NoResults");
                }
                else
                {
                    this.LoadingText.Visibility = Visibility.Hidden;
                }
                this.IsSearching = false;
            }
            else
            {
                // Visibility is left as SearchMedia set it, so the could-not-load text is shown
                // over the previous results.
                this.LoadingText.FontSize = 20.0;
                this.LoadingText.Text = LangSource.Get("CouldNotLoadMedia");
                this.IsSearching = false;
            }
            this.SearchPanel.IsEnabled = true;
        }
        
        /// <summary>
        /// Runs on a worker thread and reports failure in two ways: by throwing, which lands in
        /// e.Error, or through the errorWithOnlineSearch flag, which switches to the offline
        /// search.
        /// </summary>
        private void SearchBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            IList<IImageResult> googleResult = null;
            List<CloudImageInfo> iCloudResult = null;
            List<YoutubeVideoData> youtubeResult = null;
            List<VideoExtracted> vimeoResult = null;
            List<DailyMotionAPI.DailyMotionVideo> dailyMotionResult = null;
            IList<string> wikiResult = null;
            e.Result = null;

            string keyword = e.Argument as string;
            int badWordCount = 0;
            // A keyword that contains a listed word aborts the search; the thrown message is what
            // RunWorkerCompleted tests for.
            string replaceKeyword = ReplaceBadWords(keyword, this.BadWordList, out badWordCount);
            if (badWordCount == 1)
            {
                throw new InvalidOperationException("BadWord");
            }

            // Each source sits in its own try, so one failing service does not stop the others.
            // Only the sources for CurrentType run. Each success clears the flag. For images and
            // text, a single failure leaves the flag set and forces the offline search.
            bool errorWithOnlineSearch = false;

            try
            {
                if (this.CurrentType == MediaType.Image)
                {
                    MyCloudSearch MCSearch = new MyCloudSearch(keyword);
                    iCloudResult = MCSearch.Search();
                }
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                log.Debug(ex.StackTrace);
                errorWithOnlineSearch = true;
            }
            try
            {
                if (this.CurrentType == MediaType.Video)
                {
                    youtubeResult = YoutubeSearchv3.SearchRawResult(keyword);
                    errorWithOnlineSearch = false;
                }
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                log.Debug(ex.StackTrace);
                errorWithOnlineSearch = true;
            }
            try
            {
                if (this.CurrentType == MediaType.Video)
                {
                    vimeoResult = Vimeo.Search(keyword);
                    errorWithOnlineSearch = false;
                }
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                log.Debug(ex.StackTrace);
                // A Vimeo failure counts only when YouTube produced nothing. If YouTube throws but
                // Vimeo answers, the flag ends false and the online lists are used.
                errorWithOnlineSearch = youtubeResult == null;
            }
            try
            {
                if (this.CurrentType == MediaType.Video)
                {
                    dailyMotionResult = DailyMotionAPI.DailyMotion.Search(keyword);
                    errorWithOnlineSearch = false;
                }
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                log.Debug(ex.StackTrace);
                // A DailyMotion failure counts only when neither earlier video source produced a
                // list.
                errorWithOnlineSearch = youtubeResult == null && vimeoResult == null;
            }
            try
            {
                if (this.CurrentType == MediaType.Text)
                {
                    wikiResult = WikiSearch.Search(keyword);
                    errorWithOnlineSearch = false;
                }
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                log.Debug(ex.StackTrace);
                errorWithOnlineSearch = true;
            }

            if (!errorWithOnlineSearch)
            {
                e.Result = new UniSearchHelperObject
                {
                    GoogleResult = googleResult,
                    ICloudResult = iCloudResult,
                    YoutubeResult = youtubeResult,
                    VimeoResult = vimeoResult,
                    DailyMotionResult = dailyMotionResult,
                    WikipediaResult = wikiResult
                };
            }
            else
            {
                // Local files replace the online search; a null from SearchOffline becomes a null
                // result, which RunWorkerCompleted shows as could-not-load.
                e.Result = OnlineMediaSearch.SearchOffline(keyword, this.CurrentType);
            }
        }

        /// <summary>
        /// Looks for a subfolder of the offline library whose name appears in the keyword and, for
        /// images, turns that subfolder's images into CloudImageInfo entries. Returns null when the
        /// type's folder does not exist or no subfolder matches.
        /// </summary>
        public static UniSearchHelperObject SearchOffline(string keyword, MediaType type)
        {
            // Text searches get no type suffix, so they look directly in the Offline folder.
            string baseOfflineFolder = ResLibHelper.CustomLibFolder + "/Offline";
            if (type == MediaType.Image)
            {
                baseOfflineFolder += "/image";
            }
            else if (type == MediaType.Video)
            {
                baseOfflineFolder += "/video";
            }
            if (Directory.Exists(baseOfflineFolder))
            {
                // Blocks the calling thread for three seconds; when called from DoWork, this
                // delays only the worker, not the UI.
                Thread.Sleep(3000);
                string[] offlineFolders = Directory.GetDirectories(baseOfflineFolder);
                bool find = false;
                foreach (string fd in offlineFolders)
                {
                    // A case-insensitive substring test of the keyword against each folder name,
                    // taking the first match in directory order. The keyword "Red Cats" matches a
                    // folder named "cat", since "red cats" contains "cat".
                    if (keyword.ToLower().Contains(Path.GetFileName(fd).ToLower()))
                    {
                        baseOfflineFolder = fd;
                        find = true;
                        break;
                    }
                }
                if (!find)
                {
                    return null;
                }
                UniSearchHelperObject o = new UniSearchHelperObject();
                // The list is created for every type. A matched video or text folder therefore
                // yields an object with an empty image list and every other source null.
                o.ICloudResult = new List<CloudImageInfo>();
                if (type == MediaType.Image)
                {
                    var images = ResLibHelper.GetImagesByPath(baseOfflineFolder);
                    foreach (string img in images)
                    {
                        CloudImageInfo ci = new CloudImageInfo();
                        // The full image file also serves as its own thumbnail.
                        ci.Url = img;
                        ci.Title = Path.GetFileName(img);
                        ci.Thumbnail = new CloudImageInfo();
                        ci.Thumbnail.Url = img;
                        o.ICloudResult.Add(ci);
                    }
                }
                
                return o;
            }
            return null;
        }

        /// <summary>
        /// Shows externally supplied elements in the results panel, passing false where the online
        /// path passes true to SetThumbs; a null list is ignored.
        /// </summary>
        public void SetResult(IList<FrameworkElement> re)
        {
            if (re != null)
            {
                this.UniSearchResults.SetThumbs(re, false);
                this.UniSearchResults.StartLoading();
            }
        }
        private void UniSearchResults_Dropped(object sender, DropLayer.DropLayerEventArgs args)
        {
            // Re-raises the results panel's drop with this control as sender, so owners subscribe
            // here instead of to the inner panel.
            if (this.Dropped != null)
            {
                this.Dropped(this, args);
            }
        }
        private void ImageBtn_Click(object sender, RoutedEventArgs e)
        {
            this.SearchMedia(MediaType.Image);
        }

        private void VideoBtn_Click(object sender, RoutedEventArgs e)
        {
            this.SearchMedia(MediaType.Video);
        }

        private void WikiBtn_Click(object sender, RoutedEventArgs e)
        {
            this.SearchMedia(MediaType.Text);
        }
    }

}
