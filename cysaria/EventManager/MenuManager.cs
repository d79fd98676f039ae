/*
 * Connects the bottom menu, undo/redo bar and background bar to the main window's drawing canvas,
 * and keeps a separate undo history for each item canvas panel. The constructor builds an NCanvas,
 * wraps it in a lasso selector and uses that wrapper as the working canvas. Undo, redo, activity
 * replay and AddDone all look up the history worker for whatever ItemCanvas the canvas exposes at
 * call time. Because every lookup is guarded by ContainsKey, the page add and delete handlers must
 * keep the dictionary in step, or actions on a page are silently not recorded. Activity replay
 * undoes every step, then redoes one step every 500 ms until none are left.
 */
using CefSharp.Wpf;
using TELVAREN.QUATELOR.ScratchPad.Composition;
using TELVAREN.QUATELOR.ScratchPad.DropLayer;
using TELVAREN.QUATELOR.ScratchPad.Helpers;
using TELVAREN.QUATELOR.ScratchPad.Toolbars;
using TELVAREN.QUATELOR.ScratchPad.UndoRedo;
using TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.WPF.Controls.Dialogs;
using TELVAREN.WPF.Controls.DropLayer;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Interfaces;
using TELVAREN.Web.Flow.ApiModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using TELVAREN.WPF.Controls;
using System.Windows.Controls.Primitives;

namespace TELVAREN.QUATELOR.ScratchPad.EventManager
{
    public class MenuManager
    {
        public MainMenu BottomMenu { get; set; }        
        public KBackgroundBar BackgroundBar { get; set; }
        public KUndoRedoBar UndoRedoMenu { get; set; }
        /// <summary>
        /// Backing field for QUATELORCanvas. The constructor sets it to the lasso selector rather
        /// than the raw NCanvas, so adding and selecting items go through the decorator.
        /// </summary>
        private INCanvas _QUATELORCanvas;
        public INCanvas QUATELORCanvas
        {
            get { return _QUATELORCanvas; }
            set { _QUATELORCanvas = value; }
        }
        /// <summary>
        /// Main window that supplies the text overlay, page menu and top grid used by the handlers
        /// below.
        /// </summary>
        private MainWindow Main;

        /// <summary>
        /// Gets or sets the history.
        /// </summary>
        /// <value>
        /// The history.
        /// </value>
        public IDictionary<Panel, AbstractHistoryWorker> History { get; set; }
        /// <summary>
        /// Gets or sets the lasso selector.
        /// </summary>
        /// <value>
        /// The lasso selector.
        /// </value>
        public LassoSelectionDecorator LassoSelector { get; set; }
        /// <summary>
        /// Read through to the main window on every access, so it always returns the window's
        /// current overlay.
        /// </summary>
        public TextLayer TextOverlay
        {
            get { return Main.TextOverlay; }
        }
        public PageMenu PageMenuBar
        {
            get { return Main.PageMenuBar; }
        }
        /// <summary>
        /// The order matters: the canvas must exist before it is handed to BottomMenu, and the
        /// first history entry must exist before any handler can record or undo.
        /// </summary>
        public MenuManager(MainWindow main, MainMenu bottommenu, KUndoRedoBar undoRedoBar, KBackgroundBar backgroundBar)
        {
            Main = main;
            BottomMenu = bottommenu;
            UndoRedoMenu = undoRedoBar;
            BackgroundBar = backgroundBar;
            //create a composite quatelor canvas for the main window
            NCanvas compCanvas = new NCanvas(Main);

            //create a lasso selector to handle multiple selections
            LassoSelector = new LassoSelectionDecorator(compCanvas);

            //assign the quatelor canvas
            QUATELORCanvas = LassoSelector;

            //set the root window in the bottommenu
            BottomMenu.RootWindow = main;
            BottomMenu.QUATELORCanvas = QUATELORCanvas;

            //create an instance of dictionary to store history
            History = new Dictionary<Panel, AbstractHistoryWorker>();
            //add the history for the first canvas
            History.Add(QUATELORCanvas.ItemCanvas, new HistoryWorker());

            // The undo/redo bar and the bottom menu raise their undo and redo events into the same
            // two handlers.
            this.UndoRedoMenu.UndoClicked += new EventHandler(BottomMenu_UndoClicked);
            this.UndoRedoMenu.RedoClicked += new EventHandler(BottomMenu_RedoClicked);
            this.BottomMenu.UndoClicked += new EventHandler(BottomMenu_UndoClicked);
            this.BottomMenu.RedoClicked += new EventHandler(BottomMenu_RedoClicked);
            this.BottomMenu.ActivityReplayClicked += new EventHandler(ActivityReplay_Clicked);
            this.BottomMenu.PageAdded += new EventHandler(BottomMenu_PageAdded);
            this.BottomMenu.PageDeleting += new EventHandler(BottomMenu_PageDeleting);
            this.BottomMenu.PageSwitched += new EventHandler(BottomMenu_PageSwitched);
            this.BottomMenu.ItemImported += new DropLayerEventHandler(BottomMenu_ItemImported);
            this.BottomMenu.ScreenShotDropped += new DropLayerEventHandler(BottomMenu_ScreenShotDropped);
            this.BottomMenu.SwitchedToDesktop += new EventHandler(BottomMenu_SwitchedToDesktop);
            this.BottomMenu.DialogDropped += new DropLayerEventHandler(BottomMenu_DialogDropped);
            this.BottomMenu.DialogRemoved += new EventHandler(BottomMenu_DialogRemoved);
            this.BottomMenu.SortGridDropped += new DropLayerEventHandler(BottomMenu_SortGridDropped);
            this.BottomMenu.SetBackgroundEvent += new EventHandler<PageBackground>(BottomMenu_SetBackgroundEvent);
            // This starting value is overwritten by GetUndoSteps or GetRedoSteps before the replay
            // reads it.
            ActivityReplaySteps = 10;
            dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
            // One redo per 500 ms tick, so replaying 6 recorded steps takes about 3 seconds.
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            dispatcherTimer.Tick += new EventHandler(worker_ActivityReplay);

        }

        /// <summary>
        /// The PageBackground argument is not read; the background bar reapplies its last selected
        /// brush instead.
        /// </summary>
        private void BottomMenu_SetBackgroundEvent(object sender, PageBackground pageBackground)
        {
            BackgroundBar.ApplyLastSelectedBrushForCanvas();
        }

        /// <summary>
        /// Hides the bottom menu, shows the page menu with the dropped sort grid, and blurs the
        /// canvas behind it.
        /// </summary>
        private void BottomMenu_SortGridDropped(object sender, DropLayerEventArgs args)
        {
            BottomMenu.SlideOut();
            Main.AddToTopGrid(args.DroppedElement);
            PageMenuBar.SlideIn();
            // PageGrid is assigned before FadeIn because FadeIn is called through that property.
            PageMenuBar.PageGrid = (args.DroppedElement) as SortGrid;
            PageMenuBar.PageGrid.FadeIn();
            // This blurs the main window's own QUATELORCanvas property, not this manager's lasso
            // wrapper.
            Main.QUATELORCanvas.ItemCanvas.Effect = new BlurEffect();
        }

        private void BottomMenu_DialogDropped(object sender, DropLayerEventArgs args)
        {
            Main.AddToTopGrid(args.DroppedElement);
            // Only elements that implement IAnimateable get an explicit Show call; others are just
            // added to the grid.
            if (args.DroppedElement is IAnimateable)
            {
                (args.DroppedElement as IAnimateable).Show();
            }
            // Raises the dialog to the top of the z-order so it sits above the other top-grid
            // content.
            ZPositionHelper.AdjustZOrder(args.DroppedElement, TELVAREN.QUATELOR.ScratchPad.Helpers.RelativeZPosition.Top);
        }
        private void BottomMenu_DialogRemoved(object sender, EventArgs args)
        {
            // The sender is the element taken out of the top grid; if it is not a
            // FrameworkElement, null is passed.
            Main.RemoveFromTopGrid(sender as FrameworkElement);
        }

        private void BottomMenu_SwitchedToDesktop(object sender, EventArgs e)
        {
            TextOverlay.FinishTexting();
        }

        /// <summary>
        /// Switches to whiteboard and select mode, then centres the screenshot on the screen and
        /// records it for undo.
        /// </summary>
        public void BottomMenu_ScreenShotDropped(object sender, DropLayerEventArgs args)
        {
            //switch to whiteboard mode
            Main.LoginToolbar.WhiteboardBtn.IsChecked = true;
            Main.TriggerSelectButton();
            if (args.DroppedElement != null)
            {
                args.DroppedElement.Margin = new System.Windows.Thickness(0);
                var size = args.DroppedElement.GetSizeOf();
                // Centring offset: on a 1920x1080 screen an 800x600 shot is moved to (560, 240).
                args.DroppedElement.Transform((StaticHelper.ScreenWidth - size.Width) / 2, (StaticHelper.ScreenHeight - size.Height) / 2);
                args.DroppedElement.IsManipulationEnabled = true;
                QUATELORCanvas.Add(args.DroppedElement);
                // After Add, the element's Parent is treated as a GroupCanvas, and both the
                // selection and the AddCommand use that wrapper.
                QUATELORCanvas.Select(args.DroppedElement.Parent as GroupCanvas, true);
                // Recording the add lets undo remove the screenshot again.
                AddDone(new AddCommand(args.DroppedElement.Parent as GroupCanvas, QUATELORCanvas.ItemCanvas));
            }
        }

        /// <summary>
        /// Imported items are added and animated but not passed to AddDone, so this handler records
        /// no undo entry for them.
        /// </summary>
        private void BottomMenu_ItemImported(object sender, DropLayerEventArgs args)
        {
            if (args.DroppedElement != null)
            {
                args.DroppedElement.HorizontalAlignment = HorizontalAlignment.Left;
                QUATELORCanvas.Add(args.DroppedElement);
                AnimationHelper.AppearSmoothly(args.DroppedElement);
                Main.TriggerSelectButton();
            }
        }

        #region Toolbar events
        #region Undo and Redo event handlers

        private void BottomMenu_UndoClicked(object sender, EventArgs e)
        {
            // Clears the selection before the history changes what the canvas holds.
            QUATELORCanvas.DeselectAll();
            if (History.ContainsKey(QUATELORCanvas.ItemCanvas))
            {
                History[QUATELORCanvas.ItemCanvas].Undo();
                // LastCommand is read after Undo, and isUndo is true so the broadcast knows the
                // direction.
                HandleUndoRedoBroadcast(History[QUATELORCanvas.ItemCanvas].LastCommand, true);
            }
        }

        private void BottomMenu_RedoClicked(object sender, EventArgs e)
        {
            QUATELORCanvas.DeselectAll();
            if (History.ContainsKey(QUATELORCanvas.ItemCanvas))
            {
                History[QUATELORCanvas.ItemCanvas].Redo();
                HandleUndoRedoBroadcast(History[QUATELORCanvas.ItemCanvas].LastCommand, false);
            }
        }

        /// <summary>
        /// Forwards an undone or redone add or remove to the main window. Add and Remove commands
        /// differ only in the last argument passed (true or false); any other command type or null
        /// is ignored.
        /// </summary>
        private void HandleUndoRedoBroadcast(INCommand command, bool isUndo)
        {
            if (command != null)
            {
                switch (command.Type)
                {
                    case CommandTypes.Add:
                        {
                        System.Console.WriteLine("Add command undo:" + isUndo.ToString());
                            var ADDCommand = command as AddCommand;
                        if (ADDCommand != null)
                        {
                            var element = ADDCommand.Element;
                                Main.BroadcastUndo(element, isUndo, true);
                        }
                        break;
                        }
                    case CommandTypes.Remove:
                        {
                            System.Console.WriteLine("Add command redo:" + isUndo.ToString());
                            var ADDCommand = command as RemoveCommand;
                            if (ADDCommand != null)
                            {
                                var element = ADDCommand.Element;
                            // The removed element is cast to FrameworkElement and may arrive as
                            // null if it is some other type.
                            Main.BroadcastUndo(element as FrameworkElement, isUndo, false);
                            }
                            break;
                        }
                    default:
                        break;
                }
            }
        }
        #endregion

        #region Activity Replay event handlers

        /// <summary>
        /// Count of history steps still to be undone or redone in the current replay.
        /// </summary>
        private int ActivityReplaySteps;
        private System.Windows.Threading.DispatcherTimer dispatcherTimer;

        /// <summary>
        /// When the replay button is checked, every undo step is undone at once and the timer
        /// starts redoing them one by one. When it is unchecked, the timer stops and all remaining
        /// redo steps are applied at once. Example: with 4 undo steps, the canvas empties, and
        /// ticks at 0.5, 1.0, 1.5 and 2.0 s restore one step each.
        /// </summary>
        private void ActivityReplay_Clicked(object sender, EventArgs e)
        {
            if (BottomMenu.ActivityReplayBtn.IsChecked == true)
            {
                QUATELORCanvas.DeselectAll();
                if (History.ContainsKey(QUATELORCanvas.ItemCanvas))
                {
                    this.ActivityReplaySteps = History[QUATELORCanvas.ItemCanvas].GetUndoSteps();
                    History[QUATELORCanvas.ItemCanvas].Undo(this.ActivityReplaySteps);
                }
                // The IsEnabled check avoids calling Start on a timer that is already running.
                if (!dispatcherTimer.IsEnabled)
                {
                    dispatcherTimer.Start();
                }
            }
            else
            {
                if (dispatcherTimer.IsEnabled)
                {
                    dispatcherTimer.Stop();
                }
                Application.Current.Dispatcher.Invoke(new System.Action(() =>
                {
                    if (History.ContainsKey(QUATELORCanvas.ItemCanvas))
                    {
                        this.ActivityReplaySteps = History[QUATELORCanvas.ItemCanvas].GetRedoSteps();
                        History[QUATELORCanvas.ItemCanvas].Redo(this.ActivityReplaySteps);
                    }
                }));
            }
        }

        /// <summary>
        /// Timer tick: redoes one step, then stops the replay once nothing is left to redo.
        /// </summary>
        private void worker_ActivityReplay(object sender, EventArgs e)
        {
            if (History.ContainsKey(QUATELORCanvas.ItemCanvas))
            {
                History[QUATELORCanvas.ItemCanvas].Redo();
            }
            // The count is recomputed after the redo; a page with no history entry yields 0, which
            // also ends the replay.
            ActivityReplaySteps = History.ContainsKey(QUATELORCanvas.ItemCanvas) ? History[QUATELORCanvas.ItemCanvas].GetRedoSteps() : 0;
            if (ActivityReplaySteps <= 0 && dispatcherTimer.IsEnabled)
            {
                dispatcherTimer.Stop();
                // Unchecks the button so the next click starts a new replay rather than running
                // the stop branch.
                BottomMenu.ActivityReplayBtn.IsChecked = false;
            }
        }

        #endregion

        #region Page Management event handlers

        private void BottomMenu_PageSwitched(object sender, EventArgs e)
        {
            // Clears the selection so nothing stays selected across the page change.
            QUATELORCanvas.DeselectAll();
        }

        private void BottomMenu_PageDeleting(object sender, EventArgs e)
        {
            // Drops the current ItemCanvas's history; later AddDone or undo calls for that panel
            // find no entry and do nothing.
            if (History.ContainsKey(QUATELORCanvas.ItemCanvas))
            {
                History.Remove(QUATELORCanvas.ItemCanvas);
            }
            QUATELORCanvas.DeselectAll();
        }

        private void BottomMenu_PageAdded(object sender, EventArgs e)
        {
            // The ContainsKey guard avoids the duplicate-key exception that Dictionary.Add throws
            // for a panel that already has a history.
            if (!History.ContainsKey(QUATELORCanvas.ItemCanvas))
            {
                History.Add(QUATELORCanvas.ItemCanvas, new HistoryWorker());
            }
            QUATELORCanvas.DeselectAll();
        }
        #endregion
        #endregion

        #region publicMethods
        /// <summary>
        /// Records a completed command in the current page's history; the command is dropped if
        /// that page has no entry.
        /// </summary>
        public void AddDone(INCommand cmd)
        {
            if (History.ContainsKey(QUATELORCanvas.ItemCanvas))
            {
                History[QUATELORCanvas.ItemCanvas].AddDone(cmd);
            }
        }
        #endregion
    }
}
