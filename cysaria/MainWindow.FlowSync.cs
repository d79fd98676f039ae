/*
 * Handles MainWindow events from toolbars, menus and the FlowMan sync channel. Local actions
 * (background changes, page adds and removals, shape edits) are turned into JSON with
 * JObject.FromObject and sent through FlowMan.Broadcast. Incoming FlowMan events are applied by
 * finding the GroupCanvas on QUATELORCanvas whose Tag matches the element id.
 * LastPageBackgroundElement is shared state: it is set by BgChangedToServer and by the lesson
 * background loader, and read when a custom background is sent. LoadingGrid is shown around the
 * asynchronous work: opening local boards, loading students and creating online boards.
 */
namespace TELVAREN.QUATELOR.ScratchPad
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Drawing.Imaging;
    using System.Linq;
    using System.Printing;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    using TELVAREN.Utils.IO;
    using TELVAREN.Web.Flow.ApiModels;
    using TELVAREN.Web.Flow.ApiUtils;
    using TELVAREN.Web.Flow.ViewModels;
    using TELVAREN.WPF.Controls.Buttons;
    using TELVAREN.WPF.Controls.Composition;
    using TELVAREN.WPF.Controls.DropLayer;
    using TELVAREN.WPF.Controls.Helpers;
    using TELVAREN.WPF.Controls.IO;
    using TELVAREN.WPF.Controls.Images;
    using TELVAREN.WPF.Controls.JSONParser;
    using TELVAREN.WPF.Controls.Player;

    using DispUtil = TELVAREN.WPF.Controls.JSONParser.DispUtil;

    using System.Diagnostics;
    using System.IO;

    using Newtonsoft.Json.Linq;

    using TELVAREN.QUATELOR.ScratchPad.EventManager;
    using TELVAREN.QUATELOR.ScratchPad.Language;
    using TELVAREN.QUATELOR.ScratchPad.Toolbars;
    using TELVAREN.QUATELOR.ScratchPad.ViewModels;

    using UIElementProperties = TELVAREN.WPF.Controls.Composition.UIElementProperties;
    using TELVAREN.WPF.Controls.Dialogs;
    using MessageBox = System.Windows.MessageBox;
    using Brushes = System.Windows.Media.Brushes;
    using TELVAREN.QUATELOR.ScratchPad.IO;
    using System.Windows.Documents;

    public partial class MainWindow
    {
        private void BottomMenu_AddPageBgToServerEvent(object sender, PageBackgroundElements pageDetails)
        {
            // A custom background takes its URL and storage metadata from the last recorded
            // background, or empty values when none is recorded; other types are broadcast exactly
            // as received.
            if (pageDetails.BgDetails.Type == KBackgroundTypes.BG_CUSTOM.ToString())
            {
                pageDetails.BgDetails.Url = this.LastPageBackgroundElement != null ? this.LastPageBackgroundElement.BgDetails.Url : "";
                pageDetails.BgDetails.MetaData = this.LastPageBackgroundElement != null ? this.LastPageBackgroundElement.BgDetails.MetaData :new TELVAREN.Web.Flow.ApiModels.MetaData {Key = string.Empty, Bucket = string.Empty };
            }

            this.FlowMan.Broadcast(JObject.FromObject(pageDetails));
        }

        private void BackgroundMenu_SelectedBackgroundTypeEvent(object sender, KBackgroundTypes background)
        {
            this.QUATELORCanvas.ItemCanvas.BackgroundType = background;

            // BG_CUSTOM is applied to the canvas but not broadcast here; every other type is sent
            // at once with no upload response.
            if (background != KBackgroundTypes.BG_CUSTOM)
            {
                this.BgChangedToServer(background, null);
            }
        }

        /// <summary>
        /// Builds a "bg-changed" message for the current page, using the canvas Tag as the page id.
        /// URL and metadata stay empty unless bgResponse supplies them, and the metadata is copied
        /// only when it is not null. The message is then recorded as LastPageBackgroundElement for
        /// later custom-background sends.
        /// </summary>
        private void BgChangedToServer(KBackgroundTypes background, BgUploadMediaRespModel bgResponse)
        {
            PageBackgroundElements bgDetails = new PageBackgroundElements()
            {
                Type = "bg-changed",
            };
            
            PageBgDetails pageBgDetails = new PageBgDetails
            {
                Type = background.ToString(),
                PageId = this.QUATELORCanvas.ItemCanvas.Tag.ToString(),
                Url = "",
            };

            MetaData metadata = new MetaData { Bucket = "", Key = "" };
            if (bgResponse != null)
            {
                pageBgDetails.Url = bgResponse.imageUrl;

                if (bgResponse.metdata != null)
                {
                    metadata.Key = bgResponse.metdata.Key;
                    metadata.Bucket = bgResponse.metdata.Bucket;
                }
            }

            pageBgDetails.MetaData = metadata;

            bgDetails.BgDetails = pageBgDetails;

            this.FlowMan.Broadcast(JObject.FromObject(bgDetails));

            LastPageBackgroundElement = bgDetails;
        }

        private async void KLessonsInfo_AddPageBgEvent(object sender, BackgroundCollection pageBgColl)
        {
            // Reset first, so a collection with no custom page leaves the URL and metadata empty
            // instead of keeping a previous lesson's values.
            this.LastPageBackgroundElement = new PageBackgroundElements();
            this.LastPageBackgroundElement.BgDetails = new PageBgDetails();

            KBackgroundTypes selectedPgBgType = KBackgroundTypes.BG_DARK;
            // Pages are processed one after another because each brush lookup is awaited. The menu
            // ends up holding the brush and type of the last page whose lookup succeeded.
            if (pageBgColl != null && pageBgColl.BgPages.Count > 0)
            {
                foreach (PageBackground background in pageBgColl.BgPages)
                {
                    var pageBackgroundInfo = await this.BackgroundMenu.GetBackgroundBrush(background);
                    if (pageBackgroundInfo != null)
                    {
                        this.UpdatePageBackground(background, pageBackgroundInfo.Item1, pageBackgroundInfo.Item2);
                        this.BackgroundMenu.SelectedBrush = pageBackgroundInfo.Item1;
                        this.BackgroundMenu.LastSetBackgroundType = pageBackgroundInfo.Item2;

                        // The button shows the selected page's type; it stays BG_DARK if that page
                        // is absent or its lookup returned null.
                        if (background.pageId == pageBgColl.selectedPageId)
                        {
                            selectedPgBgType = pageBackgroundInfo.Item2;
                        }

                        // Each custom page overwrites the URL and metadata, so the last custom
                        // page in the collection wins.
                        if (this.BackgroundMenu.LastSetBackgroundType == KBackgroundTypes.BG_CUSTOM)
                        {
                            this.LastPageBackgroundElement.BgDetails.Url = background.bgUrl;
                            this.LastPageBackgroundElement.BgDetails.MetaData = background.metdata;
                        }
                    }
                }

                // Reached only for a non-empty collection; a null or empty collection leaves the
                // menu as it was.
                this.BackgroundMenu.UpdateBtnBackground(selectedPgBgType);
            }
        }

        /// <summary>
        /// An edit is sent as a removal of the parent GroupCanvas followed by a full add of its
        /// current state. Either message is skipped when the converter returns null.
        /// </summary>
        private void ShapeEditOverlay_ShapeEdited(object sender, DropLayerEventArgs args)
        {
            if (null != args.DroppedElement)
            {
                var JsonObject = ElementConverter.GetRemoveJSON(args.DroppedElement.Parent as GroupCanvas);
                if (null != JsonObject)
                {
                    BroadcastObject(JsonObject, null, false);
                }
                
                JsonObject = ElementConverter.GetJSON(args.DroppedElement.Parent as GroupCanvas);
                if (null != JsonObject)
                {
                    BroadcastObject(JsonObject, null, false);
                }
            }
        }

        private void KLessonsInfo_LocalBoardEvent(object sender, BoardDetails content)
        {
            // If a local board is open and the requested board has the same name and path, only
            // the whiteboard button is checked. Otherwise the user is asked to save: Yes saves and
            // then opens, No opens without saving, and Cancel does nothing.
            if (this.TopMenuClassToolbar.IsLocalBoard)
            {
                if (content.BoardName == this.TopMenuClassToolbar.LessonNameText.Text && 
                    this.TopMenuClassToolbar.LocalBoardPath == content.BoardId)
                {
                    this.LoginToolbar.WhiteboardBtn.IsChecked = true;
                    return;
                }

                MessageBoxResult messageBoxResult = MessageBox.Show(LangSource.Get("SaveBeforeSwitch"), LangSource.Get("SaveBeforeSwitchCaption"), MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (MessageBoxResult.Yes == messageBoxResult)
                {
                    if (string.IsNullOrEmpty(this.TopMenuClassToolbar.LocalBoardPath))
                    {
                        // A board that has never been saved goes to the Documents folder under the
                        // lesson name; a lesson named Algebra becomes ...\Algebra.enb.
                        var filePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\" + this.TopMenuClassToolbar.LessonNameText.Text + ".enb";
                        this.BottomMenu.SaveAllPages(filePath);
                    }
                    else
                    {
                        this.BottomMenu.SaveAllPages(this.TopMenuClassToolbar.LocalBoardPath);
                    }

                    OpenLocalBoard(content);
                }
                else if (messageBoxResult == MessageBoxResult.No)
                {
                    OpenLocalBoard(content);
                }
            }
            else
            {
                OpenLocalBoard(content);
            }
        }

        /// <summary>
        /// The loading grid is shown, and the 500 ms delay gives it a chance to render before the
        /// import runs on the UI thread through Dispatcher.Invoke. The grid is hidden only after
        /// the continuation, and with it the import, has finished.
        /// </summary>
        private async void OpenLocalBoard(BoardDetails content)
        {
            this.LoadingGrid.Visibility = System.Windows.Visibility.Visible;

            this.LoginToolbar.WhiteboardBtn.IsChecked = true;

            //to update the loading animation
            await Task.Delay(500).ContinueWith(t =>
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // Existing pages are cleared and one blank page with an empty id is added, so
                    // the import starts from a single fresh page.
                    this.DeleteAllPages();
                    this.AddNewPage("");
                    this.BottomMenu.Import(FileImporter.ImportXAML(content.BoardId), this.GetFileType(content.BoardId));
                    this.TopMenuClassToolbar.LessonNameText.Text = content.BoardName;
                    this.TopMenuClassToolbar.LocalBoardPath = content.BoardId;
                    this.TopMenuClassToolbar.IsLocalBoard = true;

                    this.HideonLocalBoard(true);
                }));
            });

            this.LoadingGrid.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Compares the extension case-sensitively: ".kwb" gives KWB and ".telvaren" gives
        /// XAML_BOARD. Any other extension, including a differently cased one, gives
        /// TELVAREN_ONLINE_BOARD.
        /// </summary>
        private FileTypes GetFileType(string fileName)
        {
            FileInfo fileInfo = new FileInfo(fileName);
            if (fileInfo.Extension == ".kwb")
            {
                return FileTypes.KWB;
            }
            else if(fileInfo.Extension == ".telvaren")
            {
                return FileTypes.XAML_BOARD;
            }
            else
            {
                return FileTypes.TELVAREN_ONLINE_BOARD;
            }
        }

        private void ExtrasToolbar_OfficeControlClosedEvent(object sender, EventArgs eventArgs)
        {
            if (null != this.officeFileControl)
            {
                this.officeFileControl.CloseWidget();
            }
        }

        private async void ExtrasToolbar_RandomStudentSelectEvent(object sender, EventArgs eventArgs)
        {
            var studentsCollection = await this.GetStudentsCollection();

            // A null result (no internet) and a list of fewer than two students both lead to the
            // message. The dialog is added to TopGrid before Show so that it has a parent.
            if (studentsCollection != null &&
                studentsCollection.Count >= 2)
            {
                var emptyDialog = new EmptyDialog();
                var studentSelector = new KRandomStudentSelector(emptyDialog, studentsCollection);

                emptyDialog.SetMainAreaChild(studentSelector);
                this.TopGrid.Children.Add(emptyDialog);

                emptyDialog.Show();
            }
            else
            {
                System.Windows.MessageBox.Show("There are no students to start random student selector.", "Random Student Selector", MessageBoxButton.OK);
            }
        }

        private async void ExtrasToolbar_GroupMakerEvent(object sender, EventArgs eventArgs)
        {
            var studentsCollection = await this.GetStudentsCollection();

            // Same flow as the random selector, with KGroupMaker as the dialog content and the
            // same two-student minimum.
            if (studentsCollection != null &&
                studentsCollection.Count >= 2)
            {
                var emptyDialog = new EmptyDialog();
                var groupMaker = new KGroupMaker(emptyDialog, studentsCollection);

                emptyDialog.SetMainAreaChild(groupMaker);
                this.TopGrid.Children.Add(emptyDialog);

                emptyDialog.Show();
            }
            else
            {
                System.Windows.MessageBox.Show("We need minimum of 2 students to start group maker.", "Group Maker", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Gets the list of peresently available students if available
        /// </summary>
        /// <returns></returns>
        public async Task<ObservableCollection<Student>> GetStudentsCollection()
        {
            // Returns null when there is no internet, after telling the user. Otherwise it returns
            // a collection that is empty if the request fails; the failure is only logged. The
            // request uses the first class id.
            ObservableCollection<Student> studentCollection = new ObservableCollection<Student>();

            if (!NetworkHelper.GetIsInternetAccessAvailable())
            {
                MessageBox.Show(LangSource.Get("NoInternet"), LangSource.Get("NoInternetCaption"), MessageBoxButton.OK);

                return null;
            }

            this.LoadingGrid.Visibility = System.Windows.Visibility.Visible;

            var studentRespModel = await WelvitorLoginViewModel.getUserStudents(WelvitorAcademyViewModel.AccessToken, WelvitorAcademyViewModel.ClassID[0]);
            if (studentRespModel.IsSuccessStatusCode)
            {
                foreach (WelvitorStudentRespModel studentModel in (studentRespModel.Content as WelvitorStudentResponse).listofstudents)
                {
                    Student currentStudent = new Student();
                    currentStudent.StudentRole = studentModel.role;
                    currentStudent.StudentId = studentModel._id;
                    currentStudent.StudentFirstName = studentModel.firstName;
                    currentStudent.StudentLastName = studentModel.lastName;
                    currentStudent.WelvitorId = studentModel.welvitorId;
                    currentStudent.ProfileUrl = studentModel.profile_url;

                    // A profile image is created only when a profile URL is present;
                    // RelativeOrAbsolute accepts either form of URL.
                    if (currentStudent.ImageSource == null &&
                        !string.IsNullOrEmpty(currentStudent.ProfileUrl))
                    {
                        currentStudent.ImageSource = new BitmapImage(new Uri(studentModel.profile_url, UriKind.RelativeOrAbsolute));
                        currentStudent.IsImageAvailable = true;
                    }

                    studentCollection.Add(currentStudent);
                }
            }
            else
            {
                log.Debug(string.Format("GetUserStudents: {0}", studentRespModel.Error));
            }

            this.LoadingGrid.Visibility = System.Windows.Visibility.Hidden;

            return studentCollection;
        }

        private void ExtrasToolbar_BrowserMinimzedEvent(object sender, EventArgs e)
        {
            // The restore button is visible only while the browser is minimized; the maximize
            // event hides it again.
            this.BrowserMaxBtn.Visibility = System.Windows.Visibility.Visible;
        }

        private void ExtrasToolbar_BrowserMaxinizeEvent(object sender, EventArgs e)
        {
            this.BrowserMaxBtn.Visibility = System.Windows.Visibility.Hidden;
        }

        private void BrowserMaxBtn_Click(object sender, RoutedEventArgs e)
        {
            this.ExtrasToolbar.WebBrowser.Visibility = System.Windows.Visibility.Visible;
        }

        private void BackgroundMenu_CloseSubMenuEvent(object sender, EventArgs e)
        {
            this.CloseSubMenus();
        }

        private void FlowMan_TextChangedEvent(object sender, SimpleText simpleTxt)
        {
            // Every group whose Tag string equals the element id is updated; there is no break, so
            // duplicates are all changed. An empty text keeps the current text.
            if (simpleTxt != null)
            {
                foreach (GroupCanvas gr in this.QUATELORCanvas.Items)
                {
                    if (gr.Tag != null && gr.Tag.ToString() == simpleTxt.ElementId.ToString())
                    {
                        var s = gr.Get(0) as TextBlock;
                        if (!string.IsNullOrEmpty(simpleTxt.Text))
                        {
                            s.Text = simpleTxt.Text;
                        }

                        // A size of 0 falls back to 16 device pixels. The font size is rounded,
                        // but the line height below uses the unrounded value times 1.5.
                        s.FontSize = Math.Round(simpleTxt.ElementSize == 0 ? DispUtil.DevicePixelsToDisplayPixelsText(Convert.ToDouble(16)) : DispUtil.DevicePixelsToDisplayPixelsText(Convert.ToDouble(simpleTxt.ElementSize)));
                        // Wrap, italic, underline and strikethrough are applied only when the flag
                        // is true; a false or missing flag leaves the current setting unchanged. A
                        // weight of 0 also keeps the current weight.
                        if (simpleTxt.WordWrap.HasValue)
                        {
                            if (simpleTxt.WordWrap.Value)
                            {
                                s.TextWrapping = TextWrapping.Wrap;
                            }
                        }

                        if (!string.IsNullOrEmpty(simpleTxt.FontStyle) &&
                            simpleTxt.FontStyle == "italic")
                        {
                            s.FontStyle = FontStyles.Italic;
                        }

                        if (simpleTxt.FontWeight != 0)
                        {
                            s.FontWeight = System.Windows.FontWeight.FromOpenTypeWeight(simpleTxt.FontWeight);
                        }

                        if (simpleTxt.FontUnderline.HasValue)
                        {
                            if (simpleTxt.FontUnderline.Value)
                            {
                                s.TextDecorations.Add(System.Windows.TextDecorations.Underline);
                            }
                        }

                        if (simpleTxt.Strikethrough.HasValue)
                        {
                            if (simpleTxt.Strikethrough.Value)
                            {
                                s.TextDecorations.Add(System.Windows.TextDecorations.Strikethrough);
                            }
                        }

                        var resizedVal = DispUtil.DevicePixelsToDisplayPixels(simpleTxt.ElementBounds.Width, simpleTxt.ElementBounds.Height);
                        s.Width = resizedVal.Item1;
                        s.Height = resizedVal.Item2;

                        // The base size is stored so that later scaling of this element multiplies
                        // from the new bounds.
                        UIElementProperties.SetBaseWidth(s, resizedVal.Item1);
                        UIElementProperties.SetBaseHeight(s, resizedVal.Item2);

                        s.LineHeight = ((simpleTxt.ElementSize == 0 ? DispUtil.DevicePixelsToDisplayPixelsText(Convert.ToDouble(16)) : DispUtil.DevicePixelsToDisplayPixelsText(Convert.ToDouble(simpleTxt.ElementSize))) * 1.5);
                    }
                }
            }
        }

        private void LoginToolbar_CreateAndOpenLessonPlanEvent(object sender, DisplayModel e)
        {
            // A board is created only for a non-empty first class id while My Files is checked.
            // Its name "KT" plus the current ticks differs for each call made at a different tick.
            if (!string.IsNullOrEmpty(WelvitorAcademyViewModel.ClassID[0]))
            {
                if (this.kLessonsInfo.myFilesBtn.IsChecked.Value)
                {
                    this.CreateAndOpenBoard("KT" + DateTime.Now.Ticks);
                }
            }
        }

        /// <summary>
        /// The request is filled from the first entry of each account array. On success, the
        /// returned flow id and name go directly to CreateLessonPlan_BoardCreatedEvent as a private
        /// offline board. A failure is only logged, and the loading grid is hidden either way.
        /// </summary>
        private async void CreateAndOpenBoard(string boardName)
        {
            this.LoadingGrid.Visibility = System.Windows.Visibility.Visible;

            AddWhiteBoardRequest addWhiteBoardRequest = new AddWhiteBoardRequest();
            addWhiteBoardRequest.class_id = WelvitorAcademyViewModel.ClassID[0];
            addWhiteBoardRequest.name = boardName;
            addWhiteBoardRequest.user_id = WelvitorAcademyViewModel.UserWelvitorID[0];
            addWhiteBoardRequest.user_name = WelvitorAcademyViewModel.UserName[0];
            addWhiteBoardRequest.instituteId = WelvitorAcademyViewModel.InstitutionWelvitorID[0];

            ExtendedAPIResponse extendRespModel = await WelvitorLoginViewModel.addWhiteBoard(
                                                          WelvitorAcademyViewModel.AccessToken, addWhiteBoardRequest);

            if (extendRespModel.IsSuccessStatusCode)
            {
                WelvitorAddWhiteBoardResponse data = extendRespModel.Content as WelvitorAddWhiteBoardResponse;
                if (data != null)
                {
                    WelvitorAddWhiteBoardRespModel arrayData = data.data;
                    if (arrayData != null)
                    {
                        this.CreateLessonPlan_BoardCreatedEvent(
                                        this, new BoardDetails
                                        {
                                            BoardId = arrayData.flow_id,
                                            BoardName = arrayData.name,
                                            IsPublic = "false",
                                            IsOnline = false
                                        });

                        log.Info("KCreateLessonPlan: White board created successfully!!!");
                    }
                }
            }
            else
            {
                log.Error("MainWindow::CreateAndOpenBoard: Error while processing your request!!!");
            }

            this.LoadingGrid.Visibility = System.Windows.Visibility.Hidden;
        }

        private void MainToolbar_CloseSubMenuEvent(object sender, EventArgs e)
        {
            this.CloseSubMenus();
        }

        private void ShapeOverlay_CloseSubMenuEvent(object sender, EventArgs e)
        {
            this.CloseSubMenus();
        }

        /// <summary>
        /// Unlike the other close handlers, this one only hides the main toolbar pickers and does
        /// not call CloseSubMenus.
        /// </summary>
        private void ToolMan_CloseSubMenuEvent(object sender, EventArgs e)
        {
            this.MainToolbar.MakeAllPickerInvisibleExcept(null);
        }

        private void TextOverlay_CloseSubMenuEvent(object sender, EventArgs e)
        {
            this.CloseSubMenus();
        }

        private void InkReco_CloseSubMenuEvent(object sender, EventArgs e)
        {
            this.CloseSubMenus();
        }

        private void KEraserSizePickerTool_CloseSubMenuEvent(object sender, EventArgs e)
        {
            this.CloseSubMenus();
        }

        private void Eraser_CloseSubMenuEvent(object sender, EventArgs e)
        {
            this.CloseSubMenus();
        }

        private void InkOverlay_CloseSubMenuEvent(object sender, EventArgs e)
        {
            this.CloseSubMenus();
            // Closing from the ink overlay also unchecks the background button.
            this.BackgroundMenu.BackgroundBtn.IsChecked = false;
        }

        private void UserLoginInfo_DesktopMode(object sender, EventArgs e)
        {
            this.BottomMenu.ToDesktop();
        }

        private void ShowOrHideLoadingAnimation(object sender, LoadingModel e)
        {
            // Collapsed removes the grid from layout; the other handlers here use Hidden, which
            // keeps its space.
            this.LoadingGrid.Visibility = e.IsLoading ? Visibility.Visible : Visibility.Collapsed;
        }

        private void FlowMan_MediaChangedEvent(object sender, MediaChangedElementsEventArgs args)
        {
            // Tag.Equals compares objects, so a match needs a Tag of the same type and value as
            // ElementId. The first child's type then decides how the new S3 URL is loaded.
            MediaChangedElements mediaChangedElement = args.ModifiedElement;
            int lE = this.QUATELORCanvas.Items.Count;

            for (int i = 0; i < lE; i++)
            {
                GroupCanvas box = this.QUATELORCanvas.Items[i] as GroupCanvas;
                if (box.Tag != null)
                {
                    if (box.Tag.Equals(mediaChangedElement.ElementId))
                    {
                        var fE = box.Get(0);
                        if (fE is NRectImage)
                        {
                            (((box.Get(0) as NRectImage)) as System.Windows.Controls.Image).Source = new BitmapImage(new Uri(mediaChangedElement.S3Url, UriKind.RelativeOrAbsolute));
                            (box.Get(0) as NRectImage).SrcPath = mediaChangedElement.S3Url;
                            (box.Get(0) as NRectImage).GetFileAsync(mediaChangedElement.S3Url);
                        }
                        else if (fE is HttpsVideo)
                        {
                            (box.Get(0) as HttpsVideo).SetMedia(mediaChangedElement.S3Url);
                            (box.Get(0) as HttpsVideo).ScreenCaptured += this.HttpsVideo_ScreenCaptured;
                        }
                        else if (fE is OfficeViewer)
                        {
                            (box.Get(0) as OfficeViewer).LoadDocument(new Uri(mediaChangedElement.S3Url), mediaChangedElement.FileType);
                        }
                        else if (fE is PDFViewer)
                        {
                            (box.Get(0) as PDFViewer).LoadDocument(mediaChangedElement.S3Url);
                        }
                    }
                }
            }
        }

        void HttpsVideo_ScreenCaptured(object sender, DropLayerEventArgs args)
        {
            // A frame captured from a video is handled exactly like an item dropped on the canvas.
            this.Item_Dropped(this, args);
        }

        private void FlowMan_PageManipulationEvent(object sender, PageChangedElementsEventArgs modifiedElement)
        {
            // Only "page-select" and "page-delete" are handled; other page types are ignored.
            if (modifiedElement.PageElement.Type.Equals("page-select"))
            {
                this.Content_PageSelected(this, modifiedElement.PageElement.PageId);
            }
            else if (modifiedElement.PageElement.Type.Equals("page-delete"))
            {
                this.BottomMenu.RemovePage(modifiedElement.PageElement.PageId);
            }
        }

        private void FlowMan_AddPageEvent(object sender, PageAddingElementsEventArgs modifedElement)
        {
            // Pages that already exist are ignored, so a repeated add has no effect. An Index
            // equal to the last position appends; otherwise the page goes in at Index - 1. With 5
            // pages, Index 4 appends and Index 2 calls AddPageInBetween(1, id).
            if (!this.BottomMenu.IsPageExists(modifedElement.PageElement.PageId))
            {
                int pageCount = modifedElement.PageElement.PageCollection.Count() - 1;
                if (pageCount == Convert.ToInt32(modifedElement.PageElement.Index))
                {
                    this.AddNewPage(modifedElement.PageElement.PageId);
                }
                else
                {
                    this.BottomMenu.AddPageInBetween(Convert.ToInt32(modifedElement.PageElement.Index) - 1,
                        modifedElement.PageElement.PageId);
                }
            }
        }

        private void BottomMenu_AddPageToServerEvent(object sender, PageAddingElements e)
        {
            this.FlowMan.Broadcast(JObject.FromObject(e));
        }

        private void BottomMenu_PageManipulationToServerEvent(object sender, PageManipulationElements e)
        {
            this.FlowMan.Broadcast(JObject.FromObject(e));
        }

        private void FlowMan_ItemRemoved(object sender, ItemRemoveElementsEventArgs removedElements)
        {
            ItemRemoveElements e = removedElements.RemoveElement;
            // canBroadcast is false because this removal came from FlowMan and should not be sent
            // back out.
            this.RemoveAndBroadCast(e.ElementId, false);
        }

        private void RemoveAndBroadCast(string elementId, bool canBroadcast)
        {
            foreach (GroupCanvas itemOuter in this.QUATELORCanvas.Items)
            {
                if (itemOuter.Tag != null && itemOuter.Tag.ToString() == elementId)
                {
                    this.QUATELORCanvas.Remove(itemOuter, canBroadcast);
                    // The loop ends right after the removal, so enumeration does not continue over
                    // the changed collection; only the first match is removed.
                    break;
                }
            }
        }

        private void FlowMan_ElementsModifed(object sender, ManipulationElementsEventArgs manipulationElements)
        {
            ManipulationElements manipulationElement = manipulationElements.ModiedElements;

            // ElementIds, ElementBounds, ElementAngles and ElementScales are read in parallel by
            // index; each id updates its first matching group only.
            for (int i = 0; i < manipulationElement.ElementIds.Length; i++)
            {
                foreach (GroupCanvas itemOuter in this.QUATELORCanvas.Items)
                {
                    if (itemOuter.Tag != null && itemOuter.Tag.ToString() == manipulationElement.ElementIds[i])
                    {
                        this.PerformManipulation(itemOuter,
                                            manipulationElement.ElementBounds[i].X,
                                            manipulationElement.ElementBounds[i].Y,
                                            manipulationElement.ElementAngles[i],
                                            manipulationElement.ElementScales[i].X,
                                            manipulationElement.ElementScales[i].Y);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The target position is converted to display pixels, and the offset is that position
        /// minus the BaseRect origin; a display X of 120 with BaseRect.X 100 moves the group by 20.
        /// An unchanged angle with unit scale is a plain move. Otherwise rotation and scaling are
        /// applied, and the offset is used only by the scaling step.
        /// </summary>
        private void PerformManipulation(GroupCanvas groupCanvas, double boundX, double boundY, double angle, double scaleX, double scaleY)
        {
            System.Tuple<double, double> dispVal = DispUtil.DevicePixelsToDisplayPixels(boundX, boundY);

            NRect contBounds = groupCanvas.BaseRect;
            Point contentBoundsPoint = new Point(contBounds.X, contBounds.Y);

            double bAngle = UIElementProperties.GetBaseAngle(groupCanvas.Get(0));

            if (Convert.ToDouble(angle) == bAngle && scaleX == 1 && scaleY == 1)
            {
                Console.WriteLine("====Move====");
                TransformHelper.Transform(groupCanvas, dispVal.Item1 - contentBoundsPoint.X, dispVal.Item2 - contentBoundsPoint.Y);
            }
            else
            {
                if (Convert.ToDouble(angle) != bAngle)
                {
                    Console.WriteLine("====Rotate====");
                    this.PerformRotation(groupCanvas, Convert.ToDouble(angle));
                }
                if (scaleX != 1 || scaleY != 1)
                {
                    Console.WriteLine("====Scale====");
                    this.PerformScaling(groupCanvas, dispVal.Item1 - contentBoundsPoint.X, dispVal.Item2 - contentBoundsPoint.Y, scaleX, scaleY);
                }
            }
        }

        /// <summary>
        /// The factor is measured against BaseRect: a base width of 200 with scaleX 1.5 gives 300,
        /// and a BaseRect width of 250 gives sX = 1.2. The factor is stored as the child's base
        /// scale and applied around BaseCenterPosition.
        /// </summary>
        private void PerformScaling(GroupCanvas groupCanvas, double xPos, double yPos, double scaleX, double scaleY)
        {
            double width = UIElementProperties.GetBaseWidth(groupCanvas.Get(0)) * scaleX;
            double height = UIElementProperties.GetBaseHeight(groupCanvas.Get(0)) * scaleY;

            double bWidth = groupCanvas.BaseRect.Width;
            double bHeight = groupCanvas.BaseRect.Height;

            double sX = width / bWidth;
            double sY = height / bHeight;

            UIElementProperties.SetBaseScaleX(groupCanvas.Get(0), sX);
            UIElementProperties.SetBaseScaleY(groupCanvas.Get(0), sY);

            TransformHelper.TransformGroup(groupCanvas, xPos, yPos, 0, sX, sY, groupCanvas.BaseCenterPosition);
        }

        /// <summary>
        /// The current base angle is reversed before the incoming angle is applied, both around
        /// BaseCenterPosition. The new angle is then stored as the base that later manipulations
        /// compare against; with a base of 30 and an incoming 45, -30 is applied, then 45.
        /// </summary>
        private void PerformRotation(GroupCanvas groupCanvas, double angle)
        {
            double bAngle = UIElementProperties.GetBaseAngle(groupCanvas.Get(0));

            Console.WriteLine("Base angle:{0}", bAngle);

            if (bAngle != 0)
            {
                TransformHelper.TransformGroup(groupCanvas, 0, 0, -bAngle, 1, 1, groupCanvas.BaseCenterPosition);
            }

            TransformHelper.TransformGroup(groupCanvas, 0, 0, Convert.ToDouble(angle), 1, 1, groupCanvas.BaseCenterPosition);

            UIElementProperties.SetBaseAngle(groupCanvas.Get(0), Convert.ToDouble(angle));
        }

        private void KLessonsInfo_PerformLoginEvent(object sender, EventArgs e)
        {
            this.LoginToolbar.ShowLoginWnd();
        }

        private void KLessonsInfo_CreateLessonPlanEvent(object sender, bool isLocal)
        {
            // An online lesson plan needs a loaded class. A local one, while a local board is
            // open, goes through the same save prompt as switching boards; Cancel stops without
            // opening the dialog.
            if (!this.kLessonsInfo.ContentViewModel.IsClassLoaded && !isLocal)
            {
                MessageBox.Show(LangSource.Get("LoginDesc"), LangSource.Get("LoginCaption"), MessageBoxButton.OK);

                return;
            }

            if (isLocal && this.TopMenuClassToolbar.IsLocalBoard)
            {
                MessageBoxResult messageBoxResult = MessageBox.Show(LangSource.Get("SaveBeforeSwitch"), LangSource.Get("SaveBeforeSwitchCaption"), MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (MessageBoxResult.Yes == messageBoxResult)
                {
                    if (string.IsNullOrEmpty(this.TopMenuClassToolbar.LocalBoardPath))
                    {
                        var filePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\" + this.TopMenuClassToolbar.LessonNameText.Text + ".enb";
                        this.BottomMenu.SaveAllPages(filePath);
                    }
                    else
                    {
                        this.BottomMenu.SaveAllPages(this.TopMenuClassToolbar.LocalBoardPath);
                    }

                    this.OpenCreateLessonPlanDialog(isLocal);
                }
                else if (messageBoxResult == MessageBoxResult.No)
                {
                    this.OpenCreateLessonPlanDialog(isLocal);
                }
            }
            else
            {
                this.OpenCreateLessonPlanDialog(isLocal);
            }
        }
    }
}
