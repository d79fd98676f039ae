/*
 * Handles the main window's flow-menu, library and toolbar events, turning them into dialogs,
 * canvas changes, undo history entries and web calls. Most actions build an EmptyDialog holder,
 * put a control in its main area and add it to ViewGrid or TopGrid. The control's events then call
 * back into handlers here. Item export pairs a name dialog with a folder chooser stored in the
 * shared ExportFolderView field, which the matching InputFinished handler reads later. Lock,
 * unlock, action edits and stroke recognition record commands in the undo history. Publishing,
 * renaming, PDF sharing and going live check network access first and toggle the loading animation
 * around the work.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Ink;
using TELVAREN.QUATELOR.ScratchPad.DropLayer;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.WPF.Controls.Dialogs;
using TELVAREN.QUATELOR.ScratchPad.UndoRedo;
using TELVAREN.QUATELOR.ScratchPad.Toolbars;
using TELVAREN.QUATELOR.ScratchPad.IO;
using Microsoft.Win32;
using System.IO;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Menu;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Menu.EventArguments;
using TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands;
using TELVAREN.WPF.Controls;
using TELVAREN.WPF.Controls.Player;
using TELVAREN.WPF.Controls.DropLayer;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.Web.Flow.ApiUtils;
using WinFormsP = System.Windows.Forms;
using TELVAREN.Web.Flow.ViewModels;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Controls;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Controls.EventArguments;
using TELVAREN.Web.Flow.ApiModels;
using TELVAREN.QUATELOR.ScratchPad.EventManager;
using IOP = System.IO.Path;
using log4net;
using TELVAREN.Utils.Helpers;
using TELVAREN.Utils.IO;
using System.Windows.Interop;
using System.Diagnostics;
using System.Printing;

namespace TELVAREN.QUATELOR.ScratchPad
{
    public partial class MainWindow : Window, IDisposable
    {
        /// <summary>
        /// Opens the item action dialog for the element that raised the event, in a 440 by 270
        /// holder placed on ViewGrid. A null sender opens nothing. The sender is passed through an
        /// `as` cast, so a sender that is not a FrameworkElement arrives as null.
        /// </summary>
        private void FlowMenu_ApplyAction(object sender, EventArgs e)
        {
            if (sender != null)
            {
                TELVAREN.WPF.Controls.Dialogs.IEmptyDialog dialogHolder = new TELVAREN.WPF.Controls.Dialogs.EmptyDialog();
                dialogHolder.DialogWidth = 440;
                dialogHolder.DialogHeight = 270;
                var actionSetter = new TELVAREN.WPF.Controls.Dialogs.ApplyItemActionDialog(dialogHolder, sender as FrameworkElement);
                // Drops, browser requests and closing are wired before the dialog is shown, so the
                // first action the user takes already reaches these handlers.
                actionSetter.ItemDropped += Item_Dropped;
                actionSetter.OpenBrowserEvent += Itemaction_OpenBrowserEvent;
                actionSetter.Closing += itemaction_Closing;
                dialogHolder.SetMainAreaChild(actionSetter);
                ViewGrid.Children.Add(dialogHolder as FrameworkElement);
            }
        }

        /// <summary>
        /// Records the change made in the action dialog as an EditItemActionCommand holding both
        /// the new and the old action. It goes into the history of the current item canvas, so undo
        /// there can bring back the old action.
        /// </summary>
        private void itemaction_Closing(object sender, TELVAREN.WPF.Controls.Dialogs.ItemActionDialogClosingEventArgs args)
        {
            var command = new EditItemActionCommand(args.NewAction, args.OldAction);
            History[QUATELORCanvas.ItemCanvas].AddDone(command);
        }

        /// <summary>
        /// The sender's string form is the value handed to the new browser control, which is added
        /// to the canvas. A null sender adds nothing.
        /// </summary>
        public void Itemaction_OpenBrowserEvent(object sender, EventArgs e)
        {
            if (sender != null)
                QUATELORCanvas.Add(new TELVAREN.WPF.Controls.Player.InternetBrowserCef(sender.ToString()));

        }

        private void BottomMenu_CurrentPageChanged(object sender, Toolbars.EventArguments.PageChangedEventArgs e)
        {
            // The page counter is refreshed from the same event arguments that report the page
            // change.
            PageCounterMenu.UpdateCounter(e);
        }

        /// <summary>
        /// Turns off shape editing on a page switch so the overlay does not stay bound to an
        /// element from the previous page.
        /// </summary>
        private void BottomMenu_PageSwitched(object sender, EventArgs e)
        {
            ShapeEditOverlay.DeActivate();
        }

        /// <summary>
        /// Clears the canvas selection, then hands the element to the shape edit overlay.
        /// EditedObject is set before Activate so the overlay has its target when it turns on.
        /// </summary>
        private void FlowMenu_ItemEditing(object sender, EventArgs e)
        {
            QUATELORCanvas.DeselectAll();
            ShapeEditOverlay.EditedObject = sender as FrameworkElement;
            ShapeEditOverlay.Activate();
        }

        private void MainWindow_KeyUp(object sender, KeyEventArgs e)
        {

            // Modifiers is compared with equality, so only Ctrl+E triggers this. Ctrl+Shift+E or
            // Ctrl+Alt+E do not.
            if (e.Key == Key.E && Keyboard.Modifiers == ModifierKeys.Control)
            {
                TriggerSelectButton();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The splash screen is closed only once the window has finished loading.
            App.splashScreen.LoadComplete();
        }

        /// <summary>
        /// Removes every auto-save backup through the auto-save manager.
        /// </summary>
        public void DeleteBackup()
        {
            AutoSaveMgr.DeleteAllBackup();
        }

        /// <summary>
        /// Sizes ViewGrid to the full primary screen and copies that size into the shared
        /// StaticHelper values. Both the screen and resized sizes get the same numbers. For a
        /// 1920×1080 screen, WRatio = 1920 / 1080 ≈ 1.778. The grid's width and height are set
        /// first because WRatio is computed from them.
        /// </summary>
        private void ResizeContent4To3()
        {
            ViewGrid.Height = SystemParameters.PrimaryScreenHeight;
            ViewGrid.Width = SystemParameters.PrimaryScreenWidth;
            StaticHelper.ScreenWidth = (Int32)ViewGrid.Width;
            StaticHelper.ScreenHeight = (Int32)ViewGrid.Height;

            StaticHelper.ResizedWidth = (Int32)SystemParameters.PrimaryScreenWidth;
            StaticHelper.ResizedHeight = (Int32)SystemParameters.PrimaryScreenHeight;
            StaticHelper.WRatio = ViewGrid.Width / ViewGrid.Height;
        }

        /// <summary>
        /// When the page menu bar leaves, the bottom menu comes back and any effect on the item
        /// canvas is removed.
        /// </summary>
        private void PageMenuBar_SlidedOut(object sender, EventArgs e)
        {
            BottomMenu.SlideIn();
            QUATELORCanvas.ItemCanvas.Effect = null;
        }

        /// <summary>
        /// A locked group is selected again after unlocking. The UnlockCommand is then recorded so
        /// undo can lock the item again.
        /// </summary>
        private void unlockBtnMng_Unlocked(object sender, ItemUnlockedEventArgs args)
        {
            if (args.LockedItem is GroupCanvas)
            {
                QUATELORCanvas.Select(args.LockedItem as GroupCanvas);
            }
            var command = new UnlockCommand(args.LockedItem);
            AddDone(command);
        }

        /// <summary>
        /// Selection is cleared before the item is recorded as locked, so no locked item stays
        /// selected.
        /// </summary>
        private void FlowMenu_ItemLocked(object sender, ItemLockedEventArgs e)
        {
            QUATELORCanvas.DeselectAll();
            var command = new LockCommand(e.LockedItem);
            AddDone(command);
        }

        /// <summary>
        /// Replaces recognized ink strokes with the recognized text as a single undo step. Each
        /// path gets a RemoveCommand that is also broadcast as an erase. Only those removals are
        /// executed by compoundCommand.Execute. The AddCommand is appended afterwards and the text
        /// is added directly to the canvas. For example, three strokes give four entries, three
        /// removals and one add, so one undo reverts all of them together.
        /// </summary>
        private void FlowMenu_StrokeRecognized(object sender, StrokeRecognizedEventArgs args)
        {
            CommandList compoundCommand = new CommandList();
            foreach (System.Windows.Shapes.Path p in args.Paths)
            {
                // The path's parent, cast to Panel, is captured before removal so the command
                // knows which panel to restore the path into.
                RemoveCommand e = new RemoveCommand(p.Parent as Panel, p);
                compoundCommand.Add(e);
                BroadcastErase(e);
            }
            // Execute runs before the AddCommand is appended, so the text is not added twice. It
            // is added once, by QUATELORCanvas.Add below.
            compoundCommand.Execute();
            compoundCommand.Add(new AddCommand(args.RecognizedText, QUATELORCanvas.ItemCanvas));

            History[QUATELORCanvas.ItemCanvas].AddDone(compoundCommand);
            QUATELORCanvas.Add(args.RecognizedText, false);
            QUATELORCanvas.DeselectAll();
        }

        /// <summary>
        /// Thin wrapper that leaves stroke placement and undo handling to ToolMan.
        /// </summary>
        private FrameworkElement AddStroke(Point p, FrameworkElement path, FrameworkElement originalParent, bool withUndo)
        {
            return ToolMan.AddStroke(p, path, originalParent, withUndo);
        }

        /// <summary>
        /// Builds the export dialog: a name input above a folder chooser, stacked vertically. The
        /// element to export travels as the dialog's Argument. The custom library folder is created
        /// if needed before the chooser is opened on it. ExportFolderView is replaced on every
        /// call, and ItemExportNameInput_InputFinished reads it.
        /// </summary>
        private void FlowMenu_ItemExporting(object sender, EventArgs e)
        {
            TELVAREN.WPF.Controls.Dialogs.IEmptyDialog dialogHolder = new TELVAREN.WPF.Controls.Dialogs.EmptyDialog();
            StackPanel stack = new StackPanel();
            stack.Orientation = Orientation.Vertical;

            TELVAREN.WPF.Controls.Dialogs.InputNameDialog inputNameDlg = new TELVAREN.WPF.Controls.Dialogs.InputNameDialog(dialogHolder);
            stack.Children.Add(inputNameDlg);
            inputNameDlg.Argument = sender;
            inputNameDlg.VerticalAlignment = VerticalAlignment.Top;
            inputNameDlg.HorizontalAlignment = HorizontalAlignment.Left;
            inputNameDlg.Margin = new Thickness(5, 3, 0, 0);

            if (!System.IO.Directory.Exists(TELVAREN.WPF.Controls.Helpers.ResLibHelper.CustomLibFolder))
            {
                System.IO.Directory.CreateDirectory(TELVAREN.WPF.Controls.Helpers.ResLibHelper.CustomLibFolder);
            }
            ExportFolderView = new TELVAREN.WPF.Controls.Dialogs.ChooseUserFolderControls(TELVAREN.WPF.Controls.Helpers.ResLibHelper.CustomLibFolder);
            stack.Children.Add(ExportFolderView);

            dialogHolder.SetMainAreaChild(stack);

            // Subscribed after the dialog is built. A finished name input runs the export handler
            // below.
            inputNameDlg.InputFinished += ItemExportNameInput_InputFinished;

            ViewGrid.Children.Add(dialogHolder as FrameworkElement);
        }

        /// <summary>
        /// Exports the element stored in the dialog's Argument as an .enb file. The item is first
        /// shifted so its own offset becomes the origin, then exported, then shifted back. A group
        /// uses its BasePosition as the offset, and IsFixedGroup is forced on during the export.
        /// Any other element uses the point its RenderTransform maps the origin to, which is its
        /// translation. With an offset of (120, 40), the item moves by (−120, −40), is written, and
        /// moves by (+120, +40). A blank name only shows a warning.
        /// </summary>
        private void ItemExportNameInput_InputFinished(object sender, EventArgs e)
        {
            FrameworkElement exportedItem = null;
            bool isFixedGroup = false;
            System.Windows.Point previousOffset = default(System.Windows.Point);
            try
            {
                TELVAREN.WPF.Controls.Dialogs.InputNameDialog dialog = sender as TELVAREN.WPF.Controls.Dialogs.InputNameDialog;
                string name = dialog.Text;
                if (!string.IsNullOrWhiteSpace(name))
                {
                    exportedItem = dialog.Argument as System.Windows.FrameworkElement;
                    if (exportedItem is GroupCanvas)
                    {
                        GroupCanvas g = exportedItem as GroupCanvas;
                        // Remembers whether the group was already fixed so the restore step below
                        // does not unfix it.
                        if ((exportedItem as GroupCanvas).IsFixedGroup) // Used to prevent changing the value when Export
                        {
                            isFixedGroup = true;
                        }
                        g.IsFixedGroup = true;
                        previousOffset = g.BasePosition;
                    }
                    else
                    {
                        previousOffset = exportedItem.RenderTransform.Transform(new System.Windows.Point(0, 0));
                    }
                    // Moves the item to the origin so the exported file does not carry its canvas
                    // position.
                    TransformHelper.Transform(exportedItem, -previousOffset.X, -previousOffset.Y);
                    string folder = "";

                    // The folder chosen in the chooser wins. A blank choice, or no chooser, falls
                    // back to the custom library folder.
                    if (ExportFolderView != null)
                        folder = ExportFolderView.Folder;

                    if (String.IsNullOrWhiteSpace(folder))
                    {
                        folder = ResLibHelper.CustomLibFolder;
                    }

                    // After the fallback, this branch is reached only if the custom library folder
                    // itself is empty. StopClosing keeps the dialog open so the user can pick a
                    // folder.
                    if (String.IsNullOrEmpty(folder))
                    {
                        MessageBox.Show(TELVAREN.QUATELOR.ScratchPad.Language.LangSource.Get("PleaseChooseFolder"));
                        dialog.StopClosing = true;
                    }
                    else
                    {
                        // If the target folder already has any subfolders, the file goes into a
                        // localized "Unsorted" subfolder, created on demand. Otherwise it goes
                        // straight into the target folder. For example, a folder containing "Math"
                        // yields folder/Unsorted/name.enb, while an empty folder yields
                        // folder\name.enb.
                        if (Directory.GetDirectories(folder).Length > 0)
                        {
                            if (!Directory.Exists(folder + "/" + TELVAREN.WPF.Controls.LangSource.Get("Unsorted")))
                            {
                                Directory.CreateDirectory(folder + "/" + TELVAREN.WPF.Controls.LangSource.Get("Unsorted"));
                            }
                            folder = folder + "/" + TELVAREN.WPF.Controls.LangSource.Get("Unsorted");
                        }
                        // The typed name is used unchanged in the path. Characters that are not
                        // allowed in a path can raise the ArgumentException handled below.
                        string path = folder + @"\" + name + ".enb";
                        FileExporter.ExportAsXAML(exportedItem, path);
                    }
                    // The group's IsFixedGroup is cleared again only when it was not fixed before
                    // the export.
                    if (exportedItem != null && exportedItem is GroupCanvas && !isFixedGroup) // Restore setup if not fixed
                    {
                        (exportedItem as GroupCanvas).IsFixedGroup = false;
                    }
                    if (exportedItem != null)
                    {
                        // Undoes the shift to the origin so the item returns to its place on the
                        // canvas.
                        TransformHelper.Transform(exportedItem, previousOffset.X, previousOffset.Y);
                    }
                }
                else
                {
                    MessageBox.Show(TELVAREN.QUATELOR.ScratchPad.Language.LangSource.Get("NoName"), TELVAREN.QUATELOR.ScratchPad.Language.LangSource.Get("NoNameCap"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            catch (ArgumentException ae)
            {
                // Puts the item back the same way as a normal export before reporting invalid
                // characters. If the failure came before the offset was known, previousOffset is
                // still (0, 0) and the move does nothing.
                if (exportedItem != null && exportedItem is GroupCanvas && !isFixedGroup) // Restore setup if not fixed
                {
                    (exportedItem as GroupCanvas).IsFixedGroup = false;
                }
                if (exportedItem != null)
                {
                    TransformHelper.Transform(exportedItem, previousOffset.X, previousOffset.Y);
                }
                MessageBox.Show(TELVAREN.QUATELOR.ScratchPad.Language.LangSource.Get("InvalidCharacters"), TELVAREN.QUATELOR.ScratchPad.Language.LangSource.Get("InvalidCharactersCap"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            catch (Exception ex)
            {
                // Any other failure is reported to the user, and its message and stack trace are
                // written to the debug log.
                MessageBox.Show(TELVAREN.QUATELOR.ScratchPad.Language.LangSource.Get("ExportFailed"), TELVAREN.QUATELOR.ScratchPad.Language.LangSource.Get("ExportFailedCap"), MessageBoxButton.OK, MessageBoxImage.Error);
                log.Debug(ex.Message);
                log.Debug(ex.StackTrace);
            }
        }

        /// <summary>
        /// Same dialog setup as FlowMenu_ItemExporting, but for an item dragged onto the library
        /// target. The event's translation is stored on the name dialog, and a different finish
        /// handler is used.
        /// </summary>
        private void LibraryTarget_ItemExporting(object sender, ItemExportEventArgs e)
        {
            TELVAREN.WPF.Controls.Dialogs.IEmptyDialog dialogHolder = new TELVAREN.WPF.Controls.Dialogs.EmptyDialog();
            StackPanel stack = new StackPanel();
            stack.Orientation = Orientation.Vertical;

            TELVAREN.WPF.Controls.Dialogs.InputNameDialog inputNameDlg = new TELVAREN.WPF.Controls.Dialogs.InputNameDialog(dialogHolder);
            stack.Children.Add(inputNameDlg);
            inputNameDlg.Argument = sender;
            inputNameDlg.VerticalAlignment = VerticalAlignment.Top;
            inputNameDlg.HorizontalAlignment = HorizontalAlignment.Left;
            inputNameDlg.Margin = new Thickness(5, 3, 0, 0);

            if (!System.IO.Directory.Exists(TELVAREN.WPF.Controls.Helpers.ResLibHelper.CustomLibFolder))
            {
                System.IO.Directory.CreateDirectory(TELVAREN.WPF.Controls.Helpers.ResLibHelper.CustomLibFolder);
            }
            ExportFolderView = new TELVAREN.WPF.Controls.Dialogs.ChooseUserFolderControls(TELVAREN.WPF.Controls.Helpers.ResLibHelper.CustomLibFolder);
            stack.Children.Add(ExportFolderView);

            dialogHolder.SetMainAreaChild(stack);

            inputNameDlg.InputFinished += LibItemExportNameInput_InputFinished;
            // Stored so LibItemExportNameInput_InputFinished can apply it after the export.
            inputNameDlg.Translation = e.translation;

            ViewGrid.Children.Add(dialogHolder as FrameworkElement);
        }

        /// <summary>
        /// Same export steps as ItemExportNameInput_InputFinished, with two extra steps on success.
        /// After the offset is restored, the item is also moved by the negated drop translation,
        /// and the selection is cleared. With a translation of (30, 10), the item ends 30 left and
        /// 10 up of where it was before the export. This extra move runs only on the success path,
        /// not in the catch blocks.
        /// </summary>
        private void LibItemExportNameInput_InputFinished(object sender, EventArgs e)
        {
            FrameworkElement exportedItem = null;
            bool isFixedGroup = false;
            System.Windows.Point previousOffset = default(System.Windows.Point);
            try
            {
                TELVAREN.WPF.Controls.Dialogs.InputNameDialog dialog = sender as TELVAREN.WPF.Controls.Dialogs.InputNameDialog;
                string name = dialog.Text;
                if (!string.IsNullOrWhiteSpace(name))
                {
                    exportedItem = dialog.Argument as System.Windows.FrameworkElement;
                    if (exportedItem is GroupCanvas)
                    {
                        GroupCanvas g = exportedItem as GroupCanvas;
                        if ((exportedItem as GroupCanvas).IsFixedGroup) // Used to prevent changing the value when Export
                        {
                            isFixedGroup = true;
                        }
                        g.IsFixedGroup = true;
                        previousOffset = g.BasePosition;
                    }
                    else
                    {
                        previousOffset = exportedItem.RenderTransform.Transform(new System.Windows.Point(0, 0));
                    }
                    TransformHelper.Transform(exportedItem, -previousOffset.X, -previousOffset.Y);
                    string folder = "";

                    if (ExportFolderView != null)
                        folder = ExportFolderView.Folder;

                    if (String.IsNullOrWhiteSpace(folder))
                    {
                        folder = ResLibHelper.CustomLibFolder;
                    }

                    if (String.IsNullOrEmpty(folder))
                    {
                        MessageBox.Show(TELVAREN.QUATELOR.ScratchPad.Language.LangSource.Get("PleaseChooseFolder"));
                        dialog.StopClosing = true;
                    }
                    else
                    {
                        if (Directory.GetDirectories(folder).Length > 0)
                        {
                            if (!Directory.Exists(folder + "/" + TELVAREN.WPF.Controls.LangSource.Get("Unsorted")))
                            {
                                Directory.CreateDirectory(folder + "/" + TELVAREN.WPF.Controls.LangSource.Get("Unsorted"));
                            }
                            folder = folder + "/" + TELVAREN.WPF.Controls.LangSource.Get("Unsorted");
                        }
                        string path = folder + @"\" + name + ".enb";
                        FileExporter.ExportAsXAML(exportedItem, path);
                    }
                    if (exportedItem != null && exportedItem is GroupCanvas && !isFixedGroup) // Restore setup if not fixed
                    {
                        (exportedItem as GroupCanvas).IsFixedGroup = false;
                    }
                    if (exportedItem != null)
                    {
                        TransformHelper.Transform(exportedItem, previousOffset.X, previousOffset.Y);
                    }
                    if (exportedItem != null)
                    {
                        // Reverses the translation carried in by the library drop event.
                        TransformHelper.Transform(exportedItem, -dialog.Translation.X, -dialog.Translation.Y);
                    }
                    // Clears the selection after a successful library export.
                    QUATELORCanvas.DeselectAll();
                }
                else
                {
                    MessageBox.Show(TELVAREN.QUATELOR.ScratchPad.Language.LangSource.Get("NoName"), TELVAREN.QUATELOR.ScratchPad.Language.LangSource.Get("NoNameCap"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            catch (ArgumentException ae)
            {
                if (exportedItem != null && exportedItem is GroupCanvas && !isFixedGroup) // Restore setup if not fixed
                {
                    (exportedItem as GroupCanvas).IsFixedGroup = false;
                }
                if (exportedItem != null)
                {
                    TransformHelper.Transform(exportedItem, previousOffset.X, previousOffset.Y);
                }
                MessageBox.Show(TELVAREN.QUATELOR.ScratchPad.Language.LangSource.Get("InvalidCharacters"), TELVAREN.QUATELOR.ScratchPad.Language.LangSource.Get("InvalidCharactersCap"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            catch (Exception ex)
            {
                MessageBox.Show(TELVAREN.QUATELOR.ScratchPad.Language.LangSource.Get("ExportFailed"), TELVAREN.QUATELOR.ScratchPad.Language.LangSource.Get("ExportFailedCap"), MessageBoxButton.OK, MessageBoxImage.Error);
                log.Debug(ex.Message);
                log.Debug(ex.StackTrace);
            }
        }

        /// <summary>
        /// Checks network access and that FlowMan has a FlowId, and shows a message if either is
        /// missing. If both are present, it shows the publish confirmation dialog. Confirming
        /// publishes the current flow with "true" and closes the dialog. Every path marks the
        /// routed event handled.
        /// </summary>
        private void PublishWidget_Clicked(object sender, RoutedEventArgs e) // This will publish the session and enable collaborative mode
        {
            TELVAREN.WPF.Controls.MixPanelTracking.Track("Publish widget Clicked");
            if (!NetworkHelper.GetIsInternetAccessAvailable())
            {
                MessageBox.Show(TELVAREN.QUATELOR.ScratchPad.Language.LangSource.Get("NoInternet"), TELVAREN.QUATELOR.ScratchPad.Language.LangSource.Get("NoInternetCaption"), MessageBoxButton.OK);
                e.Handled = true;
                return;
            }
            if (FlowMan != null && !String.IsNullOrEmpty(FlowMan.FlowId)) // Check if logged in
            {
                var dialogHolder = new TELVAREN.WPF.Controls.Dialogs.EmptyDialog();
                var publishDialog = new TELVAREN.QUATELOR.ScratchPad.Widgets.Controls.PublishDialog(dialogHolder, this);
                // Publishing starts from the confirm event. The dialog is closed right away while
                // PublishWhiteboard continues asynchronously.
                publishDialog.ConfirmPublishEvt += (c, d) =>
                {
                    PublishWhiteboard(FlowMan.FlowId, "true");
                    dialogHolder.Close();
                };
                
                // Drops the captured dialog reference once the holder closes.
                dialogHolder.Closed += (c, d) =>
                {
                    publishDialog = null;
                };
                
                dialogHolder.SetMainAreaChild(publishDialog);
                TopGrid.Children.Add(dialogHolder);
                dialogHolder.Show();
            }
            else
            {
                MessageBox.Show("Please Login to publish this lesson.", "Publish Lesson", MessageBoxButton.OK);
                e.Handled = true;
                return;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Sends the publish request for the flow and the first class in ClassID, with the loading
        /// animation on during the call. On success, the widget status and isPubished are set and
        /// BBBGrid is shown. The mouse pointer is also started and the icons are rearranged for the
        /// published state. On failure, all of these are set back to the unpublished state and the
        /// error is logged. As an async void method, callers cannot await it and continue at once.
        /// </summary>
        internal async void PublishWhiteboard(string flowId, string publish)
        {
            if (!NetworkHelper.GetIsInternetAccessAvailable())
            {
                MessageBox.Show(TELVAREN.QUATELOR.ScratchPad.Language.LangSource.Get("NoInternet"), TELVAREN.QUATELOR.ScratchPad.Language.LangSource.Get("NoInternetCaption"), MessageBoxButton.OK);
                return;
            }
            ShowOrHideLoadingAnimation(this, new LoadingModel { IsLoading = true });
            // Only the first class ID is sent, so ClassID must hold at least one entry.
            PublishWhiteBoardRequest temp = new PublishWhiteBoardRequest(flowId, WelvitorAcademyViewModel.ClassID[0], publish);

            var welvitorResponse = await WelvitorLoginViewModel.welvitorPublishWhiteBoard(WelvitorAcademyViewModel.AccessToken, temp);

            if (welvitorResponse.IsSuccessStatusCode)
            {
                PublishWidget.UpdateStatus(true);
                isPubished = true;
                
                BBBGrid.Visibility = Visibility.Visible;
                StartMousePointer();
                RearrangeIcons(true);
            }
            else
            {
                PublishWidget.UpdateStatus(false);
                isPubished = false;
                
                BBBGrid.Visibility = Visibility.Hidden;
                RearrangeIcons(false);
                log.Debug("PublishWhiteboard: {0}" + welvitorResponse.Error);
            }
            // The loading animation is hidden after either branch, so success and failure both end
            // with it off.
            ShowOrHideLoadingAnimation(this, new LoadingModel { IsLoading = false });
        }

        /// <summary>
        /// Renames the flow on the server for the first class in ClassID and reports through the
        /// optional renamedEvt. Success reports (true, newName) and failure reports (false, empty
        /// string). When there is no network access, it shows a message and returns without
        /// invoking renamedEvt.
        /// </summary>
        internal async void RenameWhiteboard(string flowId, string newName, EventHandler<Tuple<bool, string>> renamedEvt)
        {
            if (!NetworkHelper.GetIsInternetAccessAvailable())
            {
                MessageBox.Show(TELVAREN.QUATELOR.ScratchPad.Language.LangSource.Get("NoInternet"), TELVAREN.QUATELOR.ScratchPad.Language.LangSource.Get("NoInternetCaption"), MessageBoxButton.OK);
                return;
            }
            ShowOrHideLoadingAnimation(this, new LoadingModel { IsLoading = true });
            RenameWhiteBoardRequest temp = new RenameWhiteBoardRequest()
            {
                flow_id = flowId,
                class_id = WelvitorAcademyViewModel.ClassID[0],
                name = newName
            };
            ExtendedAPIResponse welvitorResponse = await WelvitorLoginViewModel.welvitorRenameWhiteBoard(WelvitorAcademyViewModel.AccessToken, temp);

            if (welvitorResponse.IsSuccessStatusCode)
            {
                // On success, Content is cast to WelvitorRenameWhiteBoardsResponse to read the
                // server's message.
                System.Console.WriteLine("RenameWhiteboard success: {0}" + (welvitorResponse.Content as WelvitorRenameWhiteBoardsResponse).data.message);
                renamedEvt?.Invoke(this, new Tuple<bool, string>(true, newName));
            }
            else
            {
                System.Console.WriteLine("RenameWhiteboard: {0}" + welvitorResponse.Error);
                renamedEvt?.Invoke(this, new Tuple<bool, string>(false, string.Empty)); 
            }
            ShowOrHideLoadingAnimation(this, new LoadingModel { IsLoading = false });
        }

        /// <summary>
        /// Runs synchronously on the window's dispatcher because it is called from a task
        /// continuation that is not tied to the UI thread. It renders every canvas page into a
        /// timestamped PDF in the temp document folder. On success it pushes the file and opens the
        /// export panel. It hides the loading animation on every path and always returns true.
        /// </summary>
        private Boolean HandleExportAllAsPdfSharing()
        {
            return this.Dispatcher.Invoke(() =>
            {
                bool handled = true;
                if (!NetworkHelper.GetIsInternetAccessAvailable())
                {
                    ShowOrHideLoadingAnimation(this, new LoadingModel { IsLoading = false });
                    MessageBox.Show(TELVAREN.QUATELOR.ScratchPad.Language.LangSource.Get("NoInternet"), TELVAREN.QUATELOR.ScratchPad.Language.LangSource.Get("NoInternetCaption"), MessageBoxButton.OK);
                    return handled;
                }

                // Creates the temp document folder on first use so the PDF can be written there.
                string tempPath = ResLibHelper.TempDocPath;
                if (!Directory.Exists(tempPath)) {
                    Directory.CreateDirectory(tempPath);
                }
                // The name uses the current time down to the second, with the pattern
                // yyyy_MM_dd_HH-mm-ss, so each share within a different second gets its own file.
                string documentName = tempPath + "\\" + System.DateTime.Now.ToString("yyyy_MM_dd_HH-mm-ss") + ".pdf";

                // If rendering the pages fails, the user gets a message and no upload or dialog
                // follows.
                if (!BottomMenu.SaveAllCanvasAsPdf(documentName)) {
                    ShowOrHideLoadingAnimation(this, new LoadingModel { IsLoading = false });
                    MessageBox.Show("Share lesson path failed", "Share lesson", MessageBoxButton.OK);
                    return handled;
                }
                ShowOrHideLoadingAnimation(this, new LoadingModel { IsLoading = false });

                // The upload and dialog follow only when the bottom menu reports a non-empty PDF
                // path.
                if (!string.IsNullOrEmpty(BottomMenu.PDFFilePath))
                {
                    PushPDFFile();
                    TELVAREN.WPF.Controls.Dialogs.EmptyDialog dialogHolder = new TELVAREN.WPF.Controls.Dialogs.EmptyDialog();
                    exportPdfPanel = new TELVAREN.WPF.Controls.Dialogs.KExportPdfFile(dialogHolder);
                    // Closing the panel hides the on-screen keyboard and releases the
                    // exportPdfPanel field.
                    dialogHolder.Closed += (c, d) =>
                    {
                        WinGadgetsHelper.HideOnScreenKeyboard();
                        exportPdfPanel = null;
                    };
                    // The panel's desktop-mode request is forwarded to the bottom menu.
                    exportPdfPanel.DesktopMode += (c, d) =>
                    {
                        BottomMenu.ToDesktop();
                    };
                    dialogHolder.SetMainAreaChild(exportPdfPanel);
                    TopGrid.Children.Add(dialogHolder);
                    dialogHolder.Show();
                }
                return handled;
            });
        }

        /// <summary>
        /// Shows the loading animation and then starts the PDF share after a 500 ms delay. The
        /// continuation is not tied to the UI thread, which is why HandleExportAllAsPdfSharing
        /// marshals its work onto the dispatcher.
        /// </summary>
        private void ShareWidget_Clicked(object sender, RoutedEventArgs e)
        {
            TELVAREN.WPF.Controls.MixPanelTracking.Track("Share widget Clicked");
            ShowOrHideLoadingAnimation(this, new LoadingModel { IsLoading = true });
            Task.Delay(500).ContinueWith(t => { e.Handled = HandleExportAllAsPdfSharing(); });
        }

        /// <summary>
        /// Without network access, shows a message and switches the sender's live toggle back off.
        /// The sender must be a GoLiveDropWidget for that reset to apply. Otherwise it hands over
        /// to HandleGoLive.
        /// </summary>
        private void GoLiveWidget_Clicked(object sender, RoutedEventArgs e)
        {
            TELVAREN.WPF.Controls.MixPanelTracking.Track("Go Live Clicked");

            if (!NetworkHelper.GetIsInternetAccessAvailable())
            {
                MessageBox.Show(TELVAREN.QUATELOR.ScratchPad.Language.LangSource.Get("NoInternet"), TELVAREN.QUATELOR.ScratchPad.Language.LangSource.Get("NoInternetCaption"), MessageBoxButton.OK);
                (sender as GoLiveDropWidget).IsLiveEnabled = false;
                return;
            }
            HandleGoLive();
        }

        /// <summary>
        /// Remembers which live mode was started, so turning live off stops that same mode.
        /// </summary>
        TELVAREN.WPF.Controls.Dialogs.KTakeLiveType TakeLiveType { get; set; }

        /// <summary>
        /// After a 100 ms delay, reads goLiveDropWidget.IsLiveEnabled and acts on its value. If
        /// live is on, the icons are rearranged first. A user who is not logged in goes straight to
        /// broadcast. A logged-in user picks local, external VC or broadcast in a selector dialog,
        /// and the choice is saved in TakeLiveType before that mode starts. If live is off, the
        /// mode saved in TakeLiveType is stopped.
        /// </summary>
        private async void HandleGoLive()
        {
            await Task.Delay(100);
            System.Console.WriteLine("Handle go live widget enabled:" + goLiveDropWidget.IsLiveEnabled.ToString());
            if (goLiveDropWidget.IsLiveEnabled)
            {
                RearrangeIcons(goLiveDropWidget.IsLiveEnabled);
                if (!LoggedIn) // is not authenticated please login
                {
                    TakeLiveType = TELVAREN.WPF.Controls.Dialogs.KTakeLiveType.Broadcast;
                    HandleBroadcastGoLive(true);
                }
                else
                {
                    var dialogHolder = new TELVAREN.WPF.Controls.Dialogs.EmptyDialog();
                    // The holder has no close control, so the selector's cancel event is the way
                    // to dismiss it.
                    dialogHolder.ShowCloseControl = false;
                    // The selector is told whether the board is not local through !IsLocalBoard.
                    var takeLiveTypeSelectorDlg = new TELVAREN.WPF.Controls.Dialogs.KTakeLiveClassTypeSelectorDlg(dialogHolder, !IsLocalBoard);
                    takeLiveTypeSelectorDlg.LiveSelectedEvt += (s, confType) =>
                    {
                        switch (confType)
                        {
                            case TELVAREN.WPF.Controls.Dialogs.KTakeLiveType.Local:
                                TakeLiveType = TELVAREN.WPF.Controls.Dialogs.KTakeLiveType.Local;
                                HandleWelvitorGoLive(true);
                                break;
                            case TELVAREN.WPF.Controls.Dialogs.KTakeLiveType.ExternalVC:
                                TakeLiveType = TELVAREN.WPF.Controls.Dialogs.KTakeLiveType.ExternalVC;
                                HandleOtherVCGoLive(true);
                                break;
                            case TELVAREN.WPF.Controls.Dialogs.KTakeLiveType.Broadcast:
                                TakeLiveType = TELVAREN.WPF.Controls.Dialogs.KTakeLiveType.Broadcast;
                                HandleBroadcastGoLive(true);
                                break;
                        }
                    };
                    takeLiveTypeSelectorDlg.LiveCancelledEvt += (s, ea) =>
                    {
                        dialogHolder.Close();
                    };
                    dialogHolder.Closed += (c, d) =>
                    {
                        // On close, the toggle is synced with whether a live session is actually
                        // running. For example, cancelling with no session running turns the
                        // toggle back off.
                        goLiveDropWidget.IsLiveEnabled = FlowMan.IsLiveSessionRunning;
                        takeLiveTypeSelectorDlg = null;
                    };
                    dialogHolder.SetMainAreaChild(takeLiveTypeSelectorDlg);
                    TopGrid.Children.Add(dialogHolder);
                    dialogHolder.Show();
                }
            }
            else
            {
                // Stops the mode recorded when live was turned on. Each mode's handler receives
                // false.
                switch (TakeLiveType)
                {
                    case TELVAREN.WPF.Controls.Dialogs.KTakeLiveType.Local:
                        HandleWelvitorGoLive(false);
                        break;
                    case TELVAREN.WPF.Controls.Dialogs.KTakeLiveType.ExternalVC:
                        HandleOtherVCGoLive(false);
                        break;
                    case TELVAREN.WPF.Controls.Dialogs.KTakeLiveType.Broadcast:
                        HandleBroadcastGoLive(false);
                        break;
                }
            }
        }
    }
}
