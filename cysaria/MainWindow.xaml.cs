/*
 * Builds and wires the whiteboard window. Menus, toolbars and a set of drop layers for ink,
 * stamps, text, shapes, ink recognition and shape editing are created around one shared canvas,
 * then stacked in ViewGrid. Handlers are connected for local tools, lesson panels, the
 * collaboration flow manager and live broadcasting. Depending on the command-line arguments, the
 * constructor either imports the given files or creates a default local board. It then listens on
 * a named pipe for commands, which run on the UI thread. The handlers below the constructor open
 * the courses web view, apply page backgrounds received from the server and forward background
 * uploads.
 */
namespace TELVAREN.QUATELOR.ScratchPad {
    public partial class MainWindow : System.Windows.Window, System.IDisposable {
        /// <summary>
        /// Starts as an empty dictionary, so entries can be added and looked up without a null
        /// check.
        /// </summary>
        System.Collections.Generic.Dictionary<string, string> userCursors = new System.Collections.Generic.Dictionary<string, string>();
        private string currentUserID = string.Empty;
        /// <summary>
        /// The order of steps matters: InitializeComponent must run first, because every named XAML
        /// element used below is created there.
        /// </summary>
        public MainWindow() {
            InitializeComponent();
            // Runs right after InitializeComponent, since it works on the XAML elements, and
            // before any manager or layer is built.
            ResizeContent4To3();
            TELVAREN.WPF.Controls.Helpers.ResLibHelper.LoadSettings();
            // Key releases on the window go to MainWindow_KeyUp; the Focus call at the end of the
            // constructor lets the window receive them.
            this.KeyUp += new System.Windows.Input.KeyEventHandler(MainWindow_KeyUp);
            var assm = System.Reflection.Assembly.GetExecutingAssembly();
            var refAssm = assm.GetReferencedAssemblies();
            try {
                // Any exception while creating the updater is logged with its message and stack
                // trace, and construction goes on, so the window still opens without the updater.
                updaterDlUtil = new UpdaterDlUtil();
                // The bool argument reports the downloader state: true logs that it started and
                // false logs that it stopped.
                updaterDlUtil.ProcStarted += (s, e) => {
                    if (e) {
                        log.Debug($"downloader started");
                    } else {
                        log.Debug($"downloader stopped");
                    }
                };
            } catch (System.Exception ex) {
                log.Debug($"Will not update until started from intellispace shortcut ");
                log.Debug(ex.Message);
                log.Debug(ex.StackTrace);
            }
            // BottomMenu raises this when a document import needs its type chosen, and
            // BottomMenu_ShowDocTypeChooser handles it.
            BottomMenu.DocImportTypeSelectEvt += BottomMenu_ShowDocTypeChooser;

            // menu manager must be inited prior a toolbar (otherwise PressChanged event is not caught)
            MenuMan = new TELVAREN.QUATELOR.ScratchPad.EventManager.MenuManager(this, BottomMenu, UndoRedoMenu, BackgroundMenu);
            // toolbar manager must be inited after the menu manager
            ToolMan = new TELVAREN.QUATELOR.ScratchPad.EventManager.ToolbarManager(this, MainToolbar, EyeSIGHTToolbar, ExtrasToolbar, BackgroundMenu);
            // The flow manager is bound to the login toolbar, and most of the collaboration events
            // wired further down come from it.
            FlowMan = new TELVAREN.QUATELOR.ScratchPad.EventManager.FlowManager(this, LoginToolbar);
            // Created before the login and logout handlers, which call Stop on it; the
            // null-conditional calls tolerate it being null.
            LiveBroadcastMgr = new TELVAREN.QUATELOR.ScratchPad.EventManager.LiveBroadcastManager();

            // Dispatcher.Invoke runs the body synchronously on the UI thread, so the visibility
            // changes are made on the thread that owns the controls. The publish widget and
            // activity button appear only when the current board is not local.
            LoginToolbar.UserLoggedInEvt += (s, e) => {
                this.Dispatcher.Invoke(() => {
                    System.Console.WriteLine("User logged in show widgets");
                    if (!TopMenuClassToolbar.IsLocalBoard) {
                        PublishWidget.Visibility = System.Windows.Visibility.Visible;
                        ExtrasToolbar.ActivityBtn.Visibility = System.Windows.Visibility.Visible;
                    }
                });
            };

            // Logging out hides both widgets whether or not the board is local, and also stops any
            // live broadcast.
            LoginToolbar.UserLoggedOutEvt += (s, e) => {
                this.Dispatcher.Invoke(() => {
                    System.Console.WriteLine("User logged out hide widgets");
                    PublishWidget.Visibility = System.Windows.Visibility.Collapsed;
                    ExtrasToolbar.ActivityBtn.Visibility = System.Windows.Visibility.Collapsed;
                    LiveBroadcastMgr?.Stop();
                });

            };

            // The tool manager, the background menu and, below, each drop layer and tool raise
            // their own close-sub-menu events, and each has a matching handler.
            ToolMan.CloseSubMenuEvent += ToolMan_CloseSubMenuEvent;
            // The AutoSave instance gets this window, so it can reach the window's state.
            AutoSaveMgr = new AutoSave(this);
            BackgroundMenu.CloseSubMenuEvent += BackgroundMenu_CloseSubMenuEvent;
            BackgroundMenu.SelectedBackgroundTypeEvent += BackgroundMenu_SelectedBackgroundTypeEvent;
            BackgroundMenu.UploadBgImageEvent += BackgroundMenu_UploadBgImageEvent;


            // create input drop layer and connect controls
            InkOverlay = new TELVAREN.QUATELOR.ScratchPad.DropLayer.InkLayer(this, QUATELORCanvas);
            // Smoothing is switched on here first, because the recognition layer copies this flag
            // when it is created below.
            InkOverlay.IsSmoothingEnabled = true;
            InkOverlay.CloseSubMenuEvent += InkOverlay_CloseSubMenuEvent;

            // create stamp drop layer
            StampOverlay = new TELVAREN.QUATELOR.ScratchPad.DropLayer.StampLayer(QUATELORCanvas);

            // create text drop layer
            TextOverlay = new TELVAREN.QUATELOR.ScratchPad.DropLayer.TextLayer(QUATELORCanvas);
            TextOverlay.CloseSubMenuEvent += TextOverlay_CloseSubMenuEvent;

            // create ink recognition drop layer
            InkReco = new TELVAREN.QUATELOR.ScratchPad.DropLayer.InkRecognitionLayer();
            // Copies the ink layer's smoothing flag as it stands at this point, so recognized
            // strokes are smoothed the same way as ink.
            InkReco.IsSmoothingEnabled = InkOverlay.IsSmoothingEnabled;
            InkReco.CloseSubMenuEvent += InkReco_CloseSubMenuEvent;

            // create shape drop layer
            ShapeOverlay = new TELVAREN.QUATELOR.ScratchPad.DropLayer.ShapeLayer(this);
            ShapeOverlay.CloseSubMenuEvent += ShapeOverlay_CloseSubMenuEvent;

            // Create the shape edit layer
            ShapeEditOverlay = new TELVAREN.QUATELOR.ScratchPad.DropLayer.ShapeEditLayer();

            // Control-point drags and completed shape edits from the edit layer go to the window's
            // handlers.
            ShapeEditOverlay.ControlPointChanged += ShapeEditOverlay_ControlPointChanged;
            ShapeEditOverlay.ShapeEdited += ShapeEditOverlay_ShapeEdited;

            // assign canvas to main toolbar, so that it can manipulate its union drawing background
            MainToolbar.QUATELORCanvas = QUATELORCanvas;

            // connect to toolbar events
            MainToolbar.FileImportSelected += MainToolbar_FileImportSelected;
            // The math-equation drop event is routed to MainToolbar_MathEqnToolSelected.
            MainToolbar.MathEqnToolDropped += MainToolbar_MathEqnToolSelected;
            // init the tool status
            ToolMan.LineStyleBuffer = new TELVAREN.WPF.Controls.Dialogs.LineStyleSelectedEventArgs(InkOverlay.Thickness, InkOverlay.TipStyle, InkOverlay.IsHighlighter, false);

            // The eraser size picker raises its own close event, separate from the toolbar's.
            MainToolbar.KEraserSizePickerTool.CloseSubMenuEvent += KEraserSizePickerTool_CloseSubMenuEvent;
            // only close the sub-menu
            MainToolbar.CloseSubMenuEvent += MainToolbar_CloseSubMenuEvent;

            // The item menu, the transform frame and the scale/rotate menu all work on the same
            // canvas; the first two also get this window, and the item menu also gets BottomMenu.
            FlowMenu =  new TELVAREN.QUATELOR.ScratchPad.Widgets.Menu.ItemMenu(QUATELORCanvas, this, BottomMenu);
            FlowTransform = new TELVAREN.QUATELOR.ScratchPad.Widgets.Menu.TransformFrame(QUATELORCanvas, this);
            ScaleRotateMenu = new TELVAREN.QUATELOR.ScratchPad.Widgets.Menu.TransformMenu(QUATELORCanvas);

            // The fill bucket works on the canvas's BaseGrid and takes the toolbar's selected
            // brush as it is at construction.
            FillBucket = new TELVAREN.QUATELOR.ScratchPad.Toolbars.Handler.BucketHandler(QUATELORCanvas.BaseGrid);
            FillBucket.SelectedBrush = MainToolbar.SelectedBrush;
            FillBucket.BrushApplied += FillBucket_BrushApplied;

            // Erasing reports each erased stroke and then a completion event, so the handlers can
            // react per stroke and once at the end.
            Eraser = new TELVAREN.QUATELOR.ScratchPad.Toolbars.Handler.EraseHandler(QUATELORCanvas);
            Eraser.StrokeErased += Eraser_StrokeErased;
            Eraser.StrokeEraseCompleted += Eraser_StrokeEraseCompleted;
            Eraser.CloseSubMenuEvent += Eraser_CloseSubMenuEvent;

            RecordMenu.ToDesktopRequested += (c, d) => { BottomMenu.ToDesktop(); };
            // After moving to the previous or next page, open sub-menus are closed and the
            // background menu is refreshed for the page now shown.
            PageCounterMenu.PrevClicked += (c, d) => { BottomMenu.PrevPage(); CloseSubMenus(); UpdateBackgroundMenu(); };
            PageCounterMenu.NextClicked += (c, d) => { BottomMenu.NextPage(); CloseSubMenus(); UpdateBackgroundMenu(); };
            PageCounterMenu.PageCounterBtnClicked += (c, d) => { BottomMenu.PageIndexOpen(); };
            // If live mode is enabled, exiting goes through a dialog; otherwise the broadcast is
            // stopped first and the app exits.
            LoginToolbar.AppExitClicked += (c, d) => {
                if (goLiveDropWidget.IsLiveEnabled) {
                    HandleAppExitDialog();
                } else {
                    LiveBroadcastMgr?.Stop();
                    BottomMenu.ExitApp();
                }
            };
            LoginToolbar.ToDesktopClicked += (c, d) => { BottomMenu.ToDesktop(); };
            // True shifts the four info grids 56 units to the right and moves the class toolbar's
            // left margin from 20 to 70; false puts all of them back.
            LoginToolbar.ToolbarExpandedEvent += (s, e) => {
                KLessonInfoGrid.Margin = e ? new System.Windows.Thickness(56, 0, 0, 0) : new System.Windows.Thickness(0, 0, 0, 0);
                KStuentInfoGrid.Margin = e ? new System.Windows.Thickness(56, 0, 0, 0) : new System.Windows.Thickness(0, 0, 0, 0);
                KTestsInfoGrid.Margin = e ? new System.Windows.Thickness(56, 0, 0, 0) : new System.Windows.Thickness(0, 0, 0, 0);
                KTvInfoGrid.Margin = e ? new System.Windows.Thickness(56, 0, 0, 0) : new System.Windows.Thickness(0, 0, 0, 0);
                
                TopMenuClassToolbar.Margin = e ? new System.Windows.Thickness(70, 5, 5, 0) : new System.Windows.Thickness(20, 5, 5, 0);
            };
            // Each login-toolbar entry opens its own panel through a dedicated handler.
            LoginToolbar.DisplayKUserInfoPopupEvent += LoginToolbar_DisplayKUserInfoPopupEvent;
            LoginToolbar.DisplayKStudentInfoEvent += LoginToolbar_DisplayKStudentInfoEvent;
            LoginToolbar.DisplayKTestsInfoEvent += LoginToolbar_DisplayKTestsInfoEvent;
            LoginToolbar.DisplayKCalendarViewEvent += LoginToolbar_DisplayKCalendarViewEvent;
            LoginToolbar.DisplayKCoursesInfoEvent += LoginToolbar_DisplayKCoursesInfoEvent;
            LoginToolbar.DisplayKLessonsInfoEvent += LoginToolbar_DisplayKLessonsInfoEvent;
            LoginToolbar.DisplayKContentInfoEvent += LoginToolbar_DisplayKContentInfoEvent;
            LoginToolbar.DisplayKInstituteInfoEvent += LoginToolbar_DisplayKInstituteInfoEvent;
            LoginToolbar.DisplayKClassesInfoEvent += LoginToolbar_DisplayKClassesInfoEvent;
            LoginToolbar.DisplayKNotificationsEvent += LoginToolbar_DisplayKNotificationsEvent;
            LoginToolbar.CreateAndOpenLessonPlanEvent += LoginToolbar_CreateAndOpenLessonPlanEvent;
            // The user-info, classes, lessons and content panels all share
            // ShowOrHideLoadingAnimation, so any of them can toggle the one loading indicator.
            // kMyContentInfo subscribes to it twice.
            this.userLoginInfo.CloseUserInfoEvent += UserLoginInfo_CloseUserInfoEvent;
            this.userLoginInfo.DesktopMode += UserLoginInfo_DesktopMode;
            this.userLoginInfo.ShowOrHideLoadingEvent += ShowOrHideLoadingAnimation;
            this.kClassesInfo.CloseClassInfoEvent += KClassesInfo_CloseClassInfoEvent;
            this.kNotifications.CloseNotificationsEvent += KNotifications_CloseNotificationEvent;
            this.kClassesInfo.ShowOrHideLoadingEvent += ShowOrHideLoadingAnimation;
            this.kLessonsInfo.ShowOrHideLoadingEvent += ShowOrHideLoadingAnimation;
            this.kMyContentInfo.ShowOrHideLoadingEvent += ShowOrHideLoadingAnimation;
            this.kMyContentInfo.NewContentFileEvent += MyContentInfo_NewContentFileEvent;
            this.kMyContentInfo.OpenContentFileEvent += MyContentInfo_OpenContentFileEvent;
            this.kMyContentInfo.DeleteContentFileEvent += MyContentInfo_DeleteContentFileEvent;
            this.kMyContentInfo.PublishContentFileEvent += MyContentInfo_PublishContentFileEvent;
            this.kMyContentInfo.ShowOrHideLoadingEvent += ShowOrHideLoadingAnimation;
            // Page changes and copies made in BottomMenu are reported here, and the page,
            // background and page-manipulation events are forwarded toward the server.
            BottomMenu.CurrentPageChanged += BottomMenu_CurrentPageChanged;
            BottomMenu.ItemsCopied += ToolMan.ItemsCopied;
            BottomMenu.AddPageToServerEvent += BottomMenu_AddPageToServerEvent;
            BottomMenu.AddPageBgToServerEvent += BottomMenu_AddPageBgToServerEvent;
            BottomMenu.PageManipulationToServerEvent += BottomMenu_PageManipulationToServerEvent;
            // The tool manager's thumbnail requests go straight to BottomMenu's page preview
            // update.
            ToolMan.UpdateThumbEvent += BottomMenu.UpdatePagePreview;

            TopMenuClassToolbar.ExportFileInputEvt += TopMenu_ExportFileInputClicked;
            TopMenuClassToolbar.ExportFilenameEvt += TopMenu_FileNameRcvd;

            // layer structure
            TopGrid = new System.Windows.Controls.Grid() { VerticalAlignment = System.Windows.VerticalAlignment.Stretch, HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch };
            TopCanvas = new System.Windows.Controls.Canvas() { VerticalAlignment = System.Windows.VerticalAlignment.Stretch, HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch };
            // WPF draws later children above earlier ones. The canvas's BaseGrid is the bottom
            // layer, the transform frame and menus come next, the input layers follow, and the
            // shape edit layer is on top.
            ViewGrid.Children.Add(QUATELORCanvas.BaseGrid);
            ViewGrid.Children.Add(FlowTransform);
            ViewGrid.Children.Add(FlowMenu);
            ViewGrid.Children.Add(ScaleRotateMenu);
            ViewGrid.Children.Add(InkOverlay);
            ViewGrid.Children.Add(StampOverlay);
            ViewGrid.Children.Add(InkReco);
            ViewGrid.Children.Add(ShapeOverlay);
            ViewGrid.Children.Add(TextOverlay);
            ViewGrid.Children.Add(ShapeEditOverlay);
            RootGrid.Children.Add(TopGrid);
            RootGrid.Children.Add(TopCanvas);

            // connect Drag&Drop event handlers
            InkOverlay.Dropped += InkOverlay_Dropped;
            // Drops from the lessons panel and items arriving through the flow manager share
            // Item_Dropped.
            kLessonsInfo.Dropped += Item_Dropped;
            FlowMan.Dropped += Item_Dropped;
            // These flow manager events bring remote changes into the window: live room state,
            // speaking, joining, mic and hand-raise status, modified or removed items, media,
            // pages, text, backgrounds, users and cursors.
            FlowMan.LiveRoomUpdated += FlowMan_LiveRoomUpdatedEvt;
            FlowMan.SpeakingStatusUpdated += FlowMan_SpeakingStatusUpdated;
            FlowMan.JoiningStatusUpdated += FlowMan_JoiningStatusUpdated;
            FlowMan.MicStatusUpdated += FlowMan_MicStatusUpdated;
            FlowMan.UserHandRaisedEvt += FlowMan_UserHandRaisedEvt;
            FlowMan.UserHandUnRaisedEvt += FlowMan_UserHandUnRaisedEvt;
            FlowMan.ElementsModifed += FlowMan_ElementsModifed;
            FlowMan.RemoveItemEvent += FlowMan_ItemRemoved;
            FlowMan.MediaChangedEvent += FlowMan_MediaChangedEvent;
            FlowMan.PageManipulationEvent += FlowMan_PageManipulationEvent;
            FlowMan.AddPageEvent += FlowMan_AddPageEvent;
            FlowMan.TextChangedEvent += FlowMan_TextChangedEvent;
            FlowMan.LiveSessionPanelOpenedEvt += FlowMan_LiveSessionPanelOpenedEvt;
            FlowMan.LiveRoomPanelOpenedEvt += FlowMan_LiveRoomPanelOpenedEvt;
            FlowMan.LiveRoomDeviceStatusEvt += FlowMan_LiveRoomDeviceStatusEvt;
            FlowMan.LiveRoomNewMsgEvt += FlowMan_LiveRoomNewMsgEvt;
            FlowMan.PageBgUploadedEvent += FlowMan_PageBgUploadedEvent;
            FlowMan.PageBgChangedEvent += FlowMan_PageBgChangedEvent;
            FlowMan.UserChangedEvent += FlowMan_UserChangedEvent;
            FlowMan.CursorUpdateEvent += FlowMan_CursorUpdateEvent;
            // Broadcast start, failure and stop are each handled separately.
            LiveBroadcastMgr.BroadcastStarted += LiveBroadcastMgr_BroadcastStarted;
            LiveBroadcastMgr.BroadcastException += LiveBroadcastMgr_BroadcastException;
            LiveBroadcastMgr.BroadcastStopped += LiveBroadcastMgr_BroadcastStopped;
 
            // The lessons panel drives page loading, board selection, lesson plan creation and
            // deletion, and login.
            kLessonsInfo.AddPageEvent += PageCollection_Added;
            kLessonsInfo.AddPageBgEvent += KLessonsInfo_AddPageBgEvent;
            kLessonsInfo.SelectedPageEvent += Content_PageSelected;
            kLessonsInfo.FlowBoardRespEvent += Content_FlowBoardRespEvt;
            kLessonsInfo.LocalBoardEvent += KLessonsInfo_LocalBoardEvent;
            kLessonsInfo.CreateLessonPlanEvent += KLessonsInfo_CreateLessonPlanEvent;
            kLessonsInfo.DeleteLessonPlanEvent += KLessonsInfo_DeleteLessonPlanEvent;
            kLessonsInfo.PerformLoginEvent += KLessonsInfo_PerformLoginEvent;

            // connect the widget's drop events
            ShapeOverlay.Dropped += ToolMan.Item_Dropped;
            StampOverlay.Dropped += ToolMan.Item_Dropped;
            TextOverlay.Dropped += ToolMan.Item_Dropped;
            TextOverlay.TextModified += ToolMan.Item_Modified;

            // Recognized ink has its own drop handler, apart from the other layers.
            InkReco.Dropped += InkReco_Dropped;
            TextOverlay.TextChanged += TextOverlay_TextChanged;

            // connect manipulation event handlers
            ScaleRotateMenu.TransformStarted += ScaleRotateMenu_TransformStarted;
            ScaleRotateMenu.TransformCompleted += ScaleRotateMenu_TransformCompleted;
            ScaleRotateMenu.ItemTransformed += FlowMenu_ItemTransformed;

            FlowTransform.ItemTransformed += FlowMenu_ItemTransformed;
            FlowTransform.ItemTransformCompleted += FlowMenu_TransformCompleted;

            // connect item menu event handlers
            FlowMenu.ItemDeleted += new
                TELVAREN.QUATELOR.ScratchPad.Widgets.Menu.EventArguments.ItemDeletedEventHandler(ToolMan.Controls_ItemDeleted);
            // Z-order, grouping, copying, export, recognition, locking, editing and actions from
            // the item menu each have a handler; copies go to the tool manager, as they do for
            // BottomMenu.
            FlowMenu.ZPositionChanged += FlowMenu_ZPositionChanged;
            FlowMenu.ItemsGrouped += FlowMenu_ItemsGrouped;
            FlowMenu.ItemsUnGrouped += FlowMenu_ItemsUnGrouped;
            FlowMenu.ItemsCopied += ToolMan.ItemsCopied;
            FlowMenu.ItemExporting += FlowMenu_ItemExporting;
            FlowMenu.StrokeRecognized += FlowMenu_StrokeRecognized;
            FlowMenu.ItemLocked += FlowMenu_ItemLocked;
            FlowMenu.ItemEditing += FlowMenu_ItemEditing;
            FlowMenu.ApplyAction += FlowMenu_ApplyAction;

            // Extra Toolbar
            ExtrasToolbar.BrowserMinimzedEvent += ExtrasToolbar_BrowserMinimzedEvent;
            // The browser-closed event is routed to ExtrasToolbar_BrowserMaxinizeEvent.
            ExtrasToolbar.BrowserClosedEvent += ExtrasToolbar_BrowserMaxinizeEvent;
            ExtrasToolbar.GroupMakerEvent += ExtrasToolbar_GroupMakerEvent;
            ExtrasToolbar.RandomStudentSelectEvent += ExtrasToolbar_RandomStudentSelectEvent;
            ExtrasToolbar.OfficeControlClosedEvent += ExtrasToolbar_OfficeControlClosedEvent;

            // unlock button manager
            TELVAREN.QUATELOR.ScratchPad.Widgets.Menu.UnlockButtonManager unlockBtnMng = new TELVAREN.QUATELOR.ScratchPad.Widgets.Menu.UnlockButtonManager(QUATELORCanvas);
            unlockBtnMng.Unlocked += unlockBtnMng_Unlocked;

            // Activated only after every layer is created, stacked and wired.
            InkOverlay.Activate();

            // initialize the command list (stores the commands)
            EraseCommandBuffer = new TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands.CommandList();

            BottomMenu.PageSwitched += BottomMenu_PageSwitched;
            // Each argument is treated as a file path and imported. A failure is logged and the
            // loop moves on to the next path. Every successful import overwrites the lesson name
            // and local path, so with "a.board" and "b.board" both imported, the board is named
            // "b" and points at "b.board".
            if (App.Arguments != null && App.Arguments.Length > 0) {
                log.Debug(App.Arguments);
                foreach (var item in App.Arguments) {
                    try {
                        var fType = GetFileType(item);
                        BottomMenu.Import(TELVAREN.WPF.Controls.IO.FileImporter.ImportXAML(item), fType);
                        // GetFileNameWithoutExtension drops the folder and the extension, so
                        // "algebra.board" becomes "algebra".
                        TopMenuClassToolbar.LessonNameText.Text = System.IO.Path.GetFileNameWithoutExtension(item);
                        TopMenuClassToolbar.LocalBoardPath = item;
                        TopMenuClassToolbar.IsLocalBoard = true;
                    } catch (System.Exception ex) {
                        log.Debug(ex.Message);
                        log.Debug(ex.StackTrace);
                    }
                }
            } else {
                // With no arguments, a local board named "Lesson Plan" is created by calling the
                // creation handler directly with a null sender.
                CreateLessonPlanWidget_LocalBoardCreatedEvent(null, new TELVAREN.WPF.Controls.Dialogs.BoardDetails() { BoardName = "Lesson Plan" });
            }

            PageMenuBar.SlidedOut += PageMenuBar_SlidedOut;

            // The pipe client is a local variable; after the constructor it is held only through
            // the handler attached below.
            TELVAREN.QUATELOR.ScratchPad.IO.NamedPipeClient pipeClient = new TELVAREN.QUATELOR.ScratchPad.IO.NamedPipeClient();

            // The request kind comes in as the sender object and is cast to StartupReq; the second
            // argument is not used. Each request runs synchronously on the UI thread, and values
            // without a case are ignored.
            pipeClient.PipeMessageReceived += (obj, args) => {
                this.Dispatcher.Invoke(() => {
                    switch ((TELVAREN.Utils.Misc.EnvironmentUtils.StartupReq)obj) {
                        case TELVAREN.Utils.Misc.EnvironmentUtils.StartupReq.DRAW:
                            MainToolbar.TriggerDrawButton();
                            break;
                        case TELVAREN.Utils.Misc.EnvironmentUtils.StartupReq.ERASE:
                            MainToolbar.TriggerEraserButton();
                            break;
                        case TELVAREN.Utils.Misc.EnvironmentUtils.StartupReq.MOVE:
                            BottomMenu.ToDesktop();
                            break;
                        case TELVAREN.Utils.Misc.EnvironmentUtils.StartupReq.BACK:
                            // BACK calls the annotation toolbox's back-button click handler
                            // directly, with a null event argument.
                            BottomMenu.Annotationtoolbox.BackBtn_Click(this, null);
                            break;
                        case TELVAREN.Utils.Misc.EnvironmentUtils.StartupReq.BLANK:
                            BottomMenu.AddNewPage("");
                            break;
                        case TELVAREN.Utils.Misc.EnvironmentUtils.StartupReq.CLEAR:
                            // CLEAR calls the tool manager's erase-all handler as if its button
                            // were clicked, with null arguments.
                            ToolMan.Tools_EraseAllClicked(this, null);
                            break;
                        case TELVAREN.Utils.Misc.EnvironmentUtils.StartupReq.SELECT:
                            MainToolbar.TriggerSelectButton();
                            break;
                        case TELVAREN.Utils.Misc.EnvironmentUtils.StartupReq.HIDE:
                            HideAnnotationWindow();
                            break;
                        case TELVAREN.Utils.Misc.EnvironmentUtils.StartupReq.RESHOW:
                            ShowAnnotationWindow();
                            break;
                        case TELVAREN.Utils.Misc.EnvironmentUtils.StartupReq.DIESTEACHER:
                            BottomMenu.Exit();
                            break;
                        default:
                            break;
                    }
                });
            };
            // Focusing the window lets its KeyUp handler receive keyboard input.
            this.Focus();
        }

        /// <summary>
        /// Shows or hides the courses grid. When it is shown, the web view URL is built from the
        /// base URL, the access token, isWindows=true and the first entry of ClassID, giving for
        /// example "…/ktv-webview?token=T&amp;isWindows=true&amp;classId=C". That URL is loaded
        /// into the panel's browser and the mouse pointer is stopped.
        /// </summary>
        private void LoginToolbar_DisplayKCoursesInfoEvent(object sender, ViewModels.DisplayModel e) {
            KTvInfoGrid.Visibility = e.IsDisplay ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            if (e.IsDisplay) {
                string webUrl = Web.Flow.UrlUtils.cysaRia_URL + "/ktv-webview?" + "token=" + Web.Flow.ViewModels.WelvitorAcademyViewModel.AccessToken
                        + "&isWindows=true" + "&classId=" + Web.Flow.ViewModels.WelvitorAcademyViewModel.ClassID[0];
                kTvInfo.browser.Address = webUrl;
                StopMousePointer();
            }
        }

        /// <summary>
        /// Copies the server's background details (type, URL, page id and metadata) into a
        /// PageBackground and asks the background menu for matching brushes. The page and the menu
        /// button are updated, and the element is kept as LastPageBackgroundElement, only when both
        /// the returned object and its Result are non-null. Otherwise nothing changes, and the
        /// previously stored element stays.
        /// </summary>
        private void FlowMan_PageBgChangedEvent(object sender, TELVAREN.WPF.Controls.JSONParser.PageBackgroundElements e) {
            Web.Flow.ApiModels.PageBackground background = new Web.Flow.ApiModels.PageBackground();
            background.bgType = e.BgDetails.Type;
            background.bgUrl = e.BgDetails.Url;
            background.pageId = e.BgDetails.PageId;
            background.metdata = e.BgDetails.MetaData;
            var result = BackgroundMenu.GetBackgroundBrush(background);
            if (result != null && result.Result != null) {
                var bgStyle = result.Result;
                // Item1 and Item2 both go to the page update, and Item2 also restyles the
                // background menu button.
                UpdatePageBackground(background, bgStyle.Item1, bgStyle.Item2);
                BackgroundMenu.UpdateBtnBackground(bgStyle.Item2);
                LastPageBackgroundElement = e;
            }
        }

        /// <summary>
        /// An upload response with data is sent on as a custom background; a null response or null
        /// data is ignored.
        /// </summary>
        private void FlowMan_PageBgUploadedEvent(object sender, Web.Flow.ApiModels.BgUploadMediaResponse response) {
            if (response != null && response.data != null && response.data != null) {
                BgChangedToServer(TELVAREN.QUATELOR.ScratchPad.IO.KBackgroundTypes.BG_CUSTOM, response.data);
            }
        }

        /// <summary>
        /// An empty or null path is ignored; otherwise the file is uploaded along with the string
        /// form of the item canvas's Tag.
        /// </summary>
        private void BackgroundMenu_UploadBgImageEvent(object sender, string path) {
            if (!string.IsNullOrEmpty(path)) {
                FlowMan.UploadToServer(path, QUATELORCanvas.ItemCanvas.Tag.ToString());
            }
        }
    }
}
