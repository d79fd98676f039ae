/*
 * Shows a paged preview of an office document and lets the user import a range of its pages. The
 * constructor schedules StartLoading, which converts the file to PDF through IO.OfficeImporter,
 * counts its pages, fills the first and last page pickers and starts searchBackgroundWorker. The
 * worker fetches one group of up to PAGES_MAX_COUNT pages for the current slideIndex, and its
 * completion handler puts their thumbnails into OfficePagePreview. The next and previous buttons
 * and horizontal swipes change slideIndex and restart the worker only when it is idle, while
 * ImportPagesBtn_Click raises MultiPageImportEvt with the chosen range and the full-screen choice.
 */
namespace TELVAREN.WPF.Controls.Dialogs
{
    using TELVAREN.WPF.Controls;
    using TELVAREN.WPF.Controls.DropLayer;
    using TELVAREN.WPF.Controls.Interfaces;
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    /// <summary>
    /// Interaction logic for OfficeFileControl.xaml
    /// </summary>
    public partial class OfficeFileControl : UserControl, ICanIgnoreTransform
    {
        EmptyDialog ParentDialogHolder;
        private BackgroundWorker searchBackgroundWorker;
        /// <summary>
        /// The worker and its completion handler act only on the PDF case, and StartLoading sets
        /// this value after conversion.
        /// </summary>
        OfficeFileType CurrentType = OfficeFileType.PDF;
        /// <summary>
        /// Set in DoWork and cleared in RunWorkerCompleted; a DoWork call that finds it already set
        /// leaves no result.
        /// </summary>
        bool IsSearching = false;
        /// <summary>
        /// Position of the last mouse down, or of the last swipe that changed the page group,
        /// relative to this control.
        /// </summary>
        private Point SwipeStart;
        public event EventHandler ToDesktopRequested;
        public event DropLayerEventHandler Dropped;
        public event EventHandler Closed;
        public event EventHandler<CloudImagesDropEventArgs> MultiPageImportEvt;

        private string _currentFileName = "FileName";

        private string _convertedFileName = "FileName";

        /// <summary>
        /// The getter strips folder and extension, so "report.docx" shows as "report", while the
        /// field keeps the full path that is passed to the converter.
        /// </summary>
        public string CurrentFileName { get => System.IO.Path.GetFileNameWithoutExtension(_currentFileName); set => _currentFileName = value; }


        //by default it loads only 6 pages
        int PAGES_MAX_COUNT = 6;

        /// <summary>
        /// Zero-based index of the page group on screen; with 6 pages per group, group 2 covers
        /// zero-based pages 12 to 17.
        /// </summary>
        int slideIndex = 0;

        /// <summary>
        /// Number of page groups, computed in StartLoading.
        /// </summary>
        int totalSlides = 0;

        public int _totalPages { get; set; }

        /// <summary>
        /// The getter appends " pages" and the setter parses a plain number, so the value must be
        /// digits only.
        /// </summary>
        public string TotalPages { get => _totalPages.ToString() + " pages"; set => _totalPages = Convert.ToInt32(value);  }

        public bool IsTransformAllowed { get; set; }

        /// <summary>
        /// Read by ImportPagesBtn_Click and passed along with the imported pages.
        /// </summary>
        public bool IsFullScreenChecked
        {
            get => ImportFullscreenBtn.IsChecked.Value;
            set
            {

            }

        }

        public OfficeFileControl(IEmptyDialog parent, Window root, string _filename)
        {
            InitializeComponent();

            // When parent is null no dialog is sized and ParentDialogHolder stays null.
            if (parent != null)
            {
                ParentDialogHolder = parent as EmptyDialog;
                ParentDialogHolder.DialogWidth = 600d;
                ParentDialogHolder.DialogHeight = 385d;
            }


            OfficePagePreview.RootWindow = root;

            OfficePagePreview.Dropped += OfficePagePreview_Dropped;
            OfficePagePreview.ToDesktopRequested += OfficePagePreview_ToDesktopRequested;

            // Both button pairs on the preview page through the same two handlers.
            OfficePagePreview.NextBtn.Click += OfficePagePreview_Next;
            OfficePagePreview.PrevBtn.Click += OfficePagePreview_Previous;

            OfficePagePreview.NextBtnNew.Click += OfficePagePreview_Next;
            OfficePagePreview.PrevBtnNew.Click += OfficePagePreview_Previous;

            OfficePagePreview.pageCount.Visibility = Visibility.Hidden;
            OfficePagePreview.IsOfficeFileControl = true;

            searchBackgroundWorker = new BackgroundWorker();
            searchBackgroundWorker.DoWork += SearchBackgroundWorker_DoWork;
            searchBackgroundWorker.RunWorkerCompleted += SearchBackgroundWorker_RunWorkerCompleted;

            OfficePagePreview.pagingPanel.Visibility = Visibility.Hidden;

            CurrentFileName = _filename;

            this.DataContext = this;

            // The first load is deferred by 100 ms to a thread-pool continuation, so StartLoading
            // begins off the UI thread and reaches controls only through the dispatcher.
            Task.Delay(100)
                .ContinueWith(t =>
                {
                    this.StartLoading();
                });

        }


        private async void StartLoading()
        {
            await this.Dispatcher.BeginInvoke((Action)(() =>
            {
                LoadingGrid.Visibility = Visibility.Visible;
            }));

           // The returned path is what page counting, preview and import all read from; the
           // original path is not used again.
           string _temp= await IO.OfficeImporter.ConvertToPdf(_currentFileName);

            _convertedFileName = _temp;

            CurrentType = OfficeFileType.PDF;
            _totalPages = IO.OfficeImporter.GetPdfPageCount(_convertedFileName);

            // Rounds up: 14 pages give 14 / 6 + 1 = 3 groups, and 12 pages give exactly 2.
            totalSlides = (_totalPages % PAGES_MAX_COUNT == 0) ? _totalPages / PAGES_MAX_COUNT : _totalPages / PAGES_MAX_COUNT + 1;

            // Round-trips through the string property so TotalPagesText shows, for example, "14
            // pages".
            TotalPages = _totalPages.ToString();

            await this.Dispatcher.BeginInvoke((Action)(() =>
            {
                TotalPagesText.Text = TotalPages;
                FirstPageBox.Items.Clear();
                LastPageBox.Items.Clear();

                // The pickers hold 1-based page numbers as ints, and the defaults select the whole
                // document.
                for (int i = 1; i <= _totalPages; i++)
                {
                    FirstPageBox.Items.Add(i);
                    LastPageBox.Items.Add(i);
                }
                FirstPageBox.SelectedIndex = 0;
                LastPageBox.SelectedIndex = LastPageBox.Items.Count - 1;

            }));


            slideIndex = 0;
            Console.WriteLine("Pdf loading start index:" + slideIndex.ToString());
            Console.WriteLine("Pdf loading called for:" + _currentFileName  +" converted filename:"+ _convertedFileName);

            // RunWorkerAsync throws while the worker is busy, so each start is guarded by IsBusy.
            if (!searchBackgroundWorker.IsBusy)
                searchBackgroundWorker.RunWorkerAsync(_convertedFileName);

        }
        private void OfficePagePreview_Previous(object sender, EventArgs e)
        {
            switchPreviousPage();

        }

        private void switchPreviousPage()
        {
            if (searchBackgroundWorker.IsBusy)
                return;

            // Stays at 0 on the first group, but the worker still reloads that group.
            slideIndex = slideIndex > 0 ? slideIndex - 1 : 0;

            Console.WriteLine("Pdf loading previous index:" + slideIndex.ToString());

            searchBackgroundWorker.RunWorkerAsync(_convertedFileName);
        }

        private void OfficePagePreview_Next(object sender, EventArgs e)
        {
            switchNextPage();

        }

        private void switchNextPage()
        {
            if (searchBackgroundWorker.IsBusy)
                return;

            // Clamped to the last group: with 3 groups, index 2 stays 2 and the same group is
            // reloaded.
            slideIndex = slideIndex < totalSlides - 1 ? slideIndex + 1 : totalSlides - 1;

            Console.WriteLine("Pdf loading next index:" + slideIndex.ToString());



            if (slideIndex <= totalSlides - 1)
            {
                searchBackgroundWorker.RunWorkerAsync(_convertedFileName);
            }

        }

        private void OfficePagePreview_ToDesktopRequested(object sender, EventArgs e)
        {
            // Forwards the preview's request with this control as sender.
            ToDesktopRequested(this, null);
        }

        private void OfficePagePreview_Dropped(object sender, DropLayerEventArgs args)
        {
            if (Dropped != null)
            {
                Dropped(this, args);
            }
        }

        /// <summary>
        /// Runs on a worker thread, reading slideIndex and _totalPages as they were when the run
        /// was started.
        /// </summary>
        private void SearchBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Console.WriteLine("Pdf to image processing called in background");
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                LoadingGrid.Visibility = Visibility.Visible;
            }));

            if (!IsSearching)
            {
                IsSearching = true;
                string msg = e.Argument as String;
                if (String.IsNullOrEmpty(msg))
                {
                    return;
                }
                switch (CurrentType)
                {
                    case OfficeFileType.PDF:

                        // Worked case with 14 pages and slideIndex 2: start 12, max2Add 17, last
                        // Math.Min(17, 13) = 13, so the last group holds 2 pages.
                        int start = slideIndex * PAGES_MAX_COUNT;

                        int max2Add = ((slideIndex + 1) * PAGES_MAX_COUNT) - 1;

                        int last = Math.Min(max2Add, _totalPages - 1);


                        // start and last are zero-based and inclusive.
                        var list = IO.OfficeImporter.GetPdfPages(msg, (uint)start, (uint)last);


                        Helpers.UniSearchHelperObject result1 = new Helpers.UniSearchHelperObject();

                        result1.ICloudResult = list;

                        e.Result = result1;
                        break;
                }
            }
        }
        private void SearchBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Console.WriteLine("pdf to png conversion finished");

            // Result is null when DoWork returned early, so nothing is redrawn in that case.
            if (e.Error == null && e.Result != null)
            {
                switch (CurrentType)
                {
                    case OfficeFileType.PDF:
                        var helper = e.Result as Helpers.UniSearchHelperObject;
                        Console.WriteLine("got image results");
                        if (helper.ICloudResult != null)
                        {
                            // When the first run was started from StartLoading, this handler can
                            // run off the UI thread, so the preview is updated through the
                            // dispatcher.
                            this.Dispatcher.BeginInvoke((Action)(() =>
                            {
                                this.DisplaySearchResults(true);
                                // Old thumbnails are cleared before the new group is set, so only
                                // one group is shown at a time.
                                OfficePagePreview.ClearThumbs();
                                OfficePagePreview.SetThumbs(IO.OfficeImporter.GetPageThumbnails(helper.ICloudResult), true);
                                OfficePagePreview.StartLoading();


                            }));
                        }
                        break;
                }
            }
            // Cleared whatever the outcome, so the next run can fetch pages.
            IsSearching = false;



            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                LoadingGrid.Visibility = Visibility.Hidden;
            }));

            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                // 1-based counter, for example "2 / 3" for slideIndex 1 of 3 groups.
                OfficePagePreview.pageCount.Text = (slideIndex + 1).ToString() + " / " + totalSlides.ToString();
            }));

        }


        /// <summary>
        /// Queues its own dispatcher call, so it can be called from any thread.
        /// </summary>
        private void DisplaySearchResults(bool display)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                if (display)
                {
                    OfficePagePreview.Visibility = Visibility.Visible;
                }
                else
                {
                    OfficePagePreview.Visibility = Visibility.Hidden;
                }
            }));
        }

        /// <summary>
        /// Touches LoadingGrid directly, so it must be called on the UI thread, and it collapses
        /// the grid rather than hiding it.
        /// </summary>
        public void HideOrShowLoadingAnimation(object sender, Web.Flow.ViewModels.LoadingModel e)
        {
            if (e.IsLoading)
            {
                LoadingGrid.Visibility = Visibility.Visible;
            }
            else
            {
                LoadingGrid.Visibility = Visibility.Collapsed;
            }
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            CloseWidget();
        }

        /// <summary>
        /// Only raises Closed; the hosting dialog is left to the handler.
        /// </summary>
        public void CloseWidget()
        {
            if (Closed != null)
            {
                Closed(this, null);
            }
        }

        private void ImportPagesBtn_Click(object sender, RoutedEventArgs e)
        {
            // The casts rely on the pickers holding ints, as StartLoading fills them.
            var selectedFirstpageNo = (int)FirstPageBox.SelectedItem;
            var selectedLastPageNo = (int)LastPageBox.SelectedItem;

            // Converts to zero-based: choosing pages 3 to 5 requests pages 2 to 4.
            int start = (int)selectedFirstpageNo - 1;

            int last = (int)selectedLastPageNo - 1;

            if (start <= last)
            {
                // Runs synchronously on the UI thread and reads from the converted PDF, the same
                // file the preview uses.
                var list = IO.OfficeImporter.GetPdfPages(_convertedFileName, (uint)start, (uint)last);
                if (MultiPageImportEvt != null)
                {
                    MultiPageImportEvt(this, new CloudImagesDropEventArgs(list, IsFullScreenChecked));
                }
            }
            else
            {
                MessageBox.Show("Last Page selected should be greater than First Page", "Import Doc", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// shows anumationg while loading
        /// </summary>
        /// <param name="show"></param>
        public void ShowLoadingIndicator(bool show, int maxPage = 0, String msg = "")
        {
            // Invoke blocks the caller until the loader is reset, so the method can be called from
            // any thread.
            this.Dispatcher.Invoke(new Action(() =>
            {
                LoadingProgress.ResetLoader(maxPage, msg);
                LoadingProgress.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            }));
        }

        /// <summary>
        /// updates loading progress
        /// </summary>
        /// <param name="value"></param>
        public void UpdateLoadingIndicator(int value)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                LoadingProgress.UpdateProgress(value);
            }));
        }

        /// <summary>
        /// Records where a possible swipe starts.
        /// </summary>
        private void LibRootView_MouseDown(object sender, MouseEventArgs e)
        {
            SwipeStart = e.GetPosition(this);
        }

        /// <summary>
        /// With the left button held, a drag of more than 200 units to the right goes to the
        /// previous group and one to the left goes to the next. SwipeStart then moves to the
        /// current point, so one long drag of 450 units changes the group twice.
        /// </summary>
        private void LibRootView_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Point current = e.GetPosition(this);
                if (current.X > SwipeStart.X + 200)
                {
                    Console.WriteLine("Swiping previous");
                    switchPreviousPage();
                    SwipeStart = current;
                }

                if (current.X < SwipeStart.X-200)
                {
                    Console.WriteLine("Swiping next");
                    switchNextPage();
                    SwipeStart = current;
                }
            }
            // Every mouse move is marked handled, whether or not a button is pressed.
            e.Handled = true;
        }
    }
}
