/*
 * Shows an Office document in a DocumentViewer by first converting it to XPS. The constructor
 * stores a non-empty file path; LoadDocument downloads a URI to the temp folder instead.
 * InitialiseViewer arms a one-shot two-second timer, and its tick starts a BackgroundWorker
 * running OpenFile. OpenFile converts currentfile to a time-stamped XPS file and, back on the UI
 * thread, either shows it or shows an error text. When the worker finishes, the custom scroll bar
 * is bound to the viewer's inner ScrollViewer. Paging buttons, a zoom slider and touch dragging
 * then drive the viewer.
 */
using TELVAREN.Utils.IO;
using TELVAREN.WPF.Controls.Buttons;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Interfaces;
using TELVAREN.WPF.Controls.Player.PlaceHolder;
using log4net;
using OfficeFilesViewer;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Xps.Packaging;
using Xceed.Wpf.AvalonDock.Controls;
using System.ComponentModel;
using System.Net;
using Google.Apis.Drive.v2;

namespace TELVAREN.WPF.Controls.Player
{
    /// <summary>
    /// Interaction logic for OfficeViewer.xaml
    /// </summary>
    /// 

    public partial class OfficeViewer : ClosableVideo, IHasInternalControls 
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(OfficeViewer));
        /// <summary>
        /// Kept open while the viewer shows its pages; nothing in this class closes it.
        /// </summary>
        XpsDocument xpsDoc;
        BackgroundWorker _backgroundWorker;
        /// <summary>
        /// Path of the file to convert. The constructor sets it, and each download branch replaces
        /// it with its own temp path before conversion runs.
        /// </summary>
        string currentfile;
        public FileTypes FileType;
        /// <summary>
        /// Static, so shared by every OfficeViewer; set true after any successful conversion and
        /// not reset in this class.
        /// </summary>
        public static bool officeFileOpen_Status = false;
        /// <summary>
        /// Last touch position used by documentViewer1_PreviewTouchMove; it starts at (0,0).
        /// </summary>
        Point PrevPoint;
        public OfficeViewer(string file) : base(file)
        {
            InitializeComponent();

            currentfile = file;
            // An empty file skips setup here; LoadDocument later fetches the file and starts the
            // viewer itself.
            if (!string.IsNullOrEmpty(currentfile))
            {
                InitialiseViewer();
            }

 
            ViewBorder.Closed += ViewBorder_Closed;
        }

        private void InitialiseViewer()
        {
            
            try
            {
                // A fresh worker is made per call, and InitialiseViewer also runs after each
                // WebClient download, so each such load gets its own worker and timer.
                _backgroundWorker = new BackgroundWorker();
                _backgroundWorker.DoWork += OpenFile;
                _backgroundWorker.RunWorkerCompleted += OpenFileCompleted;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            // The worker is not started here but from this timer's tick two seconds later.
            DispatcherTimer dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Tick += dispatcherTimer_Tick;
            dispatcherTimer.Interval = new TimeSpan(0, 0, 2);
            dispatcherTimer.Start();



        }




        private void GetFileFromUri(Uri uri, string fileType)
        {
            // Any URL whose text contains the Drive host goes to the byte download; every other
            // URL goes to the WebClient download.
            if(uri.ToString().Contains("drive.google.com"))
            {
                GetFileFromGoogleDriveUrl(uri, fileType);
            }
            else
            {
                GetFileFromAmazonUrl(uri);
            }
        }

        private Boolean GetFileFromGoogleDriveUrl(Uri uri, string fileType)
        {
            
            DriveService driveService = new DriveService();
            if (!String.IsNullOrEmpty(uri.ToString()))
            {
                // Keeps the text after the first slash as the extension: "application/pdf" gives
                // IndexOf 11, start 12, length 15 - 12 = 3, so "pdf". With no slash, IndexOf is
                // -1, start is 0 and the whole string is kept.
                var filetype = fileType.ToString().Substring(fileType.ToString().IndexOf(@"/") + 1,
                    fileType.ToString().Length - (fileType.ToString().IndexOf(@"/") + 1));
                try
                {
                    // Every Drive download writes to the same dummy.<ext> name, replacing the
                    // previous one.
                    currentfile = ResLibHelper.TempDocPath + @"\dummy." + filetype;
                    // Blocks the calling thread until all bytes arrive, by taking .Result of the
                    // async call.
                    var imageBytes = driveService.HttpClient.GetByteArrayAsync(uri).Result;
                    File.WriteAllBytes(currentfile, imageBytes);
                    // Converts right away on the calling thread rather than through the timer and
                    // worker; OpenFile never reads the null DoWorkEventArgs.
                    OpenFile(this, null);

                    return true;
                }


                catch (Exception ex)
                {
                    Console.WriteLine("OfficeViewer::GetFileFromGoogleDriveUrl:An error occurred");
                    log.Debug(ex.Message);
                    log.Debug(ex.StackTrace);
                    // A failure in download, write or conversion is logged and reported as false,
                    // with currentfile already pointing at the dummy path.
                    return false;
                }


            }

            return false;



        }

        private void GetFileFromAmazonUrl(Uri uri)
        {
            // The temp copy keeps the URI's last path segment as its name, e.g.
            // .../docs/report.docx becomes <TempDocPath>\report.docx.
            currentfile = System.IO.Path.GetFileName(uri.LocalPath);
            WebClient client = new WebClient();
            client.DownloadFileCompleted += WebClient_DownloadFileCompleted;
            client.DownloadProgressChanged += WebClient_DownloadProgressChanged;
            var temppath = ResLibHelper.TempDocPath;
            currentfile = temppath + @"\" + currentfile;
            try
            {
                // Returns before the transfer ends; the viewer is started from
                // WebClient_DownloadFileCompleted.
                client.DownloadFileAsync(uri, currentfile);
            }
            catch (Exception ex)
            {
                Console.WriteLine("OfficeViewer::GetFileFromAmazonUrl:An error occurred");
                log.Debug(ex.Message);
                log.Debug(ex.StackTrace);
            }

        }

        public void LoadDocument(Uri uri, string fileType)
        {
            GetFileFromUri(uri, fileType);

        }

        private void WebClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {

        }

        private void WebClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Starts the timer and worker for the downloaded file; the event's error and cancel
            // fields are not examined.
            InitialiseViewer();
        }

        void dispatcherTimer_Tick(object sender, EventArgs e)
        {

            // do not start the task if there is another task is already running
            if (_backgroundWorker != null && !_backgroundWorker.IsBusy)
            {
                _backgroundWorker.RunWorkerAsync();
            }

            // Visibility is set at the first tick and the timer stops itself right after, so this
            // runs once per InitialiseViewer call.
            Visibility = Visibility.Visible;

            (sender as DispatcherTimer).Stop();
        }

        void OpenFileCompleted(object sender, System.EventArgs e)
        {
            // Runs after OpenFile returns; it binds the scroll bar to the first ScrollViewer in
            // the viewer's visual tree, or to null if there is none.
            DocScrollBar.BoundScrollViewer = documentViewer.FindVisualChildren<ScrollViewer>().FirstOrDefault();
        }

        void OpenFile(object sender, DoWorkEventArgs e)
        {
            // UI elements may only be changed on the dispatcher thread. Invoke runs the update
            // there and waits until it finishes.
            this.Dispatcher.Invoke((Action)(() =>
             {
                 LoadingText.Text = LangSource.Get("Loading");
                 LoadingText.FontSize = 40;
                 LoadingText.Visibility = Visibility.Visible;
             }));

            var tempPath = ResLibHelper.TempDocPath;
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }

            // The current time in ticks names the output, so repeated conversions do not share an
            // XPS path.
            string xpsFilepath = tempPath + "\\" + DateTime.Now.Ticks.ToString() + ".xps";

            // Waits for the conversion on the current thread; because the path is passed by ref,
            // the converter can change the path opened below.
            var conversionResult = OfficeFilesViewer.OfficeToXps.ConvertToXps(currentfile, ref xpsFilepath).Result;
            this.Dispatcher.Invoke((Action)(() =>
             {
                 switch (conversionResult)
                 {
                     case OfficeFilesViewer.ConversionResult.OK:
                         // On success the XPS is opened and its fixed document sequence is shown
                         // in place of the loading text.
                         xpsDoc = new XpsDocument(xpsFilepath, FileAccess.ReadWrite);
                         documentViewer.Document = xpsDoc.GetFixedDocumentSequence();
                         officeFileOpen_Status = true;
                         documentViewer.Visibility = Visibility.Visible;
                         LoadingText.Visibility = Visibility.Hidden;
                         break;
                     // Each listed failure shows the same localised error text; a result not
                     // listed leaves the loading text as it was.
                     case OfficeFilesViewer.ConversionResult.InvalidFilePath:
                     case OfficeFilesViewer.ConversionResult.UnexpectedError:
                     case OfficeFilesViewer.ConversionResult.ErrorUnableToInitializeOfficeApp:
                     case OfficeFilesViewer.ConversionResult.ErrorUnableToOpenOfficeFile:
                     case OfficeFilesViewer.ConversionResult.ErrorUnableToAccessOfficeInterop:
                     case OfficeFilesViewer.ConversionResult.ErrorUnableToExportToXps:
                         LoadingText.Text = LangSource.Get("Error! Unable to OpenFile");
                         LoadingText.FontSize = 40;
                         LoadingText.Visibility = Visibility.Visible;
                         break;
                 }
             }));
        }

        public override void Release()
        {
            ViewBorder.Release();
        }

        private void ViewBorder_Closed(object sender, EventArgs e)
        {
            Close();
        }

        public override void OnDeleted()
        {
            
        }

        protected override VideoPlaceHolder CreatePlaceHolder(string path)
        {
            return new OfficeViewerPlaceHolder(path);
        }

        private void NextBtn_Click(object sender, RoutedEventArgs e)
        {
            // Paging only happens when the viewer reports a page in that direction, so the first
            // and last pages are edge no-ops.
            if (documentViewer.CanGoToNextPage)
                documentViewer.NextPage();

        }

        private void PrevBtn_Click(object sender, RoutedEventArgs e)
        {
            if (documentViewer.CanGoToPreviousPage)
                documentViewer.PreviousPage();
        }

        private void ZoomSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Scales the slider to the viewer's percent zoom: a value of 1 gives 75, and 2 gives
            // 150.
            documentViewer.Zoom = e.NewValue * 75;
        }

        private void documentViewer1_PreviewTouchMove(object sender, TouchEventArgs e)
        {
            var docViewer = sender as DocumentViewer;
            if (docViewer == null) return;
            var Point = e.GetTouchPoint(docViewer);
            if (Point.Action == TouchAction.Move)
            {
                // A finger moving up (Y smaller than last time) scrolls down, so the content
                // follows the finger. The first move compares against (0,0) and so scrolls up.
                if (Point.Position.Y - PrevPoint.Y < 0)
                {
                    docViewer.MoveDown();
                }
                else
                {
                    docViewer.MoveUp();
                }

            }
            // Reads the position again and stores it as the base for the next move.
            Point = e.GetTouchPoint(docViewer);
            PrevPoint.X = Point.Position.X;
            PrevPoint.Y = Point.Position.Y;
            // Turns off text selection on every move, through the viewer's non-public
            // IsSelectionEnabled property.
            PropertyInfo pr = docViewer.GetType().GetProperty("IsSelectionEnabled", BindingFlags.NonPublic | BindingFlags.Instance);
            pr.SetValue(docViewer, false, null);
            // Marked handled so no later handler processes this move.
            e.Handled = true;
        }
    }
}
