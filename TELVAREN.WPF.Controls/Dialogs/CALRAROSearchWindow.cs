/*
 * Runs media searches from two sources chosen by toggle buttons, and shows the results in
 * UniSearchResults. In my-cloud mode a BackgroundWorker searches the typed keyword through
 * MyCloudSearch, YoutubeSearchv3 or WikipediaApi, according to CurrentType. In CALRARO mode an
 * awaited API call fetches content for the toolbar's current item id. Both paths fill a
 * UniSearchHelperObject that a completion method turns into thumbnails or text. IsSearching guards
 * the worker and is reset when it completes. IsDropped, set when a keyword is passed in, lets the
 * first search run without typed text, and a word list loaded at construction blocks matching
 * keywords before any my-cloud search.
 */
using TELVAREN.Utils.IO;
using TELVAREN.WPF.Controls.DropLayer;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Dialogs;
using TELVAREN.WPF.Controls.Images;
using TELVAREN.WPF.Controls.SearchLogic;
using TELVAREN.Web.Flow;
using TELVAREN.Web.Flow.ApiUtils;
using TELVAREN.Web.Flow.ViewModels;
using log4net;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using System.CodeDom.Compiler;

namespace TELVAREN.WPF.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for CALRAROSearchWindow.xaml
    /// </summary>
    public partial class CALRAROSearchWindow : UserControl
    {
        #region Members

        public event DropLayer.DropLayerEventHandler Dropped;
        public event EventHandler ToDesktopRequested;

        /// <summary>
        /// One logger is shared by every instance; DoWork uses it to record search exceptions it
        /// swallows.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(typeof(CALRAROSearchWindow));
        /// <summary>
        /// The host dialog, sized by the constructor; the constructor's cast means the parent must
        /// really be an EmptyDialog.
        /// </summary>
        private EmptyDialog ParentDialogHolder;

        /// <summary>
        /// Created and wired once in the constructor and reused for every my-cloud search; IsBusy
        /// and IsSearching keep it to one run at a time.
        /// </summary>
        private BackgroundWorker searchBackgroundWorker = null;
        /// <summary>
        /// Read by SearchBackgroundWorker_DoWork to pick the search source, so the type buttons set
        /// it before starting the worker.
        /// </summary>
        private MediaType CurrentType = MediaType.Image;

        /// <summary>
        /// Set true inside DoWork and reset only in RunWorkerCompleted, so it stays true across the
        /// whole run, including runs that return early or throw.
        /// </summary>
        private bool IsSearching = false;
        /// <summary>
        /// True while a keyword given to the constructor has not yet been searched; it lets DoWork
        /// skip the "enter text" prompt, and RunWorkerCompleted clears it after the first search.
        /// </summary>
        private bool IsDropped = false;

        /// <summary>
        /// Words loaded from the words file; ReplaceBadWords matches keywords against this list,
        /// and an empty list disables the check.
        /// </summary>
        protected List<string> BadWordList;

        /// <summary>
        /// Reads and writes the toolbar input box directly, so the value is whatever text is in the
        /// box now.
        /// </summary>
        public string Keyword
        {
            get
            {
                return CALRAROToolbar.InputBox.InputString;
            }

            set
            {
                CALRAROToolbar.InputBox.InputString = value;
            }
        }

        /// <summary>
        /// A null (indeterminate) check state reads as false.
        /// </summary>
        public bool CALRAROChecked
        {
            get
            {
                return calraroBtn.IsChecked.GetValueOrDefault();
            }
            set
            {
                calraroBtn.IsChecked = value;
            }
        }

        public bool MyCloudChecked
        {
            get
            {
                return mycloudBtn.IsChecked.GetValueOrDefault();
            }
            set
            {
                mycloudBtn.IsChecked = value;
            }
        }

        /// <summary>
        /// Rebuilds the list from the file one line per word, skipping empty lines; if the file
        /// does not exist the list is left empty and no keyword is blocked.
        /// </summary>
        private void initializeBadWordArray()
        {
            BadWordList.Clear();

            if (File.Exists(ResLibHelper.UnsafeWordsFilePath))
            {
                using (FileStream fs = File.OpenRead(ResLibHelper.UnsafeWordsFilePath))
                {
                    using (StreamReader s = new StreamReader(fs))
                    {
                        while (!s.EndOfStream)
                        {
                            string word = s.ReadLine();
                            if (!string.IsNullOrEmpty(word))
                                BadWordList.Add(word);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds one regex of every listed word, each escaped and wrapped in word boundaries, and
        /// matches it against the lower-cased input. It reads the BadWordList field rather than the
        /// badWords argument. On the first match it returns "^^" with a count of 1; otherwise it
        /// returns the input unchanged with a count of 0. Example: list ["foo"], input "Foo bar"
        /// lowers to "foo bar", matches, and yields "^^" with a count of 1. With an empty or null
        /// list, the input comes back untouched.
        /// </summary>
        public string ReplaceBadWords(string data, List<string> badWords, out int badWordCount)
        {
            badWordCount = 0;
            if(BadWordList != null && BadWordList.Count > 0)
            {
                Regex bad_word_search = new Regex(@"\b(" + string.Join("|", BadWordList.Select(Regex.Escape).ToArray()) + @")\b");

                // The loop body returns on its first pass, so it only tests whether any match
                // exists.
                foreach (Match m in bad_word_search.Matches(data.ToLower()))
                {                   
                    badWordCount = 1;
                    return "^^";
                }            
            }
            return data;
        }
        #endregion

        #region Contructors

        public enum EWND_STATE { STATE_CALRARO = 0, STATE_MYCLOUD };

        /// <summary>
        /// Anything other than calraroBtn being explicitly true, including null, counts as my-cloud
        /// mode.
        /// </summary>
        private EWND_STATE CurrState
        {
            get
            {
                return  calraroBtn.IsChecked == true ? EWND_STATE.STATE_CALRARO : EWND_STATE.STATE_MYCLOUD;
            }
        }
        private StackPanel CloudSearchbarGrid
        {
            get
            {
                return CALRAROToolbar.SearchPanel;
            }
        }
        private StackPanel CalraroContentBar
        {
            get
            {
                return CALRAROToolbar.CalraroContentButtons;
            }
        }

        /// <summary>
        /// Passing a keyword marks the control as dropped, so the first my-cloud search can run on
        /// that keyword without typing.
        /// </summary>
        public CALRAROSearchWindow(IEmptyDialog parent, Window root, string keyword = null)
        {
            InitializeComponent();

            // The explicit cast throws an InvalidCastException if the parent is some other
            // IEmptyDialog implementation.
            ParentDialogHolder = (EmptyDialog)(parent);
            ParentDialogHolder.DialogWidth = 600;
            ParentDialogHolder.DialogHeight = 385;

            if (keyword != null)
            {
                // IsDropped is set before mycloudBtn is checked below, so mycloudbtn_checked
                // already sees it when it runs for that check.
                IsDropped = true;
                this.Keyword = keyword;
            }

            this.UniSearchResults.RootWindow = root;
            this.UniSearchResults.Dropped += UniSearchResults_Dropped;
            this.UniSearchResults.ToDesktopRequested += UniSearchResults_ToDesktopRequested;

            // The worker is created and wired before mycloudBtn is checked, so a search started
            // from that check has a worker to run on.
            searchBackgroundWorker = new BackgroundWorker();
            searchBackgroundWorker.DoWork += SearchBackgroundWorker_DoWork;
            searchBackgroundWorker.RunWorkerCompleted += SearchBackgroundWorker_RunWorkerCompleted;

            mycloudBtn.IsChecked = true;
            this.CurrentType = MediaType.Image;

            // Confirming the input box starts a search through HandleImageSearch.
            this.CALRAROToolbar.InputBox.Confirmed += new EventHandler(TickBtn_Confirmed);
            // Lets the content picker drive the same loading overlay that Search uses.
            this.CALRAROToolbar.ContentItemPickerDlg.ShowOrHideLoadingEvent += new EventHandler<LoadingModel>(HideOrShowLoadingAnimation);

            BadWordList = new List<string>();
            initializeBadWordArray();
        }

        /// <summary>
        /// Forwards the request with this control as the sender and null arguments.
        /// </summary>
        private void UniSearchResults_ToDesktopRequested(object sender, EventArgs e)
        {
            ToDesktopRequested(this, null);
        }

        /// <summary>
        /// In my-cloud mode this searches with whatever CurrentType was last set, not necessarily
        /// images; in CALRARO mode it fetches image content.
        /// </summary>
        private void TickBtn_Confirmed(object sender, EventArgs e)
        {
             HandleImageSearch();
        }

        private void NavBar_ImgFetched(object sender, EventArgs e)
        {
            Console.WriteLine("NavBar_ImgFetched:");
        }

        #endregion

        #region Methods
        public void Close()
        {

        }

        /// <summary>
        /// A null list is ignored; otherwise the thumbnails are shown and loading starts.
        /// </summary>
        public void SetResult(IList<FrameworkElement> re)
        {
            if (re != null)
            {
                UniSearchResults.SetThumbs(re, false);
                UniSearchResults.StartLoading();
            }
        }

        #endregion

        #region Event Handlers
        /// <summary>
        /// Re-raises the drop with this control as the sender, and only when there are subscribers.
        /// </summary>
        void UniSearchResults_Dropped(object sender, DropLayerEventArgs args)
        {
            if (Dropped != null)
            {
                Dropped(this, args);
            }
        }

        private void ResTextBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
        }

        private void ResTextBox_SelectionEnd(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        private void ResText_PopButtonClicked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Switches to CALRARO mode: it hides the keyword search bar, shows the content bar and
        /// resets the picker selection, clears old thumbnails and shows noTopicPanel until a topic
        /// is chosen.
        /// </summary>
        private void ksarbtn_checked(object sender, RoutedEventArgs e)
        {
            this.CALRAROToolbar.ContentItemPickerDlg.SelectedContentGroup = new KContentItem[6];
            CloudSearchbarGrid.Visibility = System.Windows.Visibility.Collapsed;
            CloudTypePanel.Visibility = System.Windows.Visibility.Visible;
            CalraroContentBar.Visibility = System.Windows.Visibility.Visible;
            CALRAROToolbar.ContentItemPickerDlg.Visibility = System.Windows.Visibility.Collapsed;
            UniSearchResults.ClearThumbs();

            this.CALRAROToolbar.StandardsBtn.Visibility = System.Windows.Visibility.Collapsed;
            this.CALRAROToolbar.SubjectsBtn.Visibility = System.Windows.Visibility.Collapsed;
            this.CALRAROToolbar.UnitsBtn.Visibility = System.Windows.Visibility.Collapsed;
            this.CALRAROToolbar.TopicsBtn.Visibility = System.Windows.Visibility.Collapsed;

            // Calls the toolbar's boards handler directly with null arguments, to set up the
            // toolbar's board view on entry.
            this.CALRAROToolbar.BoardsBtn_Checked(null, null);

            // Removing before adding keeps exactly one subscription, so checking this button
            // repeatedly doesn't run the topic search several times.
            this.CALRAROToolbar.SearchTopic -= CALRAROToolbar_SearchTopic;
            this.CALRAROToolbar.SearchTopic += CALRAROToolbar_SearchTopic;
            DisplaySearchResults(false);

            UniSearchResults.Wikitext.Visibility = Visibility.Hidden;
            UniSearchResults.WikiPasteToolTip.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Called when the toolbar picks a topic. Calling CloudImgBtn_Checked directly runs the
        /// image search even when the button was already checked, since setting IsChecked to an
        /// unchanged true raises no Checked event.
        /// </summary>
        void CALRAROToolbar_SearchTopic(object sender, EventArgs e)
        {
            cloudImgBtn.IsChecked = true;
            CloudImgBtn_Checked(null, null);
        }

        /// <summary>
        /// Switches to my-cloud mode by showing the keyword search bar and hiding the CALRARO
        /// content bar, and clears previous results.
        /// </summary>
        private void mycloudbtn_checked(object sender, RoutedEventArgs e)
        {
            this.CALRAROToolbar.ContentItemPickerDlg.SelectedContentGroup = new KContentItem[6];
            CloudSearchbarGrid.Visibility = System.Windows.Visibility.Visible;
            CloudTypePanel.Visibility = System.Windows.Visibility.Visible;
            CalraroContentBar.Visibility = System.Windows.Visibility.Hidden;

            this.CALRAROToolbar.ContentItemPickerDlg.Visibility = System.Windows.Visibility.Collapsed;
            UniSearchResults.ClearThumbs();
            DisplaySearchResults(false);

            // A dropped keyword searches at once. If checking cloudImgBtn afterwards raises
            // CloudImgBtn_Checked, HandleImageSearch's IsBusy guard blocks a second run while the
            // first is still busy.
            if (IsDropped)
            {
                HandleImageSearch();
                cloudImgBtn.IsChecked = true;
            }            
        }
        /// <summary>
        /// CurrentType becomes Image even when the button is not checked, but a search starts only
        /// when it is checked.
        /// </summary>
        private void CloudImgBtn_Checked(object sender, RoutedEventArgs e)
        {
            this.CurrentType = MediaType.Image;

            if (cloudImgBtn.IsChecked == true)
            {
                HandleImageSearch();

                // Search_MouseLeftButtonUp and CALRAROToolbar_SearchTopic pass null arguments; for
                // a real routed event, marking it handled stops it from bubbling further.
                if(e != null)
                    e.Handled = true;
            }
        }
        /// <summary>
        /// Runs on the UI thread. Without internet access it shows a message and starts nothing;
        /// otherwise it dispatches by mode.
        /// </summary>
        private void HandleImageSearch()
        {
            Console.WriteLine("HandleImageSearch called in background");
            bool connected = NetworkHelper.GetIsInternetAccessAvailable();
            if (!connected)
            {
                MessageBox.Show(LangSource.Get("NoInternet"), LangSource.Get("NoInternetCaption"), MessageBoxButton.OK);
                return;
            }

            if (mycloudBtn.IsChecked == true)
            {
                // The current input text is passed as the worker argument, so DoWork reads
                // e.Argument rather than the input box.
                if (this.searchBackgroundWorker != null && !IsSearching && !this.searchBackgroundWorker.IsBusy)
                {
                    this.searchBackgroundWorker.RunWorkerAsync(CALRAROToolbar.InputBox.InputString);
                }
            }
            else
            {
                CalraroContentSearch("image");
            }

        }
        /// <summary>
        /// Maps the type string to one result slot of a fresh helper. An unknown type leaves every
        /// slot null, so the completion step only clears old results. A null result from Search
        /// also leaves its slot null. After each await, WPF resumes this method on the UI thread,
        /// so CalraroContentSearchComplete can touch controls.
        /// </summary>
        private async void CalraroContentSearch(string type)
        {
            string currentType = type;
            Console.WriteLine("DoWork searching for:" + currentType);

            UniSearchHelperObject helper = new UniSearchHelperObject();

            if (currentType == "image")
            {
                Console.WriteLine("search for image ");
                var Results = await Search(currentType);
                if (Results != null)
                {
                    Console.WriteLine("results recvd :" + Results.Count().ToString());
                    helper.ICloudResult = Results;
                }
            }
            else if (currentType == "video")
            {
                Console.WriteLine("search for video ");
                var Results = await Search(currentType);
                if (Results != null)
                {
                    Console.WriteLine("results recvd :" + Results.Count().ToString());
                    helper.IVideoResult = Results;
                }
            }
            else if (currentType == "web-page")
            {
                Console.WriteLine("search for text ");
                var Results = await Search(currentType);
                if (Results != null)
                {
                    Console.WriteLine("results recvd :" + Results.Count().ToString());
                    helper.CloudTextResult = Results;
                }
            }

            CalraroContentSearchComplete(helper);
        }
        /// <summary>
        /// Shows the loading overlay, then asks the API for one item id and one content type,
        /// passed as single-element arrays. It returns the parsed list, or null when there is no
        /// current item id or the response is not a success. The overlay is hidden again before
        /// returning.
        /// </summary>
        internal async Task<List<CloudImageInfo>> Search(string contenttype)
        {
            List<CloudImageInfo> parsed_info = null;
            HideOrShowLoadingAnimation(this, new LoadingModel() { IsLoading = true });
            if (!string.IsNullOrEmpty(CALRAROToolbar.CurrentItemId))
            {
                string[] mediaIds = new string[1];
                string[] ContentTypes = new string[1];
                mediaIds[0] = CALRAROToolbar.CurrentItemId;
                ContentTypes[0] = contenttype;
                Console.WriteLine("searching media topic id:" + mediaIds[0] + ContentTypes[0]);
                if (string.IsNullOrEmpty(mediaIds[0]) || string.IsNullOrEmpty(ContentTypes[0]))
                {
                    parsed_info = null;
                }

                ExtendedAPIResponse Resp = await WelvitorAcademyViewModel.getInstance().getCalraroContent(mediaIds, ContentTypes);

                // Resp.Content is cast with as, so content of another type reaches
                // parseMediaResponse as null and yields an empty list rather than null.
                if (Resp.IsSuccessStatusCode)
                {
                    parsed_info = parseMediaResponse(Resp.Content as TELVAREN.Web.Flow.ApiModels.CalraroContentResponse);
                }
                else
                {
                    Console.WriteLine("Error! media response failed");
                    parsed_info = null;
                }
            }
            else
            {
                Console.WriteLine("Error! media topic id is empty");
                parsed_info = null;
            }

            HideOrShowLoadingAnimation(this, new LoadingModel() { IsLoading = false });
            return parsed_info;
        }
        /// <summary>
        /// Converts each API item into a CloudImageInfo with a nested thumbnail entry. A null
        /// response gives an empty list, not null.
        /// </summary>
        private List<CloudImageInfo> parseMediaResponse(TELVAREN.Web.Flow.ApiModels.CalraroContentResponse resp)
        {
            Console.WriteLine("parseMediaResponse start");
            List<CloudImageInfo> results = new List<CloudImageInfo>();
            if (resp != null)
            {
                Console.WriteLine("parseMediaResponse parsing ");
                foreach (TELVAREN.Web.Flow.ApiModels.CalraroContentModel contentitem in resp.publics.listOfItems)
                {
                    Console.WriteLine("item url:" + contentitem.url);
                    Console.WriteLine("item thumbnailUrl:" + contentitem.thumbnailUrl);
                    Console.WriteLine("item type:" + contentitem.type);
                    // Falls back to the full URL when there is no thumbnail URL; for example, url
                    // "a.png" with an empty thumbnailUrl gives Thumbnail.Url "a.png".
                    var thumbnail_image = String.IsNullOrEmpty(contentitem.thumbnailUrl) ? contentitem.url : contentitem.thumbnailUrl;
                    var citem = new CloudImageInfo()
                    {
                        Title = contentitem.name,
                        Url = contentitem.url,
                        Height = "500",
                        Width = "500",
                        Thumbnail = new CloudImageInfo()
                        {
                            Url = thumbnail_image,
                            Height = "200",
                            Width = "200"
                        }
                    };
                    // Storage metadata is attached only when the item has it; otherwise MetaData
                    // stays unset.
                    if (contentitem.s3MetaData != null)
                    {
                        citem.MetaData = new MetaDataInfo()
                        {
                            Key = contentitem.s3MetaData.Key,
                            Bucket = contentitem.s3MetaData.Bucket
                        };
                    }
                    results.Add(citem);
                }

            }
            Console.WriteLine("parseMediaResponse end:" + results.Count().ToString());
            return results;
        }

        /// <summary>
        /// Shows CALRARO results; each call carries a helper with at most one slot filled. Slots
        /// are checked in image, video, text order. An empty list still counts as a result, so an
        /// image search with no items shows an empty thumbnail view.
        /// </summary>
        private void CalraroContentSearchComplete(object e)
        {
            Console.WriteLine("search finished");
            if (e != null)
            {
                UniSearchHelperObject helper = e as UniSearchHelperObject;
                UniSearchResults.ClearThumbs();
                UniSearchResults.CALRAROTextResults.Visibility = Visibility.Collapsed;
                Console.WriteLine("got results");
                if (helper.ICloudResult != null)
                {
                    DisplaySearchResults(true);
                    // Thumbnail building is queued on the dispatcher, so it runs after this method
                    // returns.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        UniSearchResults.SetThumbs(MyCloudSearch.GetKThumbnails(helper.ICloudResult), true);
                        UniSearchResults.StartLoading();
                    }));
                }
                else if (helper.IVideoResult != null)
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        List<FrameworkElement> element = new List<FrameworkElement>();
                        foreach (CloudImageInfo info in helper.IVideoResult)
                        {
                            // Each video becomes a thumbnail built from the item's thumbnail URL,
                            // media URL, title and metadata; parseMediaResponse always sets
                            // Thumbnail, so info.Thumbnail is not null here.
                            KThumbnailImage thumb = new KThumbnailImage(info.Thumbnail.Url, info.Url, info.Title, ImageType.CloudVideo, info.MetaData);
                            element.Add(thumb);
                        }

                        UniSearchResults.SetThumbs(element, true);
                        UniSearchResults.StartLoading();
                    }));
                }
                else if (helper.CloudTextResult != null)
                {
                    // Paging is hidden for text results, which are shown as a list instead of
                    // pages of thumbnails.
                    UniSearchResults.pagingPanel.Visibility = Visibility.Collapsed;
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        var r = helper.CloudTextResult;
                        Console.WriteLine("got text results");
                        DisplaySearchResults(true);
                        if (r != null && r.Count > 0)
                        {
                            // The inner dispatch queues the text update after the results panel
                            // has been made visible.
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                UniSearchResults.CALRAROTextResults.Visibility = Visibility.Visible;
                                UniSearchResults.UpdateTextResults(r);
                            }));
                        }
                    }));
                }
            }

        }
        /// <summary>
        /// Runs on a worker thread, so UI changes go through the Dispatcher. If nothing was typed
        /// and no keyword was dropped, it prompts and leaves e.Result null, and the completion step
        /// then shows nothing. A blocked word throws, which BackgroundWorker reports as e.Error.
        /// Exceptions from the search calls are logged and swallowed, leaving e.Result null. In
        /// every case RunWorkerCompleted still resets IsSearching and hides the loading overlay.
        /// </summary>
        private void SearchBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (!CALRAROToolbar.InputBox.WritingField.IsTextChanged && IsDropped == false)
            {
                // Invoke blocks this worker until the prompt is closed on the UI thread.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    MessageBox.Show("Please enter the text to search", "Search", MessageBoxButton.OK, MessageBoxImage.Information);
                }));
            }
            else
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    noTopicPanel.Visibility = System.Windows.Visibility.Collapsed;
                    UniSearchResults.pagingPanel.Visibility = System.Windows.Visibility.Collapsed;
                }));

                Console.WriteLine("HandleImageSearch called in background");
                bool connected = NetworkHelper.GetIsInternetAccessAvailable();
                if (!connected)
                {
                    MessageBox.Show(LangSource.Get("NoInternet"), LangSource.Get("NoInternetCaption"), MessageBoxButton.OK);
                    return;
                }
                // BeginInvoke doesn't wait, so the overlay appears while the search continues.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    LoadingGrid.Visibility = System.Windows.Visibility.Visible;
                }));
                {
                    if (!IsSearching)
                    {
                        IsSearching = true;
                        string text = e.Argument as string;
                        // Empty text ends the run with no result, so the completion step displays
                        // nothing.
                        if (string.IsNullOrEmpty(text))
                        {
                            return;
                        }

                        int badWordCount = 0;
                        string InputString = ReplaceBadWords(text, BadWordList, out badWordCount);
                        if(badWordCount == 1)
                        {
                            text = InputString;
                            // The exception ends DoWork before any search runs; RunWorkerCompleted
                            // sees it in e.Error and skips showing results.
                            throw new System.InvalidOperationException("BadWord");
                        }

                        Console.WriteLine("searching for:" + text);

                        try
                        {
                            // Each branch stores its result in a different helper slot, and
                            // RunWorkerCompleted picks the display path from which slot is
                            // non-null.
                            if (CurrentType == MediaType.Image)
                            {
                                List<CloudImageInfo> results = null;
                                MyCloudSearch myCloudSearch = new MyCloudSearch(text);
                                results = myCloudSearch.Search();

                                UniSearchHelperObject helper = new UniSearchHelperObject();
                                helper.ICloudResult = results;
                                e.Result = helper;
                            }
                            
                            else if (CurrentType == MediaType.Video)
                            {
                                var result = YoutubeSearchv3.SearchRawResult(text);
                                UniSearchHelperObject helper = new UniSearchHelperObject();
                                helper.YoutubeResult = result;
                                e.Result = helper;
                            }
                            else if (CurrentType == MediaType.Text)
                            {
                                var result = WikipediaApi.WikiSearch.Search(text);
                                UniSearchHelperObject helper = new UniSearchHelperObject();
                                helper.WikipediaResult = result;
                                e.Result = helper;
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Debug(ex.Message);
                            log.Debug(ex.StackTrace);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread. A dropped keyword is marked as typed text, so later searches on
        /// it are not rejected by DoWork's prompt. Results are shown only when the worker neither
        /// threw nor left the result null. A helper with no YouTube or Wikipedia result is treated
        /// as an image result.
        /// </summary>
        private void SearchBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Console.WriteLine("search finished");
            if(IsDropped)
            {
                CALRAROToolbar.InputBox.WritingField.IsTextChanged = true;
                IsDropped = false;
            }
            UniSearchResults.CALRAROTextResults.Visibility = Visibility.Collapsed;

            if (e.Error == null && e.Result != null)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    UniSearchResults.ClearThumbs();
                    UniSearchResults.Wikitext.Visibility = Visibility.Hidden;
                    UniSearchResults.WikiPasteToolTip.Visibility = Visibility.Hidden;

                    // Text mode hides the Next and Prev buttons; the image and video modes show
                    // them.
                    if (cloudTextBtn.IsChecked == true)
                    {
                        UniSearchResults.NextBtn.Visibility = Visibility.Hidden;
                        UniSearchResults.PrevBtn.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        UniSearchResults.NextBtn.Visibility = Visibility.Visible;
                        UniSearchResults.PrevBtn.Visibility = Visibility.Visible;
                    }
                }));

                UniSearchHelperObject helper = e.Result as UniSearchHelperObject;
                if (helper.YoutubeResult == null && helper.WikipediaResult == null)
                {
                    Console.WriteLine("got image results");
                    // A null or empty list shows the not-found message instead of an empty grid.
                    if (helper.ICloudResult != null && helper.ICloudResult.Count > 0)
                    {
                        DisplaySearchResults(true);

                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            UniSearchResults.SetThumbs(MyCloudSearch.GetKThumbnails(helper.ICloudResult), true);
                            UniSearchResults.StartLoading();
                            UniSearchResults.pagingPanel.Visibility = Visibility.Visible;
                        }));
                    }
                    else
                    {
                        ShowResultNotFound();
                    }
                }
                else if (helper.YoutubeResult != null)
                {
                    Console.WriteLine("got video results");
                    if (helper.YoutubeResult != null && helper.YoutubeResult.Count > 0)
                    {
                        DisplaySearchResults(true);
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            UniSearchResults.SetThumbs(YoutubeSearchv3.GetKThumbnails(helper.YoutubeResult), true);
                            UniSearchResults.StartLoading();
                            UniSearchResults.pagingPanel.Visibility = Visibility.Visible;
                        }));
                    }
                    else
                    {
                        ShowResultNotFound();
                    }
                }
                else if (helper.WikipediaResult != null)
                {
                    Console.WriteLine("got text results");
                    // Only the first Wikipedia entry is shown, as its ToString text.
                    if (helper.WikipediaResult != null && helper.WikipediaResult.FirstOrDefault() != null)
                    {
                        DisplaySearchResults(true);

                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            UniSearchResults.Wikitext.Visibility = Visibility.Visible;
                            UniSearchResults.WikiPasteToolTip.Visibility = Visibility.Visible;
                            UniSearchResults.Wikitext.Text = helper.WikipediaResult[0].ToString();
                        }));
                    }
                    else
                    {
                        ShowResultNotFound();
                    }
                }
            }

            // Reset on every completion, including errors and early returns, so the next search is
            // allowed to start.
            IsSearching = false;
            LoadingGrid.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Shows the not-found message in noTopicPanel and hides paging.
        /// </summary>
        private void ShowResultNotFound()
        {
            noTopicPanel.Visibility = System.Windows.Visibility.Visible;
            NoSearchTxt.Text = "No search result found!";
            UniSearchResults.pagingPanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// CurrentType is set before the worker starts because DoWork reads it. It changes even
        /// when the guard skips the search, so the next confirmed search uses it.
        /// </summary>
        private void CloudTextBtn_Checked(object sender, RoutedEventArgs e)
        {
            CurrentType = MediaType.Text;
            if (mycloudBtn.IsChecked == true)
            {
                if (this.searchBackgroundWorker != null && !IsSearching && !this.searchBackgroundWorker.IsBusy)
                {
                    this.searchBackgroundWorker.RunWorkerAsync(CALRAROToolbar.InputBox.InputString);
                }
            }
            else
            {
                // In CALRARO mode, paging is shown before the web-page content search starts.
                UniSearchResults.pagingPanel.Visibility = Visibility.Visible;
                CalraroContentSearch("web-page");
            }
        }
        /// <summary>
        /// Like CloudTextBtn_Checked, it sets the type first and then searches my cloud or CALRARO
        /// by mode.
        /// </summary>
        private void CloudVideoBtn_Checked(object sender, RoutedEventArgs e)
        {
            CurrentType = MediaType.Video;
            if (mycloudBtn.IsChecked == true)
            {
                if (this.searchBackgroundWorker != null && !IsSearching && !this.searchBackgroundWorker.IsBusy)
                {
                    this.searchBackgroundWorker.RunWorkerAsync(CALRAROToolbar.InputBox.InputString);
                }
            }
            else
            {
                CalraroContentSearch("video");
            }  
        }

        /// <summary>
        /// Goes through CloudImgBtn_Checked with null arguments, so the type resets to Image and a
        /// search runs only if the image button is checked.
        /// </summary>
        private void Search_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CloudImgBtn_Checked(this, null);
        }

        /// <summary>
        /// The results panel and noTopicPanel are kept mutually exclusive: showing one collapses
        /// the other.
        /// </summary>
        private void DisplaySearchResults(bool display)
        {
            if(display)
            {
                this.UniSearchResults.Visibility = Visibility.Visible;
                noTopicPanel.Visibility = System.Windows.Visibility.Collapsed;                
            }
            else
            {
                this.UniSearchResults.Visibility = Visibility.Collapsed;
                noTopicPanel.Visibility = System.Windows.Visibility.Visible;
            }            
        }

        /// <summary>
        /// Changes visibility directly, so it must be called on the UI thread.
        /// </summary>
        public void HideOrShowLoadingAnimation(object sender, LoadingModel e)
        {
            LoadingGrid.Visibility = e.IsLoading ? Visibility.Visible : Visibility.Collapsed;
        }
        #endregion
    }
}
