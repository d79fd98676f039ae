/*
 * Turns canvas, menu and eraser events of the main window into undo commands, and opens
 * dialog-hosted panels for export, sharing, library, template and media search. Every undo step
 * goes through AddDone to MenuMan; grouped changes are wrapped in one CommandList so a single undo
 * reverses them together. Eraser_StrokeErased runs during an erase gesture and fills the shared
 * EraseCommandBuffer, and Eraser_StrokeEraseCompleted later records and broadcasts that buffer as
 * one step through BroadcastErase and BroadcastObject. The dialog fields exportFileInput,
 * exportPanel, exportPdfPanel and UniSearch let only one instance of each panel open at a time;
 * most of them are set back to null when their dialog closes. Dropped items from every browser and
 * search panel end in Item_Dropped, which places them on the page canvas.
 */
using CefSharp;
using TELVAREN.QUATELOR.ScratchPad;
using TELVAREN.QUATELOR.ScratchPad.Composition;
using TELVAREN.QUATELOR.ScratchPad.Composition.EventArguments;
using TELVAREN.QUATELOR.ScratchPad.EventManager;
using TELVAREN.QUATELOR.ScratchPad.Helpers;
using TELVAREN.QUATELOR.ScratchPad.Language;
using LangSource = TELVAREN.QUATELOR.ScratchPad.Language.LangSource;
using TELVAREN.QUATELOR.ScratchPad.Toolbars;
using TELVAREN.QUATELOR.ScratchPad.Toolbars.Handler;
using TELVAREN.QUATELOR.ScratchPad.Toolbars.Handler.EventArguments;
using TELVAREN.QUATELOR.ScratchPad.UndoRedo;
using TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Controls.EventArguments;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Menu;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Menu.EventArguments;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Tools;
using ImagePicker = TELVAREN.QUATELOR.ScratchPad.Widgets.Tools.ImagePicker;
using TELVAREN.Utils;
using TELVAREN.Utils.Helpers;
using TELVAREN.WPF.Controls;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.WPF.Controls.DropLayer;
using TELVAREN.WPF.Controls.Dialogs;
using TELVAREN.WPF.Controls.Dialogs.EventArguments;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.JSONParser;
using TELVAREN.WPF.Controls.Player;
using TELVAREN.Web.Flow;
using Newtonsoft.Json.Linq;
using SocketIOClient;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Input.Manipulations;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Control = System.Windows.Controls.Control;
using TELVAREN.License;
using TELVAREN.Web.Flow.ApiModels;
using TELVAREN.Web.Flow.ViewModels;
using System.Windows.Ink;
using System.Windows.Media.TextFormatting;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using TELVAREN.Utils.IO;
using System.Web.UI;

namespace TELVAREN.QUATELOR.ScratchPad
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window, IDisposable
	{
		#region package Member

		/// <summary>
		/// Checks for the three EyeRIS files in the folder two path segments above the executing
		/// assembly's file, and returns false whenever that folder or any one of the files is not
		/// found.
		/// </summary>
		public static bool IsEyeRISThere
		{
			get
			{
				// CodeBase is a file URI, so its path is percent-escaped and uses '/' separators;
				// it is unescaped before being split.
				System.UriBuilder uri = new System.UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
				string[] callerPath = Uri.UnescapeDataString(uri.Path).Split('/');
				string test = "";
				// Fewer than three segments leave no parent folder to build, so the result is
				// false.
				if (callerPath.Length > 2)
				{
					// Dropping the last two segments removes the assembly file name and its own
					// folder. Example: "/C:/App/bin/x.dll" splits into "", "C:", "App", "bin",
					// "x.dll", and the loop builds "/C:/App/".
					for (int i = 0; i < callerPath.Length - 2; i++)
					{
						test += callerPath[i] + "/";
					}
					if (Directory.Exists(test))
					{
						// The folder contents are listed once, and each entry is compared by
						// exact, case-sensitive string equality with the prefix joined to the
						// expected name.
						string[] file = Directory.GetFiles(test);
						string eyetrackingexe = "EyeRIS.exe";
						string eyetrackingdll = "VisualTouch.dll";
						string eyetrackingconfig = "de-DE/res";
						bool eyetrackingexeisthere = false;
						bool eyetrackingdllisthere = false;
						bool eyetrackingconfigisthere = false;
						foreach (string s in file)
						{
							if (s.Equals(test + eyetrackingexe))
							{
								eyetrackingexeisthere = true;
							}
							if (s.Equals(test + eyetrackingdll))
							{
								eyetrackingdllisthere = true;
							}
						}
						// The "de-DE/res" entry is checked with File.Exists, so it must be a file
						// rather than a folder.
						if (File.Exists(test + eyetrackingconfig))
						{
							eyetrackingconfigisthere = true;
						}
						if (eyetrackingexeisthere && eyetrackingdllisthere && eyetrackingconfigisthere)
						{
							return true;
						}
						else
						{
							return false;
						}
					}
					else
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
		}

		#endregion

		private void MainWindow_TouchDown(object sender, TouchEventArgs e)
		{

		}

		#region package Event Handling

		/// <summary>
		/// Copies each component of the Manipulation2D delta (translation, rotation, scale,
		/// expansion) into a WPF ManipulationDelta, and passes the manipulation origin as the point
		/// the canvas applies it around.
		/// </summary>
		private void rec_ManipulationDelta(object sender, Manipulation2DDeltaEventArgs e)
		{
			ManipulationDelta m = new ManipulationDelta(new Vector(e.Delta.TranslationX, e.Delta.TranslationY), e.Delta.Rotation,
				new Vector(e.Delta.ScaleX, e.Delta.ScaleY), new Vector(e.Delta.ExpansionX, e.Delta.ExpansionY));

			QUATELORCanvas.HandleManipulation(sender as UIElement, m,
				new Point(e.OriginX, e.OriginY));
		}

		/// <summary>
		/// Each text edit becomes its own undo step.
		/// </summary>
		private void TextOverlay_TextChanged(object source, DropLayer.TextChangedEventArgs args)
		{
			AddDone(new TextChangeCommand(args));
		}

		/// <summary>
		/// Ends an erase gesture. All buffered removals and added fragments become one CommandList,
		/// so a single undo restores the whole gesture.
		/// </summary>
		private void Eraser_StrokeEraseCompleted(object sender, EventArgs e)
		{
			if (EraseCommandBuffer.Count > 0)
			{
				CommandList newList = new CommandList();
				Dictionary<string, INCommand> renewCmds = new Dictionary<string, INCommand>();

				foreach (INCommand cmd in EraseCommandBuffer)
				{
					newList.Add(cmd);
					// A stroke eraser broadcasts every buffered command as it comes.
					if ((sender as EraseHandler).Type == EraserType.Stroke)
					{
						BroadcastErase(cmd);
					}
					else if ((sender as EraseHandler).Type == EraserType.Object)
					{
						string guid = "";
						if (cmd is AddCommand)
						{
							if ((cmd as AddCommand).Element.Tag != null)
							{
								guid = (cmd as AddCommand).Element.Tag.ToString();
							}
						}
						else if (cmd is RemoveCommand)
						{
							if (((cmd as RemoveCommand).Element as FrameworkElement).Tag != null)
							{
								guid = ((cmd as RemoveCommand).Element as FrameworkElement).Tag.ToString();
							}
						}
						if (!string.IsNullOrEmpty(guid))
						{
							if (renewCmds.ContainsKey(guid))
							{
								renewCmds.Remove(guid);
							}
							else
							{
								renewCmds.Add(guid, cmd);
							}
						}
					}
				}

				// The net commands left after pairing are broadcast only here, once the whole
				// buffer has been examined.
				if ((sender as EraseHandler).Type == EraserType.Object)
				{
					foreach (KeyValuePair<string, INCommand> cmd in renewCmds)
					{
						BroadcastErase(cmd.Value);
					}
				}
				AddDone(newList);
				// Clearing the buffer keeps the next gesture from recording this gesture's
				// commands a second time.
				EraseCommandBuffer.Clear();
			}
		}

		/// <summary>
		/// Broadcasts a instruction to erase the given element by sending its 
		/// removal JSON. The command can either be
		/// - a AddCommand ipplies that whatever had been added shall now be erased 
		/// or
		/// - a RemoveCommand that implies an erased element shall now be restored
		/// </summary>
		/// <param name="command">Either an <see cref="AddCommand"/> whose element is to be erased
		/// or a <see cref="RemoveCommand"/> whose containing element is to be added.</param>
		internal void BroadcastErase(INCommand command)
		{
			// Builds the JSON for one command and sends it through BroadcastObject. Command types
			// other than Add and Remove leave json null, so nothing is sent for them.
			if (command != null)
			{
				FrameworkElement element = null;
				JObject json = null;
				switch (command.Type)
				{
					case CommandTypes.Add:
						Console.WriteLine("Add command");
						element = ((AddCommand)command).Element;
						json = ElementConverter.GetJSON(element as GroupCanvas, 0); // 0 is the default pageIndex
						break;
					case CommandTypes.Remove:
						Console.WriteLine("Erase command");
						// Remark: We expect all removal commands from erasers go straight to the group 
						// TopMost-Parent hierarchy level
						element = ((RemoveCommand)command).Element as FrameworkElement;
						// A bare Path is not a GroupCanvas, so its removal is described by the
						// panel that contained it (the command's Receiver) instead.
						if (element is System.Windows.Shapes.Path)
						{
							json = ElementConverter.GetRemoveJSON(((RemoveCommand)command).Receiver as GroupCanvas);
						}
						else
						{
							json = ElementConverter.GetRemoveJSON(element as GroupCanvas);
						}
						break;
				}

				if (json != null)
				{
					BroadcastObject(json);
				}
			}
		}

		/// <summary>
		/// Opens the file-name dialog. The exportFileInput guard keeps a second click from opening
		/// another one while it is shown.
		/// </summary>
		private void TopMenu_ExportFileInputClicked(object sender, string e)
		{
			if (exportFileInput == null)
			{

				var dialogHolder = new EmptyDialog();

				exportFileInput = new KExportFileInput(dialogHolder, this);
				// isExport records whether the dialog closed because the user chose to export. The
				// Closed handler reads it so that an export does not also rename the board.
				var isExport = false;
				if (exportFileInput != null)
				{
					exportFileInput.ExportFilenameEvt += (obj, args) =>
					{
						TopMenu_FileNameRcvd(this, args);
						isExport = true; dialogHolder.Close();

					};
					exportFileInput.ShareFileEvt += ShareFile_InputHandler;
					exportFileInput.ExportFilename = e;
					dialogHolder.Closed += (c, d) =>
					{
						WinGadgetsHelper.HideOnScreenKeyboard();
						if (!isExport)
						{
							isExport = false;
							// Closing without exporting treats the entered name as a rename. Only
							// the new name is trimmed at the end, so a name that differs from the
							// current one only by trailing spaces does not trigger a rename.
							if (exportFileInput != null && !string.IsNullOrEmpty(exportFileInput.ExportFilename))
							{
								if (TopMenuClassToolbar.IsLocalBoard)
								{
									if (TopMenuClassToolbar.LessonNameText.Text != exportFileInput.ExportFilename.TrimEnd())
									{
										// A local board is saved in full under the new name in the
										// user's Personal folder as "<name>.enb". The old file is
										// deleted only when its path differs case-insensitively
										// from the new one, and then the board is reopened from
										// the new file.
										var filePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\" + exportFileInput.ExportFilename + ".enb";
										BottomMenu.SaveAllPages(filePath);
										if (File.Exists(TopMenuClassToolbar.LocalBoardPath) && !string.Equals(TopMenuClassToolbar.LocalBoardPath, filePath, StringComparison.OrdinalIgnoreCase))
										{
											File.Delete(TopMenuClassToolbar.LocalBoardPath);
										}
										TopMenuClassToolbar.LessonNameText.Text = exportFileInput.ExportFilename;
										TopMenuClassToolbar.LocalBoardPath = filePath;
										OpenLocalBoard(new BoardDetails { BoardId = filePath, BoardName = exportFileInput.ExportFilename, IsLocal = true });

									}
								}
								else
								{
									if (TopMenuClassToolbar.LessonNameText.Text != exportFileInput.ExportFilename.TrimEnd())
									{
										// A remote rename completes through a callback.
										// Dispatcher.Invoke moves the label update onto the UI
										// thread, and the label changes only when the result
										// reports success (Item1), using the name it returns
										// (Item2).
										RenameWhiteboard(FlowMan.FlowId, exportFileInput.ExportFilename, (s, ret) =>
										{
											this.Dispatcher.Invoke(() =>
											{
												if (ret.Item1)
												{
													TopMenuClassToolbar.LessonNameText.Text = ret.Item2;
												}
											});
										});
									}
								}
							}
						}
						// Setting the field back to null after any close lets the next click open
						// a fresh dialog.
						exportFileInput = null;
					};
					dialogHolder.SetMainAreaChild(exportFileInput);
					TopGrid.Children.Add(dialogHolder);
					dialogHolder.Show();
				}
			}
		}

		/// <summary>
		/// Shares the board as a PDF. Without internet access it stops before exporting anything.
		/// </summary>
		private void ShareFile_InputHandler(object sender, ExportFilenameEventArgs args)
		{
			if (!NetworkHelper.GetIsInternetAccessAvailable())
			{
				MessageBox.Show(LangSource.Get("NoInternet"), LangSource.Get("NoInternetCaption"), MessageBoxButton.OK);
				return;
			}

			// The export must run first: PushPDFFile uploads BottomMenu.PDFFilePath, and an empty
			// path after export means no dialog is opened.
			BottomMenu.ExportAll(FileTypes.PDF, args.FileName);

			if (!string.IsNullOrEmpty(BottomMenu.PDFFilePath))
			{

				// The upload is started and not awaited, so the dialog below opens while it is
				// still running. The upload reaches exportPdfPanel only through null-conditional
				// calls, so it skips the panel once its dialog has closed.
				PushPDFFile();

				var dialogHolder = new EmptyDialog();

				exportPdfPanel = new KExportPdfFile(dialogHolder);
				dialogHolder.Closed += (c, d) =>
				{

					WinGadgetsHelper.HideOnScreenKeyboard();
					exportPdfPanel = null;
				};
				exportPdfPanel.DesktopMode += (c, d) =>
				{
					BottomMenu.ToDesktop();
				};

				dialogHolder.SetMainAreaChild(exportPdfPanel);
				TopGrid.Children.Add(dialogHolder);
				dialogHolder.Show();
			}
		}

		private void TopMenu_FileNameRcvd(object sender, ExportFilenameEventArgs e)
		{
			OpenExportTypeCtrl(e.FileName);
		}

		/// <summary>
		/// Opens the export-type panel for the given file name. The exportPanel field prevents a
		/// second panel until the current dialog closes.
		/// </summary>
		private void OpenExportTypeCtrl(string filename)
		{
			if (exportPanel == null)
			{
				var dialogHolder = new EmptyDialog();

				exportPanel = new KExportPanel(dialogHolder, this, filename);
				exportPanel.ExportEvt += ExportPanel_ExportEventHandler;
				dialogHolder.Closed += (c, d) =>
				{
					WinGadgetsHelper.HideOnScreenKeyboard();
					exportPanel = null;
				};
				dialogHolder.SetMainAreaChild(exportPanel);
				TopGrid.Children.Add(dialogHolder);
				dialogHolder.Show();
			}
		}


		/// <summary>
		/// Exports all pages with the file type and name chosen in the panel.
		/// </summary>
		private void ExportPanel_ExportEventHandler(object sender, FileExportEventArgs args)
		{
			BottomMenu.ExportAll(args.FileType, args.FileName);
		}

		/// <summary>
		/// Uploads in two steps: first it requests an upload target (uploadUrl, fileUrl, fileCode),
		/// then it streams the exported PDF to uploadUrl. If either step fails, it shows a message,
		/// stops the loading animation and closes the panel. On success, it shows a QR code built
		/// from fileUrl and fileCode.
		/// </summary>
		private async void PushPDFFile()
		{
			var responseModel = await new ExportPDFViewModel().exportPdfFile();
			if (responseModel == null || !responseModel.IsSuccessStatusCode || responseModel.Content == null)
			{
				MessageBox.Show("Upload failed.", "Media upload", MessageBoxButton.OK);
				exportPdfPanel?.StopLoadingAnimation();
				exportPdfPanel?.Close();
				return;
			}
			var uploadResponse = responseModel.Content;
			if (uploadResponse != null)
			{
				var uploadAsync = await MediaAsyncUploader.UploadPDFFileStream(uploadResponse.uploadUrl, BottomMenu.PDFFilePath);
				if (uploadAsync.success)
				{
					exportPdfPanel?.GenerateQRCode(uploadResponse.fileUrl, uploadResponse.fileCode);
					exportPdfPanel?.StopLoadingAnimation();
				}
				else
				{
					MessageBox.Show("Upload failed.", "Media upload", MessageBoxButton.OK);
					exportPdfPanel?.StopLoadingAnimation();
					exportPdfPanel?.Close();
				}
			}
		}


		/// <summary>
		/// Opens the library browser in drop mode. Items dropped from it go through Item_Dropped
		/// like any other drop.
		/// </summary>
		private void librarytarget_DoubleClicked(object sender, EventArgs e)
		{
			var dialogHolder = new EmptyDialog();
			var content = new LocalCategoryBrowser(dialogHolder, this, true);
			dialogHolder.SetMainAreaChild(content);

			content.IsDropping = true;
			content.Dropped += Item_Dropped;
			content.ImageGrid.ToDesktopRequested += (c, d) =>
			{
				BottomMenu.ToDesktop();
			};
			TopGrid.Children.Add(dialogHolder);
			dialogHolder.Show();
		}

		/// <summary>
		/// The text element that started the search is removed from the canvas. When it sits inside
		/// a group, the top-most group containing it is removed instead.
		/// </summary>
		private void librarytarget_ImageSearchStarted(object sender, ImageSearchStartedEventArgs args)
		{
			FrameworkElement element = args.Text;
			if (element.Parent != null && element.Parent is GroupCanvas)
			{
				element = GroupCanvas.GetTopMostGroupParent(element.Parent as GroupCanvas) as FrameworkElement;
			}
			QUATELORCanvas.Remove(element);
		}

		/// <summary>
		/// Opens the library browser already showing the search results for the given keyword, with
		/// drops routed to Item_Dropped.
		/// </summary>
		private void librarytarget_ImageResultDropped(object sender, ImageResultDroppedEventArgs args)
		{
			var dialogHolder = new EmptyDialog();
			var content = new LocalCategoryBrowser(dialogHolder, this, false);
			dialogHolder.SetMainAreaChild(content);

			content.IsDropping = true;
			content.Dropped += Item_Dropped;
			content.ShowSearchResults(args.Results, args.Keyword);

			TopGrid.Children.Add(dialogHolder);
			dialogHolder.Show();
		}

		private void templatetarget_DoubleClicked(object sender, EventArgs e)
		{
			var dialogHolder = new EmptyDialog();
			var content = new LocalTemplateBrowser(dialogHolder, this);
			dialogHolder.SetMainAreaChild(content);

			content.IsDropping = true;
			content.Dropped += Item_Dropped;

			TopGrid.Children.Add(dialogHolder);
			dialogHolder.Show();
		}


		private void imagedroptarget_ImageSearchStarted(object sender, ImageSearchStartedEventArgs args)
		{
			FrameworkElement element = args.Text;
			if (element.Parent != null && element.Parent is GroupCanvas)
			{
				element = GroupCanvas.GetTopMostGroupParent(element.Parent as GroupCanvas) as FrameworkElement;
			}
			QUATELORCanvas.Remove(element);
		}

		/// <summary>
		/// Only one online search panel can exist, tracked by UniSearch. It is hosted in ViewGrid,
		/// not TopGrid like the other dialogs.
		/// </summary>
		private void imagedroptarget_ImageResultDropped(object sender, ImageResultDroppedEventArgs args)
		{
			if (UniSearch == null)
			{
				IEmptyDialog dialogHolder = new EmptyDialog();
				dialogHolder.Closed += dialogHolder_Closed;
				UniSearch = new OnlineMediaSearch(dialogHolder, this);
				UniSearch.Keyword = args.Keyword;
				dialogHolder.SetMainAreaChild(UniSearch);

				UniSearch.SetResult(args.Results);

				UniSearch.Dropped += Item_Dropped;

				ViewGrid.Children.Add(dialogHolder as FrameworkElement);
			}
		}

		/// <summary>
		/// Detaching both handlers stops a closed picker from forwarding further drops to
		/// Item_Dropped.
		/// </summary>
		private void search_Closed(object sender, EventArgs e)
		{
			(sender as ImagePicker).Dropped -= Item_Dropped;
			(sender as ImagePicker).Closed -= search_Closed;
		}



		/// <summary>
		/// Applies a loaded flow board: it hands the response to FlowMan, switches to the board and
		/// shows the non-local UI. Mouse pointer sharing starts only when the board is published.
		/// </summary>
		private void Content_FlowBoardRespEvt(object sender, ViewModels.FlowBoardRespWrapper e)
		{
			FlowMan.FlowBoardResponseRecvd(e.FlowBoardResp, e.ClassName);
			SwitchToBoard(e.ClassName, e.FlowBoardResp.isPublished, e.FlowBoardResp.isOnline);
			HideonLocalBoard(false);

			if (Convert.ToBoolean(e.FlowBoardResp.isPublished))
			{
				StartMousePointer();
			}
			else
			{
				StopMousePointer();
			}
		}

		private void HandleMousePointerOnGlobalCollabStateChange(bool enabled)
		{
			if (enabled)
			{
				StartMousePointer();
			}
			else
			{
				StopMousePointer();
			}
		}

		/// <summary>
		/// Only a user being disabled has an effect here: that user's pointer is removed, and
		/// nothing happens when a user is enabled.
		/// </summary>
		private void HandleMousePointerOnUserCollabStateChange(string userId, bool enabled)
		{
			if (!enabled)
			{
				RemoveMousePointer(userId);
			}
		}

		public void Content_PageSelected(object sender, string pageIdentifier)
		{
			BottomMenu.SelectPageByIdentifier(pageIdentifier);
		}

		/// <summary>
		/// Replaces the page set rather than appending to it. Existing pages are deleted first,
		/// then one page is added per identifier in list order. A null or empty list leaves no
		/// pages.
		/// </summary>
		public void PageCollection_Added(object sender, List<String> pageColl)
		{
			DeleteAllPages();
			if (pageColl != null && pageColl.Count > 0)
			{
				foreach (String str in pageColl)
				{
					AddNewPage(str);
				}
			}
		}

		/// <summary>
		/// Places a dropped element on the canvas of the page stored on it.
		/// </summary>
		public void Item_Dropped(object sender, DropLayerEventArgs args)
		{
			KLessonInfoGrid.Visibility = Visibility.Collapsed;
			System.Console.WriteLine("drop sender is:" + sender);
			// A WPF element can have only one parent, so it is detached from its previous panel
			// before QUATELORCanvas.Add.
			if (args.DroppedElement.Parent != null && args.DroppedElement.Parent is Panel)
			{
				(args.DroppedElement.Parent as Panel).Children.Remove(args.DroppedElement);
			}

			var pageId = UIElementProperties.GetPageProperty(args.DroppedElement);
			BottomMenu.SetPageCanvas(pageId);

			if (args.DroppedElement != null)
			{
				// The select tool is switched on, and the element is moved to the drop point
				// before it is added and faded in.
				TriggerSelectButton();
				TELVAREN.WPF.Controls.Helpers.TransformHelper.Transform(args.DroppedElement, args.DropPosition.X, args.DropPosition.Y);
				QUATELORCanvas.Add(args.DroppedElement);
				AnimationHelper.AppearSmoothly(args.DroppedElement);
			}
			// Only videos with a non-empty path get the screen-capture handler.
			if (args.DroppedElement is HttpsVideo && !string.IsNullOrEmpty((args.DroppedElement as HttpsVideo).Path))
			{
				(args.DroppedElement as HttpsVideo).ScreenCaptured += HttpsVideo_ScreenCaptured;
			}
			// Dropped groups can contain item actions at any depth. Each action found in the whole
			// tree is wired so it can drop further items and open the browser.
			if(args.DroppedElement is GroupCanvas)
			{
				IList<FrameworkElement> allChild = new List<FrameworkElement>();
				GroupCanvas.GetAllTreeChildren(args.DroppedElement as GroupCanvas, allChild, typeof(ItemActionWrapper));
				foreach (FrameworkElement element in allChild)
				{
					if (element is ItemActionWrapper)
					{
						ItemActionWrapper wrapper = element as ItemActionWrapper;
						if (wrapper.Action != null)
						{
							wrapper.Action.ItemDropped += Item_Dropped;
							wrapper.Action.OpenBrowserEvent += Itemaction_OpenBrowserEvent;
						}
					}
				}
			}
		}
		#endregion

		private void FlowMenu_ItemsUnGrouped(object sender, UnGroupingEventArgs args)
		{
			AddDone(new UnGroupCommand(args.Group, args.Children, QUATELORCanvas.ItemCanvas));
		}

		/// <summary>
		/// The children are copied into a separate list because Children is a live collection. The
		/// command keeps the membership as it was at grouping time. A null group records nothing.
		/// </summary>
		private void FlowMenu_ItemsGrouped(object sender, GroupingEventArgs args)
		{
			IList<FrameworkElement> oldElems = new List<FrameworkElement>();
			if (args.Group != null)
			{
				foreach (FrameworkElement elem in args.Group.Children)
				{
					oldElems.Add(elem);
				}

				AddDone(new GroupCommand(args.Group, oldElems, QUATELORCanvas.ItemCanvas));
			}
		}

		/// <summary>
		/// A z-order change on a group also restores each child's previous z-index, but only when
		/// ZIndexList has exactly one entry per child. Example: a group with 3 children and a
		/// 3-entry list gives 4 commands; a 2-entry list gives only the target's command. All of
		/// them are one undo step.
		/// </summary>
		private void FlowMenu_ZPositionChanged(object sender, ZPositionEventArgs args)
		{
			CommandList cmds = new CommandList();
			if (args.Target is GroupCanvas && args.ZIndexList.Count == (args.Target as GroupCanvas).Children.Count)
			{
				GroupCanvas groupElement = args.Target as GroupCanvas;
				for (int i = 0; i < groupElement.Children.Count; i++)
				{
					cmds.Add(new ZPositionCommand((groupElement.Children[i]) as FrameworkElement, args.NewZIndex, args.ZIndexList[i]));
				}
			}
			cmds.Add(new ZPositionCommand(args.Target, args.NewZIndex, args.PrevZIndex));
			AddDone(cmds);

		}

		/// <summary>
		/// The new and the old brush are both stored so undo can put back the previous fill.
		/// </summary>
		private void FillBucket_BrushApplied(object source, BrushAppliedEventArgs args)
		{
			AddDone(new BrushCommand(args.TargetElement, args.NewBrush, args.OldBrush, true));
		}

		/// <summary>
		/// Handles one erased path during a gesture. It removes what the erase leaves behind, adds
		/// the surviving fragments, and buffers each change in EraseCommandBuffer for
		/// Eraser_StrokeEraseCompleted. Nothing is broadcast here.
		/// </summary>
		private void Eraser_StrokeErased(object source, StrokeErasedEventArgs args)
		{
			if (args.ErasedPath != null && args.ErasedPath.Parent != null && args.ErasedPath.Parent is Panel)
			{
				int zIndex = Panel.GetZIndex(args.ErasedPath);
				Panel tempParent = null, tempChild = null;
				if (args.ErasedPath.Parent is GroupCanvas)
				{
					// When the top-most group is the same panel as the one
					// GetTopMostGroupParentWithOneChild returns, that group is the one being
					// removed. Fragments then go onto ItemCanvas instead.
					tempParent = GroupCanvas.GetTopMostGroupParent(args.ErasedPath.Parent as GroupCanvas);
					tempChild = GroupCanvas.GetTopMostGroupParentWithOneChild(args.ErasedPath.Parent as GroupCanvas);
					if (tempParent == tempChild)
					{
						tempParent = QUATELORCanvas.ItemCanvas;
					}
					// The removed unit is that group when it still has a parent panel; otherwise
					// it is the path itself, taken from its direct parent.
					if (tempChild != null && tempChild.Parent != null && tempChild.Parent is Panel)
					{
						Panel parent = (tempChild.Parent as Panel);
						parent.Children.Remove(tempChild);
						EraseCommandBuffer.Add(new RemoveCommand(parent, tempChild));
					}
					else
					{
						tempChild = args.ErasedPath.Parent as Panel;
						tempChild.Children.Remove(args.ErasedPath);
						EraseCommandBuffer.Add(new RemoveCommand(tempChild, args.ErasedPath));
					}
				}
				else
				{
					tempParent = args.ErasedPath.Parent as Panel;
					QUATELORCanvas.ItemCanvas.Children.Remove(args.ErasedPath);
				}
				// Fragments placed in a group take the group's z-index rather than the erased
				// path's.
				if (tempParent is GroupCanvas)
				{
					zIndex = Panel.GetZIndex(tempParent);
				}
				if (args.AddedPaths.Count > 0)
				{
					foreach (DropLayerEventArgs dLEA in args.AddedPaths)
					{
						if (dLEA.DroppedElement != null && dLEA.DroppedElement is System.Windows.Shapes.Path
							&& dLEA.PathPoints != null && dLEA.PathPoints.Count > 0 && tempParent != null)
						{
							// Each surviving fragment is wrapped in its own fixed group. The
							// fragment's Tag is copied onto the wrapper, because the completion
							// handler and BroadcastErase identify elements through the group and
							// its Tag.
							GroupCanvas newCanvas = new GroupCanvas();
							newCanvas.IsFixedGroup = true;
							newCanvas.Children.Add(dLEA.DroppedElement);
							if (dLEA.DroppedElement.Tag != null && newCanvas.Tag == null)
							{

								newCanvas.Tag = dLEA.DroppedElement.Tag;
							}
							tempParent.Children.Add(newCanvas);
							Panel.SetZIndex(newCanvas, zIndex);
							EraseCommandBuffer.Add(new AddCommand(newCanvas, tempParent));
						}
					}
				}
				else
				{
					// When the erase leaves no fragments and the enclosing group is now empty, the
					// group is removed too, and that removal is buffered.
					if (tempParent.Children.Count == 0 && tempParent is GroupCanvas
						&& tempParent.Parent != null && tempParent.Parent is Panel)
					{
						Panel panel = (tempParent.Parent as Panel);
						panel.Children.Remove(tempParent);
						EraseCommandBuffer.Add(new RemoveCommand(panel, tempParent));

					}
				}
			}

		}

		private void FlowMenu_TransformCompleted(object sender, ItemTransformedEventArgs args)
		{

		}

		/// <summary>
		/// Each transform step refreshes the transformed item.
		/// </summary>
		private void FlowMenu_ItemTransformed(object sender, ItemTransformedEventArgs args)
		{
			InvalidateItems(args.TransformedItem);
		}

		/// <summary>
		/// Adds the recognized element as it is. Unlike Item_Dropped, this handler does not detach,
		/// move or animate the element.
		/// </summary>
		private void InkReco_Dropped(object sender, DropLayerEventArgs args)
		{
			QUATELORCanvas.Add(args.DroppedElement);
		}

		/// <summary>
		/// Shows the menus again and repositions them to the transformed item before the transform
		/// is handled.
		/// </summary>
		private void ScaleRotateMenu_TransformCompleted(object sender, ItemTransformedEventArgs args)
		{
			FlowMenu.Visibility = Visibility.Visible;
			FlowTransform.Visibility = Visibility.Visible;
			FlowMenu.ApplyPosition();
			FlowTransform.ApplyPosition();
			HandleTransform(args);
		}

		/// <summary>
		/// Hidden keeps the menus' layout space while they are invisible during the transform.
		/// </summary>
		private void ScaleRotateMenu_TransformStarted(object sender, EventArgs e)
		{
			FlowMenu.Visibility = Visibility.Hidden;
			FlowTransform.Visibility = Visibility.Hidden;
		}

		/// <summary>
		/// Only a Path that has points becomes a stroke. Its first point is passed to AddStroke,
		/// and the stroke is then moved to the front.
		/// </summary>
		private void InkOverlay_Dropped(object sender, DropLayerEventArgs args)
		{
			if (args.DroppedElement != null && args.DroppedElement is System.Windows.Shapes.Path
				&& args.PathPoints != null && args.PathPoints.Count > 0)
			{
				AddStroke(args.PathPoints[0], args.DroppedElement, null, true);
				ZPositionHelper.AdjustZOrder(args.DroppedElement, RelativeZPosition.Front);
			}
		}

		#region MyRegion

		/// <summary>
		/// This is the single point where undo steps reach the history kept by MenuMan.
		/// </summary>
		public void AddDone(INCommand cmd)
		{
			MenuMan.AddDone(cmd);
		}

		public void AddToTopCanvas(FrameworkElement e)
		{
			this.TopCanvas.Children.Add(e);
		}

		public void AddToTopGrid(FrameworkElement e)
		{
			this.TopGrid.Children.Add(e);
		}
		#endregion
	}
}
