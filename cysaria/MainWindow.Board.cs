/*
 * Board-level part of the main window. It forwards tool, page and background calls to ToolMan,
 * MenuMan and BottomMenu, and sends element changes to collaborators as JSON through FlowMan. Undo
 * and redo become add or remove broadcasts, and media is uploaded to the server; the storage-limit
 * and upload-error results reported to BroadcastObject remove the element again. Widget Loaded
 * handlers attach click and event handlers, and RearrangeIcons switches the toolbar between a
 * compact live layout and the full one. Remote users' cursors are kept as UserMousePointer
 * children of TopGrid and tracked by user id in userCursors.
 */
using TELVAREN.QUATELOR.ScratchPad.Composition.EventArguments;
using TELVAREN.QUATELOR.ScratchPad.IO;
using TELVAREN.Web.Flow.ApiModels;
using TELVAREN.Web.Flow.ViewModels;
using TELVAREN.WPF.Controls;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.WPF.Controls.Dialogs;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Images;
using TELVAREN.WPF.Controls.JSONParser;
using log4net;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace TELVAREN.QUATELOR.ScratchPad
{
    public partial class MainWindow : Window, IDisposable
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(MainWindow));
        public static bool OnlineRegistration = true;
        public static bool IsNameBinding = true;

        /// <summary>
        /// Checks membership first, so passing an element that is not in TopGrid does nothing.
        /// </summary>
        public void RemoveFromTopGrid(FrameworkElement e)
        {
            if (TopGridContains(e)) TopGrid.Children.Remove(e);
        }

        public bool TopGridContains(FrameworkElement e)
        {
            return TopGrid.Children.Contains(e);
        }

        /// <summary>
        /// These three calls pass straight through to ToolMan with no extra logic.
        /// </summary>
        public void TriggerSelectButton() => ToolMan.TriggerSelectButton();

        public void HandleTransform(ItemTransformedEventArgs args) => ToolMan.HandleTransform(args);

        public void InvalidateItems(FrameworkElement item) => ToolMan.InvalidateItems(item);

        #region panel面板操作
        /// <summary>
        /// 取得現面板的數量.
        /// </summary>
        public int PanelCount => BottomMenu.CanvasStack.Children.Count;

        public System.Windows.Controls.Panel GetPanel(int index) => BottomMenu.GetPanel(index);

        public void BottomMenu_ScreenShotDropped(object sender, TELVAREN.WPF.Controls.DropLayer.DropLayerEventArgs args) => MenuMan.BottomMenu_ScreenShotDropped(sender, args);

        /// <summary>
        /// Returns whatever BottomMenu.AddNewPage returns; the default empty identifier is passed
        /// through unchanged.
        /// </summary>
        public int AddNewPage(string pageIdentifier = "") => BottomMenu.AddNewPage(pageIdentifier);

        /// <summary>
        /// Sends one local page to the server with three BottomMenu calls on the same index, in
        /// this order: add the page, switch to it, then add its background.
        /// </summary>
        public void HandlePageToServer(int index)
        {
            BottomMenu.AddPageToServer(index);
            BottomMenu.SwitchPageToServer(index);
            BottomMenu.AddPageBackgroundToServer(index);
        }

        public void UpdatePageBackground(PageBackground pageBackground, Brush brush, KBackgroundTypes kBackground) => BottomMenu.SetPageBackground(pageBackground, brush, kBackground);

        public void DeleteAllPages() => BottomMenu.DeleteAllPage();
        #endregion

        #region 畫面撤消處理
        /// <summary>
        /// 通知伺服器最後一個動作
        /// </summary>
        public void BroadcastUndo(FrameworkElement fel, bool isUndo, bool isAdded)
        {
            // Undoing an add or redoing a removal must make the element vanish for other users, so
            // those two cases send remove JSON; undoing a removal or redoing an add sends the
            // element again. Example: isUndo true and isAdded false fall to the add branch.
            if ((isUndo && isAdded) || (!isUndo && !isAdded))
            {
                Console.WriteLine("send remove broadcast");
                // fel is cast with as, so anything that is not a GroupCanvas arrives as null;
                // whenever the converter returns null, nothing is broadcast.
                JObject json = ElementConverter.GetRemoveJSON(fel as GroupCanvas);

                if (json != null)
                    BroadcastObject(json);
            }
            else
            {
                Console.WriteLine("send add broadcast");
                JObject json = ElementConverter.GetJSON(fel as GroupCanvas, 0);

                if (json != null)
                    BroadcastObject(json);
            }
        }

        /// <summary>
        /// Does nothing unless logged in. Broadcasts the image's parent GroupCanvas as JSON first,
        /// then reuses ids from the same JObject for MediaUploader.UploadFile. The result only
        /// drives logging: success logs Success, an errorMsg of "failed" logs UploadError, and any
        /// other error logs StorageExceed; nothing is removed or shown to the user.
        /// </summary>
        public async Task UploadImportedImage(NRectImage image)
        {
            if (!LoggedIn) return;

            try
            {
                JObject json = ElementConverter.GetJSON(image.Parent as GroupCanvas, 0);

                FlowMan.Broadcast(json);
                System.IO.Path.GetFileName(image.SrcPath);

                // Added after the broadcast call and then read back as the last upload argument.
                json["instituteWelvitorId"] = FlowMan.InstituteWelvitorId;

                // JObject.Property returns null for a missing name, so an absent id throws here
                // and is caught and logged below instead of being uploaded.
                CloudUploadMediaResponse res = await MediaUploader.UploadFile("image",
                    image.SrcPath,
                    (string)json.Property("creatorId").Value,
                    (string)json.Property("classId").Value,
                    (string)json.Property("flowId").Value,
                    (string)json.Property("elementId").Value,
                    (string)json.Property("pageId").Value,
                    (string)json.Property("instituteWelvitorId").Value
                );
                if (res.success)
                {
                    Console.WriteLine("Success:" + eMediaUploadResult.Success.ToString());
                    log.Debug(eMediaUploadResult.Success);
                }
                else if (res.errorMsg.Equals("failed"))
                {
                    Console.WriteLine("Failed:" + eMediaUploadResult.UploadError.ToString());
                    log.Debug(eMediaUploadResult.UploadError);
                }
                else
                {
                    Console.WriteLine("Failed:" + eMediaUploadResult.StorageExceed.ToString());
                    log.Debug(eMediaUploadResult.StorageExceed);
                }
            }
            catch (Exception exception)
            {
                log.Debug(exception.Message);
                log.Debug(exception.StackTrace);
            }
        }
        #endregion

        #region FlowManager操作
        /// <summary>
        /// Always broadcasts; only when uploadable is true does it also hand fel and the JSON to
        /// FlowMan.UploadToServer, whose result callback decides whether the element stays.
        /// </summary>
        public void BroadcastObject(JObject jObject, FrameworkElement fel = null, bool uploadable = false)
        {
            FlowMan.Broadcast(jObject);

            if (uploadable)
            {
                FlowMan.UploadToServer(fel, jObject, new EventHandler<eMediaUploadResult>((s, e) =>
                {
                    switch (e)
                    {
                        // NotRequired and Success only log; both failure cases below end by
                        // removing the element by its elementId and broadcasting that removal.
                        case eMediaUploadResult.NotRequired:
                            Console.WriteLine("Upload not required");
                            break;
                        case eMediaUploadResult.Success:
                            Console.WriteLine("Upload ok");
                            break;
                        case eMediaUploadResult.StorageExceed:
                            Console.WriteLine("Upload limit reached");
                            EmptyDialog dialogHolder = new EmptyDialog();
                            KStorageLimitDlg dlg = new KStorageLimitDlg(dialogHolder);
                            // Subscribed before Show, so the removal runs whenever the
                            // storage-limit dialog is closed and the element stays in place while
                            // the dialog is open.
                            dialogHolder.Closed += (c, d) =>
                            {
                                RemoveAndBroadCast((string)jObject.Property("elementId").Value, true);
                            };
                            dialogHolder.SetMainAreaChild(dlg);
                            TopGrid.Children.Add(dialogHolder);
                            dialogHolder.Show();
                            break;
                        case eMediaUploadResult.UploadError:
                            Console.WriteLine("Upload error");
                            // MessageBox.Show is modal, so the removal on the next line happens
                            // only after the user dismisses the message.
                            MessageBox.Show("Upload failed.", "Media upload", MessageBoxButton.OK);
                            RemoveAndBroadCast((string)jObject.Property("elementId").Value, true);
                            break;
                    }
                }));
            }
        }
        #endregion

        #region IDisposable Interface
        /// <summary>
        /// 释放所有未托管的资源。
        /// </summary>
        public void Dispose()
        {
            // Disposes only the History values that implement IDisposable; other values are left
            // alone. Video saving is stopped afterwards.
            foreach (object worker in History.Values)
            {
                if (worker is IDisposable)
                    (worker as IDisposable).Dispose();
            }

            RecordMenu.HandleStopVideoSave(false);
        }
        #endregion

        #region 事件回调
        /// <summary>
        /// Passes the canvas and FlowTransform to the trash control and routes its deletions to
        /// ToolMan. Measuring with infinite size lets it compute its desired size without layout
        /// constraints.
        /// </summary>
        private void trash_Loaded(object sender, RoutedEventArgs e)
        {
            trash.Loaded(QUATELORCanvas, FlowTransform);
            trash.ItemDeleted += ToolMan.Controls_ItemDeleted;
            trash.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        }

        /// <summary>
        /// The four widget Loaded handlers share one pattern: call
        /// TransformHelper.Transform(widget, 0, 5) and attach Click, plus any initialization or
        /// events specific to the widget.
        /// </summary>
        private void GoLiveWidget_Loaded(object sender, RoutedEventArgs e)
        {
            TransformHelper.Transform(goLiveDropWidget, 0, 5);
            goLiveDropWidget.Click += GoLiveWidget_Clicked;
        }

        private void calraroWidget_Loaded(object sender, RoutedEventArgs e)
        {
            calraRoWidget.IntializCALRAROWidget(QUATELORCanvas, null);
            TransformHelper.Transform(calraRoWidget, 0, 5);
            calraRoWidget.Click += ksarwidget_Clicked;
            calraRoWidget.ImageResultDropped += ksarwidget_ImageResultDropped;
            calraRoWidget.ImageSearchStarted += ksarwidget_ImageSearchStarted;
        }

        private void ShareWidget_Loaded(object sender, RoutedEventArgs e)
        {
            ShareWidget.InitializeWidget();
            TransformHelper.Transform(ShareWidget, 0, 5);
            ShareWidget.Click += ShareWidget_Clicked;
        }

        private void PublishWidget_Loaded(object sender, RoutedEventArgs e)
        {
            TransformHelper.Transform(PublishWidget, 0, 5);
            PublishWidget.Click += PublishWidget_Clicked;

            // The null check short-circuits before FlowId is read. Only a flow with a non-empty
            // FlowId marks the widget as published and shows BBBGrid; otherwise both are left as
            // they were.
            if (FlowMan != null && !string.IsNullOrEmpty(FlowMan.FlowId))
            {
                PublishWidget.UpdateStatus(true);
                BBBGrid.Visibility = Visibility.Visible;
            }
        }

        private void UpdateBackgroundMenu()
        {
            BackgroundMenu.UpdateBtnBackground(QUATELORCanvas.ItemCanvas.BackgroundType);
        }

        private void Window_PreviewDrop(object sender, DragEventArgs e)
        {
            // Drops whose source is the text editing toolbox are ignored here.
            if (!(e.Source is Widgets.Controls.TextEditingToolbox))
            {
                // Stored in a field before ParserData runs, because DropParser_Dropped reads
                // droppedPosition rather than receiving it as an argument.
                droppedPosition = e.GetPosition(this);
                DropLayer.DragDropParser parser = new DropLayer.DragDropParser(e.Data);
                parser.Dropped += DropParser_Dropped;
                parser.ParserData();
            }
        }

        /// <summary>
        /// A null element from the parser is ignored; otherwise it goes to Item_Dropped as a
        /// drop-layer event at the position saved in Window_PreviewDrop.
        /// </summary>
        private void DropParser_Dropped(object sender, FrameworkElement element)
        {
            if (element != null)
                Item_Dropped(this, new TELVAREN.WPF.Controls.DropLayer.DropLayerEventArgs(element) { DropPosition = droppedPosition });
        }

        /// <summary>
        /// Hides the maximize button and lets goLivePanel show the BBB panel.
        /// </summary>
        private void BBBMaximizeMBtn_Click(object sender, RoutedEventArgs e)
        {
            BBBMaximizeMBtn.Visibility = Visibility.Collapsed;
            goLivePanel.ShowBBBPanel();
        }

        /// <summary>
        /// Resets to the select tool, then picks the compact layout only when both isLive and
        /// isPubished are true. Every property the compact branch sets is also set by the other
        /// branch, so each call fully restores its layout. Going live shrinks MainToolbar from 562
        /// to 380 and hides four tool buttons. It also moves the picker left margins: pen from -340
        /// to -160, eraser from -10 to -50, text from 220 to 50 and shape from 50 to 0. The
        /// undo/redo right margin goes from 110 to 10 and the page counter's from 10 to 60.
        /// </summary>
        private void RearrangeIcons(bool isLive)
        {
            TriggerSelectButton();

            if (isLive && isPubished)
            {
                BackgroundGrid.Visibility = Visibility.Collapsed;
                TrashGrid.Visibility = Visibility.Collapsed;
                ExtrasToolbar.Visibility = Visibility.Collapsed;
                MainToolbar.Width = 380;
                MainToolbar.BrushBtn.Visibility = Visibility.Collapsed;
                MainToolbar.HighlightBtn.Visibility = Visibility.Collapsed;
                MainToolbar.GeometryBtn.Visibility = Visibility.Collapsed;
                MainToolbar.SnippingBtn.Visibility = Visibility.Collapsed;
                UndoRedoGrid.Margin = new Thickness(0, 0, 10, 5);
                PageCounterGrid.Margin = new Thickness(0, 0, 60, 0);

                MainToolbar.KPenColorSizePickerTool.Margin = new Thickness(-160, 0, 0, 0);
                MainToolbar.KEraserSizePickerTool.Margin = new Thickness(-50, 0, 0, 0);
                MainToolbar.KTextPickerTool.Margin = new Thickness(50, 0, 0, 0);
                MainToolbar.KShapePickerTool.Margin = new Thickness(0);
            }
            else
            {
                BackgroundGrid.Visibility = Visibility.Visible;
                TrashGrid.Visibility = Visibility.Visible;
                ExtrasToolbar.Visibility = Visibility.Visible;
                MainToolbar.Width = 562;
                MainToolbar.BrushBtn.Visibility = Visibility.Visible;
                MainToolbar.HighlightBtn.Visibility = Visibility.Visible;
                MainToolbar.GeometryBtn.Visibility = Visibility.Visible;
                MainToolbar.SnippingBtn.Visibility = Visibility.Visible;
                UndoRedoGrid.Margin = new Thickness(0, 0, 110, 5);
                PageCounterGrid.Margin = new Thickness(0, 0, 10, 0);

                MainToolbar.KPenColorSizePickerTool.Margin = new Thickness(-340, 0, 0, 0);
                MainToolbar.KEraserSizePickerTool.Margin = new Thickness(-10, 0, 0, 0);
                MainToolbar.KTextPickerTool.Margin = new Thickness(220, 0, 0, 0);
                MainToolbar.KShapePickerTool.Margin = new Thickness(50, 0, 0, 0);
            }
        }
        #endregion

        private void Window_ManipulationBoundaryFeedback(object sender,
            ManipulationBoundaryFeedbackEventArgs e)
        {
            // Marks the event handled so WPF does not move the window when a touch manipulation
            // reaches its boundary.
            e.Handled = true;
        }

        private void FlowMan_UserChangedEvent(object sender, UserChangedElements user)
        {
            // A user change removes that user's cursor from TopGrid and from userCursors.
            RemoveMousePointer(user.UserId);
        }

        private void FlowMan_CursorUpdateEvent(object sender, MousePointerElements e)
        {
            Console.WriteLine("FlowMan_CursorUpdateEvent");
            if (e != null)
            {
                Console.WriteLine("User Name:{0} Id: {1}", e.Name, e.UserId);
                // Events carrying the local user's id, taken from UserWelvitorID[0], are skipped.
                if (e.UserId.Equals(WelvitorAcademyViewModel.UserWelvitorID[0]))
                {
                    Console.WriteLine("My own cursor skipping");
                    return;
                }
                // Converted with DispUtil.DevicePixelsToDisplayPixels; Item1 and Item2 are used
                // below as the target x and y.
                var pos = DispUtil.DevicePixelsToDisplayPixels(Convert.ToDouble(e.MouseX), Convert.ToDouble(e.MouseY));
                // The first event for an unknown user only creates the pointer at offset (0, 0);
                // the position is applied from that user's next event on.
                if (!userCursors.ContainsKey(e.UserId))
                {
                    UserChangedElements _ele = new UserChangedElements();
                    _ele.UserId = e.UserId;
                    _ele.Name = e.Name;
                    _ele.Color = e.Color;
                    AddMousePointer(_ele);
                }
                else
                {
                    // The move runs on the UI thread through Dispatcher.Invoke. Each pointer's
                    // current top-left in TopGrid is found with TransformToAncestor, and the
                    // difference to the target is passed to Transform. For example, a pointer at
                    // (100, 40) with target (130, 50) gets Transform(pointer, 30, 10). The return
                    // ends the search at the first pointer whose UserId matches.
                    Task.Run(() =>
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            foreach (FrameworkElement element in TopGrid.Children)
                            {
                                if (element is UserMousePointer)
                                {
                                    UserMousePointer pointer = element as UserMousePointer;
                                    Point point = pointer.TransformToAncestor(TopGrid).Transform(new Point(0, 0));
                                    if (pointer.UserId == e.UserId)
                                    {
                                        TransformHelper.Transform(pointer, pos.Item1 - point.X, pos.Item2 - point.Y);
                                        return;
                                    }
                                }
                            }
                        });
                    });
                }
            }
        }

        /// <summary>
        /// Builds the pointer on the UI thread. The Color string is parsed with BrushConverter,
        /// which throws for text it cannot parse, and the user id is recorded in userCursors only
        /// after the pointer has been added to TopGrid.
        /// </summary>
        private void AddMousePointer(UserChangedElements element)
        {
            this.Dispatcher.Invoke(() =>
            {
                UserMousePointer userMousePointer = new UserMousePointer();
                userMousePointer.Foreground = (Brush)new BrushConverter().ConvertFromString(element.Color);
                userMousePointer.UserId = element.UserId;
                userMousePointer.UserName = element.Name;
                TransformHelper.Transform(userMousePointer, 0, 0);
                TopGrid.Children.Add(userMousePointer);
                AnimationHelper.AppearSmoothly(userMousePointer);
                userCursors.Add(element.UserId, element.Name);
            });
        }

        /// <summary>
        /// The return right after Remove stops the foreach before it enumerates the changed
        /// collection, which would otherwise throw. Dispatcher.Invoke is synchronous, so the
        /// userCursors entry is removed after the pointer; an unknown id changes nothing.
        /// </summary>
        private void RemoveMousePointer(string userId)
        {
            this.Dispatcher.Invoke(() =>
            {
                foreach (FrameworkElement element in TopGrid.Children)
                {
                    if (element is UserMousePointer)
                    {
                        UserMousePointer pointer = element as UserMousePointer;
                        if (pointer.UserId == userId)
                        {
                            TopGrid.Children.Remove(pointer);
                            return;
                        }
                    }
                }
            });
            if (userCursors.ContainsKey(userId))
                userCursors.Remove(userId);
        }
    }
}
