/*
 * Backs the "my files" view for the current class: it fetches the user's content files from the
 * remote service, lets the user filter and sort them, and runs open, publish, upload and delete
 * commands on each file. The fetched list is kept in intermediateCollection as the master copy,
 * while ContentCollection is the bound list, rebuilt from the master by the filter and sort
 * settings. Identifiers and the access token come from the first entries of
 * WelvitorAcademyViewModel's static arrays. Each command raises its own result event and wraps
 * remote work between ShowOrHideLoadingEvent true and false, leaving dialogs and reloading to the
 * handlers of those events.
 */
using TELVAREN.Utils.IO;
using TELVAREN.QUATELOR.ScratchPad.Language;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.WPF.Controls.DropLayer;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.JSONParser;
using TELVAREN.Web.Flow.ApiModels;
using TELVAREN.Web.Flow.ApiUtils;
using TELVAREN.Web.Flow.ViewModels;
using TELVAREN.WPF.Controls.Dialogs;
using log4net;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;

namespace TELVAREN.QUATELOR.ScratchPad.ViewModels
{
    public class KMyFilesViewModel : ViewModelBase
    {
        private bool myFilesSelected;
        private ObservableCollection<MyFileDetails> contentCollection;
        private string contentInfoText;
        private bool isPopupOpen;
        private bool noContents;
        protected static readonly ILog log = LogManager.GetLogger(typeof(KMyFilesViewModel));
        /// <summary>
        /// Master copy of the last fetch; filtering and sorting read from here, so items that an
        /// earlier filter hid are not lost.
        /// </summary>
        private ObservableCollection<MyFileDetails> intermediateCollection = new ObservableCollection<MyFileDetails>();

        private eSortType _onSortTypeChanged { get; set; }
        private string welvitorClassName;
        private bool isClassLoaded;
        private string filter;
        public string Filter
        {
            get { return filter; }
            set
            {
                if (value != filter)
                {
                    filter = value;
                    // Filters the master list by case-sensitive substring of the name but does not
                    // reapply the sort; for example, filter "rep" keeps "report.pdf" and drops
                    // "Report.pdf". Items appear in fetch order until SortMyContentFiles runs.
                    ContentCollection = new ObservableCollection<MyFileDetails>(intermediateCollection.Where(t => ((t.Name).Contains(filter))));
                    OnPropertyChanged("Filter");

                }
            }
        }

        #region ICommand
        /// <summary>
        /// A new RelayCommand is built on every read of the property; the command parameter is the
        /// MyFileDetails row.
        /// </summary>
        public ICommand OpenFileCommand { get { return new RelayCommand(OnOpenFileCommand); } }
        private async void OnOpenFileCommand(object sender)
        {
            MyFileDetails MyFileDetails = sender as MyFileDetails;
            Console.WriteLine("OpenFile :" + MyFileDetails.Url);

            if (!NetworkHelper.GetIsInternetAccessAvailable())
            {
                System.Windows.MessageBox.Show(LangSource.Get("NoInternet"), LangSource.Get("NoInternetCaption"), System.Windows.MessageBoxButton.OK);
                return;
            }

            ShowOrHideLoadingEvent?.Invoke(this, new LoadingModel() { IsLoading = true });
            // The download runs on a thread-pool thread so the UI stays responsive; the result
            // tuple goes to OpenContentFileEvent unchanged, before the loading indicator is
            // hidden.
            Tuple<bool, string> fileDownloadStatus = await Task.Run(() => DownloadFile(MyFileDetails.Name, MyFileDetails.Url));

            OpenContentFileEvent?.Invoke(this, fileDownloadStatus);
            ShowOrHideLoadingEvent?.Invoke(this, new LoadingModel() { IsLoading = false });
        }

        public ICommand PublishContentFileCommand { get { return new RelayCommand(OnPublishContentFileCommand); } }
        private async void OnPublishContentFileCommand(object sender)
        {
            MyFileDetails MyFileDetails = sender as MyFileDetails;
            Console.WriteLine("Publish File :" + MyFileDetails.Url);

            // An already published file is reported as published at once, with no network check,
            // service call or loading indicator.
            if (MyFileDetails.IsPublished)
            {
                PublishContentFileEvent?.Invoke(this, MyFileDetails.IsPublished);
                return;
            }

            if (!NetworkHelper.GetIsInternetAccessAvailable())
            {
                System.Windows.MessageBox.Show(LangSource.Get("NoInternet"), LangSource.Get("NoInternetCaption"), System.Windows.MessageBoxButton.OK);
                return;
            }

            ShowOrHideLoadingEvent?.Invoke(this, new LoadingModel() { IsLoading = true });

            bool isPublished = false;
            if (!String.IsNullOrEmpty(WelvitorAcademyViewModel.UserWelvitorID[0]))
            {
                // The requested state is the inverse of IsPublished, which is false at this point,
                // so this call only asks to publish.
                ExtendedAPIResponse resp = await WelvitorLoginViewModel.publishMyContentFile(WelvitorAcademyViewModel.AccessToken, MyFileDetails.Id, !MyFileDetails.IsPublished);
                if (resp.IsSuccessStatusCode)
                {
                    WelvitorUpdateDeleteMyFileResponse responseModel = resp.Content as WelvitorUpdateDeleteMyFileResponse;
                    isPublished = responseModel.isPublished;
                }
            }

            // Reports false when there is no user identifier or the request failed; otherwise it
            // reports the state returned by the service.
            PublishContentFileEvent?.Invoke(this, isPublished);
            ShowOrHideLoadingEvent?.Invoke(this, new LoadingModel() { IsLoading = false });
        }

        public ICommand UploadNewFileCommand { get { return new RelayCommand(OnUploadNewFileCommand); } }
        private async void OnUploadNewFileCommand(object sender)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();

            // Builds the dialog filter by joining seven localized entries, each followed by ";|"
            // except the last.
            string supportedFileExts = LangSource.Get("UploadSupportedFileCode") + ";|" + LangSource.Get("ImgFileImpCode") + ";|"
                + LangSource.Get("VideoFileImpCode") + ";|" + LangSource.Get("PDFFileCode") + ";|"
                + LangSource.Get("DOCFileImpCode") + ";|" + LangSource.Get("PPTFileImpCode") + ";|" + LangSource.Get("XLSFileImpCode");
            openFileDialog.Filter = supportedFileExts;
            openFileDialog.Title = LangSource.Get("ChooseFile");


            string fileName = string.Empty;
            // A cancelled dialog leaves fileName empty, which skips the upload below but still
            // shows and hides the loading indicator.
            if (openFileDialog.ShowDialog() == true)
            {
                fileName = openFileDialog.FileName;
            }

            ShowOrHideLoadingEvent?.Invoke(this, new LoadingModel() { IsLoading = true });
            if (!string.IsNullOrEmpty(fileName))
            {
                bool isUploaded = false;
                if (!String.IsNullOrEmpty(WelvitorAcademyViewModel.UserWelvitorID[0]))
                {
                    MediaAsyncUploader uploader = new MediaAsyncUploader();
                    // Upload progress is only written to the console; it does not reach the view.
                    uploader.progressEvent += (object s, float e) => {
                        Console.WriteLine("uploaded %:: " + e.ToString());
                    };
                    WelvitorMyContentFileUploadResponse resp = await uploader.UploadContentFile(fileName, new ContentUploadRequestDetails() { classId = WelvitorAcademyViewModel.ClassID[0], instituteId = WelvitorAcademyViewModel.InstitutionWelvitorID[0], teacherId = WelvitorAcademyViewModel.UserWelvitorID[0], accessToken = WelvitorAcademyViewModel.AccessToken });
                    Console.WriteLine("File uploaded :" + resp.id + " msg:" + resp.message);
                    // isUploaded becomes true once UploadContentFile returns, whatever id or
                    // message the response carries.
                    isUploaded = true;
                }

                
                // Raised only when a file was chosen; false means no user identifier was
                // available.
                NewContentFileEvent?.Invoke(this, isUploaded);

            }
            else
            {
                Console.WriteLine("No File Selected");
            }
            ShowOrHideLoadingEvent?.Invoke(this, new LoadingModel() { IsLoading = false });

        }

        public ICommand DeleteContentFileCommand { get { return new RelayCommand(OnDeleteContentFile); } }
        private async void OnDeleteContentFile(object sender)
        {
            MyFileDetails MyFileDetails = sender as MyFileDetails;
            Console.WriteLine("Delete File :" + MyFileDetails.Url);

            if (!NetworkHelper.GetIsInternetAccessAvailable())
            {
                System.Windows.MessageBox.Show(LangSource.Get("NoInternet"), LangSource.Get("NoInternetCaption"), System.Windows.MessageBoxButton.OK);
                return;
            }

            ShowOrHideLoadingEvent?.Invoke(this, new LoadingModel() { IsLoading = true });

            bool isDeleted = false;
            if (!String.IsNullOrEmpty(WelvitorAcademyViewModel.UserWelvitorID[0]))
            {
                ExtendedAPIResponse resp = await WelvitorLoginViewModel.deleteMyContentFiles(WelvitorAcademyViewModel.AccessToken,MyFileDetails.Id);
                if (resp.IsSuccessStatusCode)
                {
                    WelvitorUpdateDeleteMyFileResponse responseModel = resp.Content as WelvitorUpdateDeleteMyFileResponse;
                    isDeleted = responseModel.isDeleted;
                }
            }

            // Reports whether the service confirmed the deletion; false also covers a missing user
            // identifier and a failed request.
            DeleteContentFileEvent?.Invoke(this, isDeleted);

            ShowOrHideLoadingEvent?.Invoke(this, new LoadingModel() { IsLoading = false });


            // Writes the backing field, so no PropertyChanged is raised for IsPopupOpen here.
            isPopupOpen = false;
        }
        #endregion

        #region Events
        public event DropLayerEventHandler Dropped;
        public event EventHandler<bool> NewContentFileEvent;
        public event EventHandler<bool> PublishContentFileEvent;
        //open file is success as index1 and file path as index2
        public event EventHandler<Tuple<bool, string>> OpenContentFileEvent;
        public event EventHandler<bool> DeleteContentFileEvent;
        public event EventHandler<LoadingModel> ShowOrHideLoadingEvent;
        #endregion

        #region Property
        public string ContentInfoText
        {
            get { return contentInfoText; }
            set
            {
                contentInfoText = value;
                OnPropertyChanged("ContentInfoText");
            }
        }
        /// <summary>
        /// Setting this to true, even when it is already true, starts a new fetch; setting it to
        /// false only updates the flag.
        /// </summary>
        public bool MyFilesSelected
        {
            get { return myFilesSelected; }
            set
            {
                myFilesSelected = value;
                OnPropertyChanged("MyFilesSelected");

                if (myFilesSelected)
                {
                    GetUserContentFiles();
                }
            }
        }
          public bool NoContents
        {
            get { return noContents; }
            set
            {
                noContents = value;
                OnPropertyChanged("NoContents");
            }
        }

        public ObservableCollection<MyFileDetails> ContentCollection
        {
            get { return contentCollection; }
            set
            {
                contentCollection = value;
                OnPropertyChanged("ContentCollection");
            }
        }
        /// <summary>
        /// Each assignment re-sorts immediately and applies the current filter as well.
        /// </summary>
        public eSortType OnSortTypeChanged
        {
            get { return this._onSortTypeChanged; }
            set
            {
                _onSortTypeChanged = value;
                OnPropertyChanged("OnSortTypeChanged");
                SortMyContentFiles();
            }
        }

        public bool IsPopupOpen
        {
            get { return isPopupOpen; }
            set
            {
                isPopupOpen = value;
                OnPropertyChanged("IsPopupOpen");
            }
        }

        public bool IsClassLoaded
        {
            get { return isClassLoaded; }
            set
            {
                isClassLoaded = value;
                OnPropertyChanged("IsClassLoaded");
            }
        }

        public string WelvitorClassName
        {
            get { return welvitorClassName; }
            set
            {
                welvitorClassName = value;
                OnPropertyChanged("WelvitorClassName");
            }
        }
        #endregion
        /// <summary>
        /// MyFilesSelected is set first, so the first fetch starts before ContentCollection is
        /// assigned. GetUserContentFiles handles that with its null-conditional Clear, and the
        /// empty collection set here is replaced once a successful fetch completes.
        /// </summary>
        public KMyFilesViewModel()
        {
            MyFilesSelected = true;
            NoContents = false;
            ContentInfoText = string.Empty;
            WelvitorClassName = string.Empty;
            ContentCollection = new ObservableCollection<MyFileDetails>();
        }
        
        /// <summary>
        /// Clears both lists, then reloads them for the class and institution in the first slots of
        /// WelvitorAcademyViewModel's arrays. When offline it returns quietly with both lists empty
        /// and raises no loading events. Being async void, it cannot be awaited; the closing
        /// loading event marks completion.
        /// </summary>
        public async void GetUserContentFiles()
        {

            ContentCollection?.Clear();
            intermediateCollection?.Clear();

            if (!NetworkHelper.GetIsInternetAccessAvailable())
            {
                return;
            }

            ShowOrHideLoadingEvent?.Invoke(this, new LoadingModel() { IsLoading = true });
            if (!String.IsNullOrEmpty(WelvitorAcademyViewModel.UserWelvitorID[0]))
            {

                ExtendedAPIResponse resp = await WelvitorLoginViewModel.getMyContentFiles(WelvitorAcademyViewModel.AccessToken, WelvitorAcademyViewModel.ClassID[0], WelvitorAcademyViewModel.InstitutionWelvitorID[0]);
                if (resp.IsSuccessStatusCode)
                {
                    WelvitorMyFilesResponse responseModel = resp.Content as WelvitorMyFilesResponse;
                    if (responseModel != null)
                    {
                        foreach (WelvitorMyFileEntityResponse myFile in responseModel.myFiles)
                        {
                            intermediateCollection.Add(new MyFileDetails()
                            {
                                Name = myFile.name,
                                ClassId = myFile.classId,
                                CreatedAt = myFile.createdAt,
                                Id = myFile.id,
                                InstituteId = myFile.instituteId,
                                IsPublished = myFile.isPublished,
                                TeacherId = myFile.teacherId,
                                Type = myFile.type,
                                UpdatedAt = myFile.updatedAt,
                                Url = myFile.url
                            });
                        }

                        // The bound list is replaced with a copy of the master list, so later
                        // filtering starts from the full set.
                        ContentCollection = new ObservableCollection<MyFileDetails>(intermediateCollection);
                    }
                    // Set on any successful status, even when the content did not parse as
                    // WelvitorMyFilesResponse and the list stays empty.
                    IsClassLoaded = true;
                }
                else
                {
                    IsClassLoaded = false;
                    log.Debug($"GetUserContentFiles: {resp.Error}");
                }
                // NoContents reflects only whether a user identifier exists, not whether any files
                // came back.
                NoContents = false;
            }
            else
            {
                NoContents = true;
                IsClassLoaded = false;
                
            }
            ShowOrHideLoadingEvent?.Invoke(this, new LoadingModel() { IsLoading = false });
            // Applies the current sort and filter to the freshly fetched list; it does nothing
            // when no files were fetched.
            SortMyContentFiles();
        }

        /// <summary>
        /// Rebuilds ContentCollection from the master list, filtered by name substring when a
        /// filter is set. Files are ordered by name ascending, or by created or updated time newest
        /// first. An empty master list, or a sort type outside the three cases, leaves
        /// ContentCollection as it is.
        /// </summary>
        public void SortMyContentFiles()
        {
            if (intermediateCollection != null && intermediateCollection.Count > 0)
            {
                var source = string.IsNullOrEmpty(filter) ? intermediateCollection.AsEnumerable() : intermediateCollection.Where(t => ((t.Name).Contains(filter)));
                switch (_onSortTypeChanged)
                {
                    case eSortType.BY_NAME:
                        ContentCollection = new ObservableCollection<MyFileDetails>(source.OrderBy(t => (t.Name)));
                        break;
                    case eSortType.BY_CREATED_DATE:
                        ContentCollection = new ObservableCollection<MyFileDetails>(source.OrderByDescending(t => (t.CreatedAt)));
                        break;
                    case eSortType.BY_MODIFIED_DATE:
                        ContentCollection = new ObservableCollection<MyFileDetails>(source.OrderByDescending(t => (t.UpdatedAt)));
                        break;
                }
            }
            Console.WriteLine("sorting by:" + _onSortTypeChanged.ToString());
        }

        private void printCollection()
        {
            foreach (MyFileDetails fileDetails in intermediateCollection)
            {
                Console.WriteLine("Name:{0}, Created:{1}, Modifiedd:{2}", fileDetails.Name, fileDetails.CreatedAt, fileDetails.UpdatedAt);
            }
        }

        /// <summary>
        /// Saves the file under ResLibHelper.MyDocumentsPath, named after the last segment of the
        /// URL path. For a URL ending in /files/report.pdf?v=2, the local path ends in report.pdf,
        /// because LocalPath excludes the query. Two URLs with the same last segment map to the
        /// same local file.
        /// </summary>
        private Tuple<bool, string> DownloadFile(string filename, string url)
        {
            Uri uri = new Uri(url);
            string fileName = Path.GetFileName(uri.LocalPath);

            WebClient webClient = new WebClient();
            fileName = ResLibHelper.MyDocumentsPath+ "\\"+fileName;

            try
            {
                webClient.DownloadFile(uri, fileName);
                Console.WriteLine("Dowload completed ");
                return new Tuple<bool, string>(true, fileName);
            }
            catch (Exception e)
            {
                Console.WriteLine("KMyFilesViewModel::DownloadFile:An error occurred");
                log.Debug(e.Message);
                log.Debug(e.StackTrace);

                // Any failure returns false with an empty path, which OpenContentFileEvent
                // handlers receive as is.
                return new Tuple<bool, string>(false, string.Empty);
            }
            
        }
    }
}
