/*
 * Connects the main window's toolbars, dialogs and side panels to board, lesson and account
 * actions. Most dialogs follow one pattern: create an EmptyDialog, put a widget in its main area,
 * subscribe to the widget's result event, add the dialog to TopGrid and show it. Opening most info
 * panels calls StopMousePointer, which halts the timer that StartMousePointer starts to stream the
 * cursor position to the live room. Local and online boards share page state. IsLocalBoard and
 * TopMenuClassToolbar.IsLocalBoard are set together by the local-board path and by SwitchToBoard,
 * and ResetBoard and logout read the toolbar copy.
 */
using System;
using System.IO.Compression;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Threading;
using TELVAREN.QUATELOR.ScratchPad.DropLayer;
using TELVAREN.QUATELOR.ScratchPad.Language;
using LangSource = TELVAREN.QUATELOR.ScratchPad.Language.LangSource;
using TELVAREN.QUATELOR.ScratchPad.UndoRedo;
using TELVAREN.QUATELOR.ScratchPad.ViewModels;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Controls;
using TELVAREN.Utils.Helpers;
using TELVAREN.Utils.IO;
using TELVAREN.WPF.Controls;
using TELVAREN.WPF.Controls.Dialogs;
using TELVAREN.WPF.Controls.DropLayer;
using TELVAREN.WPF.Controls.IO;
using TELVAREN.WPF.Controls.JSONParser;
using TELVAREN.WPF.Controls.Player;
using TELVAREN.Web.Flow;
using TELVAREN.Web.Flow.ApiModels;
using TELVAREN.Web.Flow.ViewModels;
using CefSharp.Wpf;
using CefSharp;

namespace TELVAREN.QUATELOR.ScratchPad
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, IDisposable
    {
        #region Lesson Plan Functionality

        /// <summary>
        /// Open Create Lesson Plan dialog
        /// </summary>
        private void OpenCreateLessonPlanDialog(bool isLocal)
        {
            // Each call builds a new dialog and widget, so opening the dialog twice gives two
            // independent instances and two sets of subscriptions.
            EmptyDialog dialogHolder = new EmptyDialog();
            KCreateLessonPlan createLessonPlanWidget = new KCreateLessonPlan(dialogHolder, isLocal);
            createLessonPlanWidget.BoardCreatedEvent += CreateLessonPlan_BoardCreatedEvent;
            createLessonPlanWidget.LocalBoardCreatedEvent += CreateLessonPlanWidget_LocalBoardCreatedEvent;
            // Closing the dialog also hides the on-screen keyboard, which the name entry can leave
            // open.
            dialogHolder.Closed += (c, d) => { WinGadgetsHelper.HideOnScreenKeyboard(); createLessonPlanWidget = null; };
            dialogHolder.SetMainAreaChild(createLessonPlanWidget);
            TopGrid.Children.Add(dialogHolder);
            dialogHolder.Show();
        }

        /// <summary>
        /// Turns the current canvas into a new local board: clear the background brush and pages,
        /// add one empty page, save it under the board name, then reload it from that file. The
        /// save must come before ImportXAML, because the import reads the file just written.
        /// </summary>
        private void CreateLessonPlanWidget_LocalBoardCreatedEvent(object sender, BoardDetails e)
        {
            BackgroundMenu.ResetBrush();
            DeleteAllPages();
            AddNewPage("");

            // For a BoardName of "Lesson Plan" the path is the user's Personal (Documents) folder
            // followed by "\Lesson Plan.enb". The name is used as given, with no extension check.
            string savedFileName = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\" + e.BoardName + ".enb";
            BottomMenu.SaveAllPages(savedFileName);
            LoginToolbar.WhiteboardBtn.IsChecked = true;
            BottomMenu.Import(FileImporter.ImportXAML(savedFileName), GetFileType(savedFileName));
            TopMenuClassToolbar.LessonNameText.Text = e.BoardName;
            // The toolbar keeps both the path and the local flag, so later saves and ResetBoard
            // can tell a local board from an online one.
            TopMenuClassToolbar.LocalBoardPath = savedFileName;
            TopMenuClassToolbar.IsLocalBoard = true;
            HideonLocalBoard(true);
        }

        /// <summary>
        /// Local boards collapse the three online-only elements (maximize button, publish widget
        /// and BBB grid), and online boards show them again. The window-level IsLocalBoard flag is
        /// kept in step with this choice.
        /// </summary>
        private void HideonLocalBoard(bool isLocal)
        {
            if(isLocal)
            {
                BBBMaximizeMBtn.Visibility = Visibility.Collapsed;
                PublishWidget.Visibility = Visibility.Collapsed;
                BBBGrid.Visibility = Visibility.Collapsed;
                IsLocalBoard = true;
            }
            else
            {
                BBBMaximizeMBtn.Visibility = Visibility.Visible;
                PublishWidget.Visibility = Visibility.Visible;
                BBBGrid.Visibility = Visibility.Visible;
                IsLocalBoard = false;
            }
        }

        /// <summary>
        /// A board is treated as active when its name matches the lesson name shown in the top
        /// toolbar. Only that string comparison protects the open board from deletion.
        /// </summary>
        private void KLessonsInfo_DeleteLessonPlanEvent(object sender, BoardDetails content)
        {
            if(content.BoardName == TopMenuClassToolbar.LessonNameText.Text)
            {
                MessageBox.Show($"Can not delete active board {content.BoardName}.", "Delete board", MessageBoxButton.OK);
                return;
            }
            EmptyDialog dialogHolder = new EmptyDialog();
            KDeleteLessonPlan deleteLessonPlanWidget = new KDeleteLessonPlan(dialogHolder, content);
            deleteLessonPlanWidget.BoardDeletedEvent += DeleteLessonPlan_BoardDeletedEvent;
            dialogHolder.Closed += (c, d) => { deleteLessonPlanWidget = null; };
            dialogHolder.SetMainAreaChild(deleteLessonPlanWidget);
            TopGrid.Children.Add(dialogHolder);
            dialogHolder.Show();
        }

        /// <summary>
        /// On success the board list is reloaded from kLessonsInfo so the deleted board disappears.
        /// On failure only a message box is shown.
        /// </summary>
        private void DeleteLessonPlan_BoardDeletedEvent(object sender, bool boardDeleted)
        {
            if(boardDeleted)
            {
                kLessonsInfo.ShowWhiteBoards();
            }
            else
            {
                MessageBox.Show("Delete lesson Plan failed.", "Delete lesson Plan", MessageBoxButton.OK);
            }
        }
        #endregion Lesson Plan Functionality

        #region Mouse Pointer Live Room

        /// <summary>
        /// Any earlier timer is stopped before it is replaced, so only one timer sends positions,
        /// every 0.5 s. DispatcherTimer ticks on the UI thread, which lets the tick handler read
        /// Mouse.GetPosition.
        /// </summary>
        private void StartMousePointer()
        {
            mousePointerTimer?.Stop();
            mousePointerTimer = new DispatcherTimer();
            mousePointerTimer.Interval = TimeSpan.FromSeconds(0.5);
            mousePointerTimer.Tick += MousePointerToLiveRoom;
            mousePointerTimer.Start();
        }

        /// <summary>
        /// The loop runs backwards so that RemoveAt does not shift the indices of the children it
        /// has not checked yet. The remote cursor overlays and the userCursors collection are
        /// cleared together, then the sending timer stops.
        /// </summary>
        private void StopMousePointer()
        {
            for (int i = TopGrid.Children.Count - 1; i >= 0; i--)
                if (TopGrid.Children[i] is UserMousePointer) TopGrid.Children.RemoveAt(i);
            userCursors?.Clear();
            mousePointerTimer?.Stop();
        }

        /// <summary>
        /// Takes the cursor position relative to the main window and converts it with DispUtil from
        /// display units to device pixels. It is sent as JSON with the user's name and both
        /// coordinates as strings, once per timer tick.
        /// </summary>
        private void MousePointerToLiveRoom(object sender, EventArgs e)
        {
            var position = Mouse.GetPosition(Application.Current.MainWindow);
            var pixels = DispUtil.DisplayPixelsToDevicePixels(position.X, position.Y);
            MouserPointerBase b = new MouserPointerBase();
            b.Name = WelvitorAcademyViewModel.UserName[0];
            b.MouseX = pixels.Item1.ToString();
            b.MouseY = pixels.Item2.ToString();
            FlowMan.HandleLiveRoomCursorUpdateSend(Newtonsoft.Json.Linq.JObject.FromObject(b));
        }
        #endregion

        #region Create Lesson Plan Functionality

        /// <summary>
        /// HideonLocalBoard(false) runs last, so BBBGrid ends up visible even when SwitchToBoard
        /// collapsed it for an unpublished live board.
        /// </summary>
        private void CreateLessonPlan_BoardCreatedEvent(object sender, BoardDetails board)
        {
            WelvitorFlowViewModel.IsBoardOpened = true;

            SwitchToBoard(board.BoardName, board.IsPublic, board.IsOnline);
            kLessonsInfo.OpenBoard(board);
            HideonLocalBoard(false);
        }

        /// <summary>
        /// isPublished arrives as a string and goes through Convert.ToBoolean, which accepts
        /// "True"/"False" in any case and maps null to false. Any other text throws
        /// FormatException.
        /// </summary>
        private void SwitchToBoard(string boardName, string isPublished, bool isOnline)
        {
            IsLocalBoard = false;
            LoginToolbar.WhiteboardBtn.IsChecked = true;

            // An empty name keeps the lesson name and local flag already shown on the toolbar. The
            // publish and live state are still updated below.
            if (!string.IsNullOrEmpty(boardName))
            {
                TopMenuClassToolbar.LessonNameText.Text = boardName;
                TopMenuClassToolbar.IsLocalBoard = false;
            }
            PublishWidget.UpdateStatus(Convert.ToBoolean(isPublished));
            if (isOnline)
            {
                goLiveDropWidget.UpdateStatus(isOnline);
                // IsLiveEnabled is read after UpdateStatus, so the live panel opens only if the
                // widget reports live after taking the new status.
                if (goLiveDropWidget.IsLiveEnabled)
                {
                    InitLivePanel();
                    BBBGrid.Visibility = Convert.ToBoolean(isPublished)
                        ? Visibility.Visible
                        : Visibility.Collapsed;
                    ShowLiveSessionWindow(KGoLiveType.Welvitor);
                }
                else
                {
                    HideLiveSessionWindow();
                }
            }
            else
            {
                // Offline boards skip the live panel and open the collaboration window, using the
                // published flag.
                ShowCollaborationWindow(Convert.ToBoolean(isPublished));
            }
        }
        #endregion Create Lesson Plan Functionality

        #region Open document/image common helpers
        /// <summary>
        /// args carries the dropped file path and its detected type. The chooser dialog decides
        /// whether the file is imported as-is or opened through the office-file control.
        /// </summary>
        private void BottomMenu_ShowDocTypeChooser(object s, Tuple<string, FileTypes> args)
        {
            string path = args.Item1;
            FileTypes filetype = args.Item2;
            EmptyDialog dialogHolder = new EmptyDialog();
            var docImportTypeSelector = new KSelectDocImportType(dialogHolder);
            docImportTypeSelector.DocImportTypeEvent += (s1, args1) =>
            {
                DocImportType dociType = args1;
                // A choice other than the two handled types imports nothing, but the dialog still
                // closes.
                if (dociType == DocImportType.DocImportDefault)
                {
                    UpdateLiveBoardFromPath(path, filetype, IsLocalBoard);
                }
                else if (dociType == DocImportType.DocImportOfficeFile)
                {
                    OpenOfficeFileCtrl(path);
                }
                dialogHolder.Close();
            };
            dialogHolder.Closed += (sender, e) =>
            {
            };
            dialogHolder.SetMainAreaChild(docImportTypeSelector);
            TopGrid.Children.Add(dialogHolder);
            dialogHolder.Show();
        }

        internal void OpenOfficeFileCtrl(string filename)
        {
            // The office file is wrapped in an OfficeFileControl owned by this window and passed
            // to BottomMenu under the PDF file type.
            BottomMenu.Import(new OfficeFileControl(null, (Window)this, filename), FileTypes.PDF);
        }

        private void UpdateLiveBoardFromPath(string path, FileTypes filetype, bool isLocalBoard)
        {
            FileTypes type;
            // FileImporter detects the type itself and returns it through the out parameter, and
            // that returned type is what BottomMenu receives.
            object importedObj = FileImporter.Import(out type, path, DocImportType.ImportAsIs, this);
            BottomMenu.Import(importedObj, type);
        }
        #endregion Open document/image common helpers

        #region User login
        /// <summary>
        /// Showing the content panel stops cursor streaming, tells BottomMenu a lessons dialog is
        /// open and lists the files of the class currently selected in kClassesInfo. Hiding it only
        /// reverses the visibility and the BottomMenu flag.
        /// </summary>
        private void LoginToolbar_DisplayKContentInfoEvent(object sender, DisplayModel e)
        {
            if (e.IsDisplay)
            {
                StopMousePointer();
                KMyContentInfoGrid.Visibility = Visibility.Visible;
                BottomMenu.LessonsDlgDisplayedEvt(true);
                kMyContentInfo.ShowMyContentFiles(kClassesInfo.CurrentClass);
            }
            else
            {
                KMyContentInfoGrid.Visibility = Visibility.Collapsed;
                BottomMenu.LessonsDlgDisplayedEvt(false);
            }
        }
        public void UserStartupLoggedIn(bool loggedIn, WelvitorLoginRespModel welvitorLoginResp)
        {
            // Nothing happens unless the login succeeded and a response model is present.
            if (loggedIn && welvitorLoginResp != null)
            {
                // User was just logged in
                LoginToolbar.HandleUserLoggedIn(this, welvitorLoginResp);
            }
        }

        private void LoginToolbar_DisplayKLessonsInfoEvent(object sender, DisplayModel e)
        {
            // While a live session is running, the lessons panel is not opened directly. The user
            // must first confirm leaving the live session.
            if (goLiveDropWidget.IsLiveEnabled)
            {
                EmptyDialog dialogHolder = new EmptyDialog();
                dialogHolder.ShowCloseControl = false;
                KExitLessonPlan leaveLiveLessonPlan = new KExitLessonPlan(dialogHolder);
                leaveLiveLessonPlan.LiveExitedEvent += async(s, ea) =>
                {
                    // On confirmation the live mode recorded in TakeLiveType is turned off, and
                    // only then is the lessons panel shown or hidden. A TakeLiveType outside the
                    // three cases skips the shutdown but still opens the panel.
                    if(ea)
                    {
                        switch(TakeLiveType)
                        {
                        case KTakeLiveType.Welvitor:
                            HandleWelvitorGoLive(false);
                            break;
                        case KTakeLiveType.Other:
                            HandleOtherVCGoLive(false);
                            break;
                        case KTakeLiveType.Broadcast:
                            HandleBroadcastGoLive(false);
                            break;
                        }
                        HandleLessonsInfoShowEvent(e.IsDisplay);
                    }
                    else
                    {
                        // Declining leaves the session running and resets the login toolbar to its
                        // default state, so the lessons button does not stay selected.
                        LoginToolbar.ShowDefaultState();
                    }
                };
                dialogHolder.Closed += (c, d) =>
                {
                    leaveLiveLessonPlan = null;
                };
                dialogHolder.SetMainAreaChild(leaveLiveLessonPlan);
                TopGrid.Children.Add(dialogHolder);
                dialogHolder.Show();
            }
            else
            {
                HandleLessonsInfoShowEvent(e.IsDisplay);
            }
        }

        /// <summary>
        /// Same show/hide pattern as the content panel, but the list comes from
        /// kLessonsInfo.ShowWhiteBoards.
        /// </summary>
        private void HandleLessonsInfoShowEvent(bool show)
        {
            if (show)
            {
                StopMousePointer();
                KLessonInfoGrid.Visibility = Visibility.Visible;
                BottomMenu.LessonsDlgDisplayedEvt(true);
                kLessonsInfo.ShowWhiteBoards();
            }
            else
            {
                KLessonInfoGrid.Visibility = Visibility.Collapsed;
                BottomMenu.LessonsDlgDisplayedEvt(false);
            }
        }

        private void HandleAppExitDialog()
        {
            EmptyDialog dialogHolder = new EmptyDialog();
            // The close control is hidden, so the dialog ends only through the widget's own
            // choice.
            dialogHolder.ShowCloseControl = false;
            KExitApp exitApp = new KExitApp(dialogHolder);
            exitApp.LiveExitedEvent += async (s, ea) =>
            {
                // On confirmation any live broadcast is stopped before BottomMenu.ExitApp runs.
                // Declining does nothing more.
                if (ea)
                {
                    LiveBroadcastMgr?.Stop();
                    BottomMenu.ExitApp();
                }
            };
            dialogHolder.Closed += (sender, e) =>
            {
                exitApp = null;
            };
            dialogHolder.SetMainAreaChild(exitApp);
            TopGrid.Children.Add(dialogHolder);
            dialogHolder.Show();
        }

        private void MyContentInfo_PublishContentFileEvent(object sender, bool e)
        {
            if (e)
            {
                Console.WriteLine("Content file published");
                // After a successful publish the content list is reloaded for the current class so
                // the new state shows.
                kMyContentInfo.ShowMyContentFiles(kClassesInfo.CurrentClass);
            }
            else
                MessageBox.Show("Content file publish failed", "Publish Content", MessageBoxButton.OK);
        }

        private void MyContentInfo_DeleteContentFileEvent(object sender, bool e)
        {
            if (e)
            {
                // The refresh waits 5 seconds. The continuation runs on a thread-pool thread, so
                // Dispatcher.Invoke moves the list reload back to the UI thread, which owns the
                // controls.
                Task.Delay(5000).ContinueWith(t => 
                {
                    this.Dispatcher.Invoke(() => 
                    {
                        Console.WriteLine("Content file deleted");
                        kMyContentInfo.ShowMyContentFiles(kClassesInfo.CurrentClass);
                    });
                });
            }
            else
                MessageBox.Show("Content file delete failed", "Delete Content", MessageBoxButton.OK);
        }

        private void MyContentInfo_OpenContentFileEvent(object sender, Tuple<bool, string> e)
        {
            // Item1 reports whether the download succeeded and Item2 holds the local path of the
            // downloaded file. The window is sent to the desktop view before the path is passed to
            // Process.Start.
            if (e.Item1)
            {
                Console.WriteLine("Content file downloaded, open in external app");
                BottomMenu.ToDesktop();
                Process.Start(e.Item2);
            }
            else
            {
                Console.WriteLine("Content file open failed");
                MessageBox.Show("Content file open failed", "Open Content", MessageBoxButton.OK);
            }
        }

        private void MyContentInfo_NewContentFileEvent(object sender, bool e)
        {
            if (e)
            {
                // Same delayed, dispatcher-marshalled refresh as after a delete.
                Task.Delay(5000).ContinueWith(t =>
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        Console.WriteLine("Content file new file uploaded");
                        kMyContentInfo.ShowMyContentFiles(kClassesInfo.CurrentClass);
                    });
                });
            }
            else
                MessageBox.Show("Content file upload failed", "Upload Content", MessageBoxButton.OK);
        }

        /// <summary>
        /// A null item means the panel was closed without choosing a class, so the panel is only
        /// hidden.
        /// </summary>
        private void KClassesInfo_CloseClassInfoEvent(object sender, KClassItem e)
        {
            if (e == null)
            {
                LoginToolbar_DisplayKClassesInfoEvent(this, new DisplayModel() { IsDisplay = false });
            }
            else
            {
                // The chosen class is stored before the lessons view model receives it. Setting
                // LessonsBtn to false and then true forces a real change of IsChecked, so its
                // Checked handling runs even if the button was already checked.
                CurrentClassItem = e;
                LoginToolbar_DisplayKClassesInfoEvent(this, new DisplayModel() { IsDisplay = false });
                LoginToolbar.LessonsBtn.IsChecked = false;
                LoginToolbar.LessonsBtn.IsChecked = true;
                kLessonsInfo.ContentViewModel.WelvitorClassItem = CurrentClassItem;
                LoginToolbar.KExpandPickerTool.HandleExpandBar(true);
            }
        }

        /// <summary>
        /// Empty messages are ignored.
        /// </summary>
        public void NotificationRecvd(String notifMsg)
        {
            if (!string.IsNullOrEmpty(notifMsg))
            {
                // When the notifications panel is visible, the message goes straight into its list
                // and the toolbar flag ends false after passing through true. Otherwise the
                // message is not stored, and the flag ends true.
                if (kNotifications.IsVisible)
                {
                    LoginToolbar.NotificationActive = true;
                    LoginToolbar.NotificationActive = false;
                    kNotifications.KNotificationViewModel.AddNewNotification(notifMsg);
                }
                else
                {
                    LoginToolbar.NotificationActive = false;
                    LoginToolbar.NotificationActive = true;
                }
            }
        }

        private void KNotifications_CloseNotificationEvent(object sender, KNotificationItem e)
        {
            LoginToolbar.NotificationActive = false;
            LoginToolbar_DisplayKNotificationsEvent(this, new DisplayModel() { IsDisplay = false });
        }

        /// <summary>
        /// Opening the classes panel reloads the class list from the view model, shows its back
        /// button and stops cursor streaming. Closing it only collapses the grid.
        /// </summary>
        private void LoginToolbar_DisplayKClassesInfoEvent(object sender, DisplayModel e)
        {
            KClassesInfoGrid.Visibility = e.IsDisplay ? Visibility.Visible : Visibility.Collapsed;
            if (e.IsDisplay)
            {
                kClassesInfo.KClassViewModel.GetClassCollection();
                kClassesInfo.ShowBackButton();
                StopMousePointer();
            }
        }

        private void LoginToolbar_DisplayKNotificationsEvent(object sender, DisplayModel e)
        {
            KNotificationsGrid.Visibility = e.IsDisplay ? Visibility.Visible : Visibility.Collapsed; 
            if (e.IsDisplay)
                kNotifications.KNotificationViewModel.GetNotificationItems();
        }

        private void LoginToolbar_DisplayKStudentInfoEvent(object sender, DisplayModel e)
        {
            KStuentInfoGrid.Visibility = e.IsDisplay ? Visibility.Visible : Visibility.Collapsed;
            if (e.IsDisplay)
            {
                // The page address is built from the service base URL, the first class ID and the
                // access token passed as a query parameter. None of these parts is URL-encoded.
                var uriString = $"{UrlUtils.cysaRia_URL}" + "/webview/classFeed/full/" + WelvitorAcademyViewModel.ClassID[0] + $"?takeAttendance=true&token={WelvitorAcademyViewModel.AccessToken}";
                kStudentInfo.browser.Address = uriString;
                StopMousePointer();
            }
        }

        private void LoginToolbar_DisplayKInstituteInfoEvent(object sender, DisplayModel e)
        {
            KInstituteInfoGrid.Visibility = e.IsDisplay ? Visibility.Visible : Visibility.Collapsed;
            if (e.IsDisplay)
            {
                // Only userName and userRoles go through HttpUtility.UrlEncode. For example, a
                // name "A B" is sent as "A+B", while the IDs and tokens are appended as they are.
                var uriString = UrlUtils.welvitorCloud_URL +
                        "/cloudLogin?" + "welvitorId=" + WelvitorAcademyViewModel.UserWelvitorID[0] + "&userId=" + WelvitorAcademyViewModel.UserPID[0]
                        + "&instituteWelvitorId=" + WelvitorAcademyViewModel.InstitutionWelvitorID[0] + "&instituteId=" + WelvitorAcademyViewModel.InstitutePID[0]
                        + "&access_token=" + WelvitorAcademyViewModel.AccessToken
                        + "&userName=" + HttpUtility.UrlEncode(WelvitorAcademyViewModel.UserName[0])
                        + "&notificationToken=" + WelvitorAcademyViewModel.NotificationToken
                        + "&cbmsToken=" + WelvitorAcademyViewModel.CBMSToken
                        + "&userRoles=" + HttpUtility.UrlEncode(WelvitorAcademyViewModel.UserRoles[0]);


                kInstituteInfo.browser.Address = uriString;
                StopMousePointer();
            }
        }

        private void LoginToolbar_DisplayKTestsInfoEvent(object sender, DisplayModel e)
        {
            KTestsInfoGrid.Visibility = e.IsDisplay ? Visibility.Visible : Visibility.Collapsed;
            if (e.IsDisplay)
            {
                // The current class is given to the assignments view model before GetTests runs,
                // so the tests load for that class.
                kTestsInfo.AssignmentsViewModel.WelvitorClassItem = CurrentClassItem;
                kTestsInfo.AssignmentsViewModel.GetTests();
                StopMousePointer();
            }
        }

        private void LoginToolbar_DisplayKCalendarViewEvent(object sender, DisplayModel e)
        {
            KCalendarViewGrid.Visibility = e.IsDisplay ? Visibility.Visible : Visibility.Collapsed;
            if (e.IsDisplay)
            {
                KCalendarViewInfo.CalendarVM.GetWebSchedulerURL();
                StopMousePointer();
            }
        }

        /// <summary>
        /// Closes every open tool and gadget before acting on the user-info popup. CloseSubMenus
        /// uses the userInfoBtn stored by the previous call of this method.
        /// </summary>
        private void LoginToolbar_DisplayKUserInfoPopupEvent(object sender, WelvitorLoginRespModel userLoginModel)
        {
            CloseSubMenus();

            if (ExtrasToolbar.WebBrowser != null)
            {
                ExtrasToolbar.WebBrowser.CloseWebGadgets();
            }
            if(ExtrasToolbar.SWatch != null)
            {
                ExtrasToolbar.SWatch.Close();
            }
            if(ExtrasToolbar.MathCalc != null)
            {
                ExtrasToolbar.MathCalc.Close();
            }
            // Closing goes through a cast to ClosableVideo, so EyeSIGHT must be of that type here
            // or the cast throws.
            if(ExtrasToolbar.EyeSIGHT != null)
            {
                ((ClosableVideo)ExtrasToolbar.EyeSIGHT).Close();
            }
            if(ExtrasToolbar.PhetView != null)
            {
                ExtrasToolbar.PhetView.CloseWebGadgets();
            }
            // Called with null arguments to close the office control through the same path its own
            // close event uses.
            ExtrasToolbar_OfficeControlClosedEvent(null, null);
            if (sender != null)
            {
                // The sender is kept as the toggle button so later calls can uncheck it. The panel
                // opens only when that button is checked and a login model is present, and
                // collapses otherwise.
                userInfoBtn = sender as ToggleButton;
                if (userLoginModel != null && userInfoBtn != null && userInfoBtn.IsChecked.Value)
                {
                    KUserInfoGrid.Visibility = Visibility.Visible;
                    userLoginInfo.UpdateUserDetails(userLoginModel);
                }
                else
                    KUserInfoGrid.Visibility = Visibility.Collapsed;
            }

            StopMousePointer();
        }

        /// <summary>
        /// Closes the ruler, compass and protractor tools if open, hides the background selector
        /// and unchecks its button, then resets the extras picker, page index and picker
        /// visibility. The user-info grid is collapsed only when it is showing.
        /// </summary>
        private void CloseSubMenus()
        {
            if (MainToolbar.KFunctionPickerTool.RulerFunc != null)
            {
                MainToolbar.KFunctionPickerTool.RulerFunc.Close();
            }

            if (MainToolbar.KFunctionPickerTool.CompassFunc != null)
            {
                MainToolbar.KFunctionPickerTool.CompassFunc.Close();
            }

            if (MainToolbar.KFunctionPickerTool.ProtractorFunc != null)
            {
                MainToolbar.KFunctionPickerTool.ProtractorFunc.Close();
            }

            if (BackgroundMenu.BgSelectCanvas.Visibility == Visibility.Visible)
            {
                BackgroundMenu.BgSelectCanvas.Visibility = Visibility.Collapsed;
                BackgroundMenu.BackgroundBtn.IsChecked = false;
            }

            // IsExpanded is set to true immediately before ExpandOrCollapsePicker is called.
            ExtrasToolbar.IsExpanded = true;
            ExtrasToolbar.ExpandOrCollapsePicker();
            BottomMenu.PageIndexClose();
            // The background button is redrawn from the current canvas background, so it matches
            // what is on screen after the selector closes.
            BackgroundMenu.UpdateBtnBackground(QUATELORCanvas.ItemCanvas.BackgroundType);
            MainToolbar.MakeAllPickerInvisibleExcept(null);
            if (KUserInfoGrid.Visibility == Visibility.Visible)
            {
                KUserInfoGrid.Visibility = Visibility.Collapsed;
                // userInfoBtn is set only by the user-info popup handler, so reaching this line
                // requires that handler to have run with a ToggleButton sender.
                userInfoBtn.IsChecked = false;
            }
        }

        /// <summary>
        /// Logout: hides the account panels and signed-in toolbar buttons, shows the login button,
        /// returns to the whiteboard, clears the flow ID and raises the toolbar's logged-out event.
        /// </summary>
        private void UserLoginInfo_CloseUserInfoEvent(object sender, LogOutModel model)
        {
            KUserInfoGrid.Visibility = Visibility.Collapsed;
            KStuentInfoGrid.Visibility = Visibility.Collapsed;
            KInstituteInfoGrid.Visibility = Visibility.Collapsed;
            LoginToolbar.UserBtn.Visibility = Visibility.Collapsed;
            LoginToolbar.ClassesBtn.Visibility = Visibility.Collapsed;
            LoginToolbar.NotificationBtn.Visibility = Visibility.Collapsed;
            LoginToolbar.StudentsBtn.Visibility = Visibility.Collapsed;
            LoginToolbar.KTvBtn.Visibility = Visibility.Collapsed;
            LoginToolbar.TestsBtn.Visibility = Visibility.Collapsed;
            LoginToolbar.CalendarBtn.Visibility = Visibility.Collapsed;
            LoginToolbar.InstituteBtn.Visibility = Visibility.Collapsed;
            LoginToolbar.LoginBtn.Visibility = Visibility.Visible;
            LoginToolbar.WhiteboardBtn.IsChecked = true;
            FlowMan.FlowId = String.Empty;
            LoginToolbar.UserLoggedOutEvt?.Invoke(this, EventArgs.Empty);

            // The live window, publish widget and activity button are hidden inside
            // Dispatcher.Invoke.
            this.Dispatcher.Invoke(() =>
            {
                Console.WriteLine("User logged out hide widgets");
                HideLiveSessionWindow();
                PublishWidget.Visibility = Visibility.Collapsed;
                ExtrasToolbar.ActivityBtn.Visibility = Visibility.Collapsed;
            });
            // With logout-and-exit the app exit is requested. ResetBoard is still called after
            // ExitApp returns.
            if (model.IsLogoutAndExit)
            {
                BottomMenu.ExitApp();
            }
            ResetBoard();
        }

        /// <summary>
        /// Only online boards are reset. A local board stays open after logout.
        /// </summary>
        private void ResetBoard()
        {
            if (!TopMenuClassToolbar.IsLocalBoard)
            {
                // The flow session is ended before the board is replaced. The new local board is
                // always named "Lesson Plan", so it is saved as "Lesson Plan.enb" in the Personal
                // folder.
                FlowMan.HandlerUserLogout(); //Flow session terminated for local logout.
                BBBGrid.Visibility = Visibility.Collapsed;
                BackgroundMenu.ResetBrush();
                CreateLessonPlanWidget_LocalBoardCreatedEvent(null, new BoardDetails() { BoardName = "Lesson Plan" });
                RearrangeIcons(false);
            }
        }
        #endregion

        #region Exiting App
        /// <summary>
        /// Any live broadcast is stopped before the embedded browser runtime shuts down.
        /// </summary>
        internal void ExitingApp()
        {
            LiveBroadcastMgr?.Stop();
            DisposeChrome();
        }

        public void DisposeChrome()
        {
            // After Cef.Shutdown the CefSharp browser controls, such as the student and institute
            // panels, can no longer be used.
            Cef.Shutdown();
        }
        #endregion

        /// <summary>
        /// Does nothing while the bottom menu or its annotation toolbox is missing.
        /// </summary>
        public void HideAnnotationWindow()
        {
            if (BottomMenu != null && BottomMenu.Annotationtoolbox != null)
            {
                BottomMenu.Annotationtoolbox.Hide();
            }
        }

        public void ShowAnnotationWindow()
        {
            if (BottomMenu != null && BottomMenu.Annotationtoolbox != null)
            {
                BottomMenu.Annotationtoolbox.Show();
            }
        }

        #region TopNavigational bar

        private void MainToolbar_FileImportSelected(object sender, EventArgs e)
        {
            if (BottomMenu != null)
            {
                BottomMenu.MainToolbar_ImportBtnClicked(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The overlay is activated as soon as the selector is shown. The stamp is assigned only
        /// when the dialog closes, by reading the StampSelector placed in the dialog's main area.
        /// </summary>
        private void MainToolbar_StampSelected(object sender, EventArgs e)
        {
            EmptyDialog emptyDialog = new EmptyDialog();
            emptyDialog.Closed += (sender1, args) =>
            {
                StampSelector stampSelector = (sender1 as EmptyDialog).MainItem as StampSelector;
                StampOverlay.Stamp = stampSelector.SelectedStamp;
            };

            StampSelector checkboxselector = new StampSelector(emptyDialog);
            emptyDialog.SetMainAreaChild(checkboxselector);
            TopGrid.Children.Add(emptyDialog);
            emptyDialog.Show();

            StampOverlay.Activate();
        }

        private void MainToolbar_MathEqnToolSelected(object sender, EventArgs e)
        {
            // Open tools are closed first, and the internet check runs before any dialog is
            // created.
            CloseSubMenus();

            MixPanelTracking.Track("MathEqn Tool Clicked");
            if (!NetworkHelper.GetIsInternetAccessAvailable())
            {
                MessageBox.Show(LangSource.Get("NoInternet"), LangSource.Get("NoInternetCaption"), MessageBoxButton.OK);
                return;
            }
            // At most one math toolbox exists at a time. A second click while it is open does
            // nothing, and MathEqnToolboxdialogHolder_Closed clears the field so the next click
            // creates a new one.
            if (MathEqnToolbox == null)
            {
                EmptyDialog dialogHolder = new EmptyDialog();
                dialogHolder.Closed += MathEqnToolboxdialogHolder_Closed;
                MathEqnToolbox = new TextAndMathRecoToolbox(dialogHolder, this);
                dialogHolder.SetMainAreaChild(MathEqnToolbox);
                MathEqnToolbox.Dropped += Item_Dropped;
                MathEqnToolbox.FeatureLimitEvt += MainWindow_FeatureLimitEvt;
                TopGrid.Children.Add(dialogHolder);
                dialogHolder.Show();
            }
        }

        /// <summary>
        /// Closes the toolbox and clears the field when its dialog closes, which lets
        /// MainToolbar_MathEqnToolSelected open a new one later.
        /// </summary>
        private void MathEqnToolboxdialogHolder_Closed(object sender, EventArgs e)
        {
            if (MathEqnToolbox != null)
            {
                MathEqnToolbox.Close();
                MathEqnToolbox = null;
            }
        }

        /// <summary>
        /// Opens a dialog naming the limited feature whenever the math toolbox raises its
        /// feature-limit event.
        /// </summary>
        private void MainWindow_FeatureLimitEvt(object sender, string featurename)
        {
            EmptyDialog dialogHolder = new EmptyDialog();
            KFeatureLimitDlg featureLimitDlg = new KFeatureLimitDlg(dialogHolder, featurename);
            dialogHolder.Closed += (c, d) => { featureLimitDlg = null; };
            dialogHolder.SetMainAreaChild(featureLimitDlg);
            TopGrid.Children.Add(dialogHolder);
            dialogHolder.Show();
        }

        #endregion TopNavigational bar

        #region ShapeEditOverlay bar

        /// <summary>
        /// Each control-point move is recorded as a command in the undo history of the current
        /// canvas, so undo and redo apply only to the canvas where the edit happened.
        /// </summary>
        private void ShapeEditOverlay_ControlPointChanged(object sender, ControlPointChangedEventArgs args)
        {
            History[QUATELORCanvas.ItemCanvas].AddDone(new ControlPointChangedCommand(args.Target, args.Delta, args.PointIndex));
        }

        #endregion ShapeEditOverlay bar
    }
}
