/*
 * Drives the board list of a content view, switching between board files found in the user's
 * documents folder and boards fetched from the server for the current class. Selecting a source
 * through MyFilesSelected or OnDeviceFilesSelected reloads ContentCollection. Opening a server
 * board fetches its content, raises FlowBoardRespEvent, then hands the content to a
 * FlowItemParser, whose drop and page events are re-raised here with this view model as sender.
 * Other commands only raise events, leaving lesson creation, deletion, login and local opening to
 * subscribers.
 */
using System;
using System.IO;
using System.Linq;
using TELVAREN.Web.Flow.ApiModels;
using TELVAREN.Web.Flow.ViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using TELVAREN.Web.Flow;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.WPF.Controls.Dialogs;
using TELVAREN.WPF.Controls.DropLayer;
using TELVAREN.WPF.Controls.JSONParser;
using TELVAREN.Utils.IO;
using TELVAREN.QUATELOR.ScratchPad.Language;
using static TELVAREN.QUATELOR.ScratchPad.Language.LangSource;
using log4net;
using TELVAREN.Web.Flow.ApiUtils;

namespace TELVAREN.QUATELOR.ScratchPad.ViewModels
{
    /// <summary>
    /// Pairs the board's display name from the list with the server response built for that board.
    /// </summary>
    public class FlowBoardRespWrapper
    {
        public string ClassName { get; set; }
        public FlowBoardResp FlowBoardResp { get; set; }
    }
    public class KContentViewModel : ViewModelBase
    {
		protected static readonly ILog log = LogManager.GetLogger(typeof(KContentViewModel));
		
        #region Data Members
        private bool myFilesSelected;
        private bool onDeviceFilesSelected;
        private ObservableCollection<BoardDetails> contentCollection;
        private string contentInfoText;
        private bool isPopupOpen;
        private bool noContents;
        private KClassItem welvitorClassItem;
        private bool isClassLoaded;
        /// <summary>
        /// Turns a fetched flow item into drop and page events; its handlers are attached in the
        /// constructor.
        /// </summary>
        FlowItemParser parser = new FlowItemParser();
        #endregion

        #region Constructors
        public KContentViewModel()
        {
            // The collection must exist before OnDeviceFilesSelected is set, because that setter
            // fills it from the local scan and skips the scan when it is null.
            ContentCollection = new ObservableCollection<BoardDetails>();
            OnDeviceFilesSelected = true;
            NoContents = false;
            ContentInfoText = string.Empty;

            parser.Dropped += Parser_Dropped;
            parser.AddPageEvent += Parser_AddPageEvent;
            parser.AddPageBgEvent += Parser_AddPageBgEvent;
            parser.SelectedPageEvt += Parser_SelectedPageEvt;
        }

        #endregion
        /// <summary>
        /// The parser handlers re-raise its events with this view model as sender, so listeners
        /// subscribe here instead of to the parser.
        /// </summary>
        private void Parser_AddPageBgEvent(object sender, BackgroundCollection e)
        {
            AddPageBgEvent?.Invoke(this, e);
        }
        private void Parser_SelectedPageEvt(object sender, string e)
        {
            if (SelectedPageEvt != null)
            {
                SelectedPageEvt(this, e);
            }
        }
        private void Parser_AddPageEvent(object sender, List<string> e)
        {
            Console.WriteLine("add pages from server");
            if (AddPageEvent != null)
            {
                AddPageEvent(this, e);
            }
        }
        private void Parser_Dropped(object sender, DropLayerEventArgs args)
        {
           // Raised without a null check, so a Dropped handler must be attached before the parser
           // produces drops.
           Dropped(this, args);
        }

        #region Public Properties and Commands
        public event DropLayerEventHandler Dropped;
        public event EventHandler<List<string>> AddPageEvent;
        public event EventHandler<BackgroundCollection> AddPageBgEvent;
        public event EventHandler<string> SelectedPageEvt;

        public event EventHandler<bool> LessonPlanEvent;
        public event EventHandler<BoardDetails> LessonPlanDeleteEvent;

        public event EventHandler LogginEvent;
        public event EventHandler<LoadingModel> ShowOrHideLoadingEvent;
        public event EventHandler<FlowBoardRespWrapper> FlowBoardRespEvent;
        public event EventHandler<BoardDetails> LocalBoardEvent;
        /// <summary>
        /// Each command getter returns a new RelayCommand whose parameter reaches the handler as
        /// sender, typically the BoardDetails of the clicked item.
        /// </summary>
        public ICommand GetClassContentsCommand
        {
            get { return new RelayCommand(GetClassContents); }
        }

        public ICommand GetLocalBoardContentsCommand
        {
            get { return new RelayCommand(GetLocalBoardContents); }
        }

        public ICommand CreateNewLessonCommand
        {
            get { return new RelayCommand(CreateNewLessonPath); }
        }

        public ICommand DeleteContentCommand
        {
            get { return new RelayCommand(DeleteWhiteBoard); }
        }

        public ICommand LoginCommand
        {
            get { return new RelayCommand(PerformLogin); }
        }

        /// <summary>
        /// Fetches the selected server board and publishes it in two steps: FlowBoardRespEvent
        /// first, with board metadata, then the parser's page events from SerializeFlowItemContent.
        /// A parameter that is not a BoardDetails ends the call before the loading indicator is
        /// shown. The institution and class ids come from the first element of the shared id
        /// arrays. The loading indicator is hidden again whether or not the request succeeds.
        /// </summary>
        public async void GetClassContents(object sender)
        {
            var sadContent = sender as BoardDetails;
            if (sadContent == null)
                return;
            ShowOrHideLoadingEvent(this, new LoadingModel() { IsLoading = true });
            string flowid = sadContent.BoardId;
            string flowPublished = sadContent.IsPublic;
            bool flowOnline = sadContent.IsOnline;
            string instWelvitorId = WelvitorAcademyViewModel.InstitutionWelvitorID[0];
            string classWelvitorId = WelvitorAcademyViewModel.ClassID[0]; //Request class welvitor id from server
            ExtendedAPIResponse ExtendedApiResponse = await WelvitorFlowViewModel.getWhiteBoardContents(flowid, instWelvitorId);
            if (ExtendedApiResponse.IsSuccessStatusCode)
            {
                WelvitorWhiteBoardContentsResponse resp = ExtendedApiResponse.Content as WelvitorWhiteBoardContentsResponse;
                if (resp != null)
                {
                    WelvitorWhiteBoardContentsRespModel respModel = resp.data;
                    if (respModel != null)
                    {
                        WelvitorWhiteBoardFlowItem flowitem = respModel.flowitem;
                        if (flowitem != null)
                        {
                            // Without a FlowBoardRespEvent subscriber, the board is not marked
                            // opened and no wrapper is built, but the parser still receives the
                            // flow item.
                            if (FlowBoardRespEvent!=null)
                            {
                                WelvitorFlowViewModel.IsBoardOpened = true;
                                // classId is filled from the flow item's classKey, while the
                                // classKey field itself is left as an empty string.
                                FlowBoardRespWrapper resp_wrapper = new FlowBoardRespWrapper() {
                                    ClassName = sadContent.BoardName,
                                    FlowBoardResp = new FlowBoardResp()
                                    {
                                        name = flowitem.name,
                                        flowId = flowid,
                                        classId = flowitem.classKey,
                                        createdBy = flowitem.createdBy,
                                        pageCollection = flowitem.pageCollection,
                                        selectedPageId = flowitem.selectedPageId,
                                        classKey = "",
                                        classWelvitorId = classWelvitorId,
                                        instituteWelvitorId = instWelvitorId,
                                        isPublished = flowPublished,
                                        isOnline = flowOnline
                                    }
                                };

                                FlowBoardRespEvent(this, resp_wrapper);
                            }
                            parser.SerializeFlowItemContent(flowitem);
                        }
                    }
                }
            }
            ShowOrHideLoadingEvent(this, new LoadingModel() { IsLoading = false });
        }

        private void GetLocalBoardContents(object sender)
        {
            var board = sender as BoardDetails;
            if (board != null)
                LocalBoardEvent?.Invoke(this, board);
        }

        /// <summary>
        /// The flag tells subscribers which source is active: false while server boards are listed,
        /// true while local files are listed.
        /// </summary>
        private void CreateNewLessonPath(object sender)
        {
            if (MyFilesSelected)
            {
                LessonPlanEvent(this, false);
                return;
            }

            LessonPlanEvent(this, true);
        }

        private void PerformLogin(object sender)
        {
            // Raised with null event data; a LogginEvent handler must be attached first.
            LogginEvent(this, null);
        }

        private void DeleteWhiteBoard(object sender)
        {
            // When the parameter is not a BoardDetails, the delete event is still raised, with a
            // null board.
            var sad = sender as BoardDetails;

            LessonPlanDeleteEvent(this, sad);
            // Writes the backing field, so no change notification is raised for IsPopupOpen here.
            isPopupOpen = false;
        }

        private void TakeAttendance()
        {

        }
        #endregion

        #region Public Properties
      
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
        /// Assigning true starts a server fetch every time, even when the value was already true;
        /// assigning false only raises the notification.
        /// </summary>
        public bool MyFilesSelected
        {
            get { return myFilesSelected; }

            set
            {
                myFilesSelected = value;
                OnPropertyChanged("MyFilesSelected");

                if (myFilesSelected)
                    GetUserWhiteBoards();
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

        /// <summary>
        /// Assigning true clears NoContents and rescans the local folder; the constructor's
        /// assignment fills the initial list this way.
        /// </summary>
        public bool OnDeviceFilesSelected
        {
            get { return onDeviceFilesSelected; }

            set
            {
                onDeviceFilesSelected = value;
                OnPropertyChanged("OnDeviceFilesSelected");

                if (onDeviceFilesSelected)
                {
                    NoContents = false;
                    GetUserLocalWhiteBoards();
                }
            }
        }

        public ObservableCollection<BoardDetails> ContentCollection
        {
            get { return contentCollection; }

            set
            {
                contentCollection = value;
                OnPropertyChanged("ContentCollection");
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

        public KClassItem WelvitorClassItem
        {
            get { return welvitorClassItem; }

            set
            {
                welvitorClassItem = value;
                OnPropertyChanged("WelvitorClassItem");
            }
        }
        #endregion

        #region Helping Methods

        /// <summary>
        /// The list is cleared before the network check, so when offline it stays empty after the
        /// message is shown. The call only proceeds when the first user id is non-empty; otherwise
        /// NoContents is set and IsClassLoaded is cleared. Each metadata entry becomes one
        /// BoardDetails, with flow_id as BoardId.
        /// </summary>
        public async void GetUserWhiteBoards()
        {
            ContentCollection.Clear();

            if (!NetworkHelper.GetIsInternetAccessAvailable())
            {
                MessageBox.Show(LangSource.Get("NoInternet"), LangSource.Get("NoInternetCaption"), MessageBoxButton.OK);
                return;
            }

            ShowOrHideLoadingEvent(this, new LoadingModel() { IsLoading = true });

            if (!string.IsNullOrEmpty(WelvitorAcademyViewModel.UserWelvitorID[0]))
            {
                WelvitorWhiteBoardRequest req = new WelvitorWhiteBoardRequest();

                req.classId = WelvitorAcademyViewModel.ClassID[0];
                req.user_welvitor_id = WelvitorAcademyViewModel.UserWelvitorID[0];
                ExtendedAPIResponse ExtendedApiResponse = await WelvitorLoginViewModel.getUserWhiteBoards(WelvitorAcademyViewModel.AccessToken, req);
                if (ExtendedApiResponse.IsSuccessStatusCode)
                {
                    WelvitorUserWhiteBoardsResponse resp = ExtendedApiResponse.Content as WelvitorUserWhiteBoardsResponse;
                    if (resp != null)
                    {
                        WelvitorUserWhiteBoardRespModel respModel = resp.data;
                        if (respModel != null)
                        {
                            foreach (WhiteBoardMetaData value in respModel.iwbMetaData)
                            {
                                ContentCollection.Add(new BoardDetails()
                                {
                                    BoardName = value.name,
                                    BoardId = value.flow_id,
                                    IsPublic = value.isPublic,
                                    IsOnline = value.isOnline
                                });
                            }
                        }
                    }
                    // A success status marks the class loaded even when the body or its data is
                    // null and no boards were added.
                    IsClassLoaded = true;
                }
                else
                {
                    IsClassLoaded = false;
                    log.Debug("GetUserWhiteBoards: {0}" + ExtendedApiResponse.Error);
                }
                NoContents = false;
            }
            else
            {
                NoContents = true;
                IsClassLoaded = false;
            }
            ShowOrHideLoadingEvent(this, new LoadingModel() { IsLoading = false });
        }

        /// <summary>
        /// Lists only the top level of the Personal special folder, keeping names that end in
        /// ".enb" or ".kwb". EndsWith with a string argument is case-sensitive, so a file ending in
        /// ".KWB" is left out. For Documents\plan.kwb, BoardId is the full path and BoardName is
        /// "plan". IsClassLoaded is cleared first because these boards do not come from a class.
        /// </summary>
        public void GetUserLocalWhiteBoards()
        {
            IsClassLoaded = false;
            if (ContentCollection != null)
            {
                ContentCollection.Clear();

                var filesEnc = Directory.EnumerateFiles(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "*.*", SearchOption.TopDirectoryOnly).Where(f => f.EndsWith(".enb") || f.EndsWith(".kwb"));
                foreach (string file in filesEnc)
                {
                    ContentCollection.Add(new BoardDetails() { BoardId = file, BoardName = Path.GetFileNameWithoutExtension(file), IsLocal = true });
                }
            }
        }
        #endregion
    }
}
