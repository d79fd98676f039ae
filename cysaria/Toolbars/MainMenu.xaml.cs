/*
 * Keeps a strip of page thumbnails in step with the shared QUATELORCanvas, where each CanvasStack
 * child is treated as a PanelThumb that wraps one ItemCanvas page. The page shown is changed by
 * assigning QUATELORCanvas.ItemCanvas. Pointer down, move and up handlers drive a drag that either
 * selects a thumb or moves it to a new position. Adding, copying, deleting and navigating pages
 * all end in HandleThumbUp, then raise events for the host; these include server messages built
 * from each page's Tag identifier and the current page order. The control also saves, exports and
 * prints all pages, imports files as new pages or as items on the current page, records the screen
 * to AVI, and pauses media when pages or windows change. QUATELORCanvas must be assigned before
 * most page operations, because its setter creates the first page.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using TELVAREN.QUATELOR.ScratchPad.Composition;
using TELVAREN.QUATELOR.ScratchPad.Helpers;
using TELVAREN.QUATELOR.ScratchPad.IO;
using TELVAREN.QUATELOR.ScratchPad.Toolbars.EventArguments;
using TELVAREN.QUATELOR.ScratchPad.Toolbars.Tooltip;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Controls;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Menu.EventArguments;
using TELVAREN.Utils.Helpers;
using TELVAREN.Utils.IO;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.WPF.Controls.Dialogs;
using TELVAREN.WPF.Controls.DropLayer;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Images;
using TELVAREN.WPF.Controls.IO;
using TELVAREN.WPF.Controls.Interfaces;
using TELVAREN.WPF.Controls.JSONParser;
using TELVAREN.WPF.Controls.Player;
using TELVAREN.WPF.Controls.SearchLogic;
using Strings = TELVAREN.QUATELOR.ScratchPad.Language.LangSource;
using TELVAREN.WPF.Controls.EclsModels;
using System.Windows.Shapes;
using System.Windows.Media.Imaging;
using TELVAREN.Web.Flow;
using TELVAREN.Web.Flow.ApiModels;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars
{
    /// <summary>
    /// Interaction logic for MainMenu.xaml
    /// </summary>
    public partial class MainMenu : UserControl, ICanIgnoreTransform, IPageContainer
    {
        #region Variables
        /// <summary>
        /// Stopped during exit when it is not null; nothing else in this class reads it.
        /// </summary>
        private IScreenRecorder ScreenRec;
        /// <summary>
        /// Set to the chosen path after a successful PDF export.
        /// </summary>
        public string PDFFilePath { get; set; }
        /// <summary>
        /// Created again on every switch to the desktop, with its Cancelled and ScreenShotMade
        /// handlers attached each time.
        /// </summary>
        public AnnotationToolbox Annotationtoolbox { get; set; }
        /// <summary>
        /// Its alignment is mirrored when the toolbar changes side, and it is closed when the page
        /// index toggle is switched off.
        /// </summary>
        private ThinVerticalDialog PageIndexDialog;
        /// <summary>
        /// Created on the first check of the page index toggle and reused after that; it hosts the
        /// thumbnail scroller while page index mode is on.
        /// </summary>
        private HorizontalPageDialog HorizontalPageDialog;
        public event EventHandler UndoClicked;
        public event EventHandler RedoClicked;
        public event EventHandler ActivityReplayClicked;
        public event EventHandler PageAdded;
        public event EventHandler PageDeleting;
        public event EventHandler PageSwitched;
        /// <summary>
        /// Upper bound on the page count. It is checked before a page is added, copied, inserted,
        /// created by NextPage, or created in bulk by a multi-page import. With 100 pages present,
        /// every one of these paths shows a warning instead.
        /// </summary>
        private const int MAX_PAGE_LIMIT = 100;
        public event PageChangedEventHandler CurrentPageChanged;
        public event DropLayerEventHandler ItemImported;
        public event EventHandler SwitchedToDesktop;
        public event DropLayerEventHandler ScreenShotDropped;
        public event DropLayerEventHandler DialogDropped;
        public event EventHandler DialogRemoved;
        public event DropLayerEventHandler SortGridDropped;
        public event ItemsCopiedEventHandler ItemsCopied;
        /// <summary>
        /// The next three events carry the payloads built by AddPageToServer,
        /// AddPageBackgroundToServer, SwitchPageToServer and DeletePagetoServer. They are raised
        /// without a null check, so a subscriber has to be attached before any server-synced page
        /// operation runs.
        /// </summary>
        public event EventHandler<PageAddingElements> AddPageToServerEvent;
        public event EventHandler<PageBackgroundElements> AddPageBgToServerEvent;
        public event EventHandler<PageManipulationElements> PageManipulationToServerEvent;
        /// <summary>
        /// Raised with a null argument right after a page is created, so the host can apply its
        /// background to the newly current page.
        /// </summary>
        public event EventHandler<PageBackground> SetBackgroundEvent;
        /// <summary>
        /// Raised with the file path and detected type for DOCX, PPTX, XLSX and PDF imports, so the
        /// host can decide how to import the document.
        /// </summary>
        public event EventHandler<Tuple<string, FileTypes>> DocImportTypeSelectEvt;
        #endregion

        #region Fields
        /// <summary>
        /// The thumb whose live preview updater is running. UpdateThumb replaces it. DeletePage
        /// removes this thumb, which is why RemovePage assigns it before calling DeletePage.
        /// </summary>
        private PanelThumb CurrentThumb;
        private INCanvas _QUATELORCanvas;
        System.Diagnostics.Process DesktopKeyboard;
        private int NumThumbs = 8;
        /// <summary>
        /// The thumb being pressed or dragged. Many methods also set it and then call HandleThumbUp
        /// to select a page in code; HandleThumbUp clears it again.
        /// </summary>
        object LastDown;
        /// <summary>
        /// The press point and the latest pointer point. Their difference along the active axis
        /// decides whether a release counts as a tap or as a reorder drag.
        /// </summary>
        Point FirstDownPosition;
        Point LastDownPosition;
        /// <summary>
        /// Y translation that SlideIn and SlideOut animate; MoveAnim holds the target value.
        /// </summary>
        TranslateTransform AnimTranslate;
        System.Windows.Media.Animation.DoubleAnimation MoveAnim;
        /// <summary>
        /// Recording settings that InitDefaultSettings fills in just before the Recorder is built
        /// from them.
        /// </summary>
        private SharpAvi.FourCC encoder;
        private int encodingQuality;
        private NAudio.Wave.SupportedWaveFormat audioWaveFormat;
        private bool encodeAudio;
        private int audioQuality;
        private Recorder recorder;
        private int bitRate;
        private string filename;
        #endregion

        #region Properties
        /// <summary>
        /// Set-only. Assigning a switcher only subscribes to its Switched event and stores nothing.
        /// </summary>
        public ToolbarSideSwitcher Switcher { set { value.Switched += ToolbarSwitcher_Switched; } }
        /// <summary>
        /// Counts every child of the thumbnail stack, cast to short.
        /// </summary>
        public short PageCount { get { return (short)(CanvasStack.Children.Count); } }
        /// <summary>
        /// Finds the position of CurrentThumb by a linear scan. With thumbs [A, B, C] and
        /// CurrentThumb B, it returns 1. If CurrentThumb is not in the stack, it returns the child
        /// count.
        /// </summary>
        public short CurrentPageIndex { get { short count = 0; foreach (object obj in CanvasStack.Children) { if (obj == CurrentThumb) break; ++count; } return count; } }
        /// <summary>
        /// The 1-based display number that UpdateTotalPageCount last gave the current thumb.
        /// </summary>
        public short CurrentPageNumber { get { return CurrentThumb.Number; } }
        /// <summary>
        /// Display numbers of all PanelThumb children, in stack order.
        /// </summary>
        public short[] PageNumbers { get { IList<short> collection = new List<short>(); foreach (object obj in CanvasStack.Children) { if (obj is PanelThumb) { collection.Add((obj as PanelThumb).Number); } } return collection.ToArray(); } }
        public INCanvas QUATELORCanvas
        {
            get { return _QUATELORCanvas; }
            // The backing field is assigned first because AddNewPage reads
            // QUATELORCanvas.ItemCanvas. The incoming canvas then gets a fresh GUID Tag, which
            // becomes its page identifier, and is added as the first thumb and selected.
            set
            {
                _QUATELORCanvas = value;
                _QUATELORCanvas.ItemCanvas.Tag = Guid.NewGuid().ToString();
                AddNewPage(_QUATELORCanvas.ItemCanvas);
            }
        }
        public KToolbar MainToolbar { get; set; }
        public ResourceLibrary ResourceLib { get; set; }
        public MainWindow RootWindow { get; set; }
        #endregion

        #region Events
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(MainMenu));

        /// <summary>
        /// Re-raises an item captured by the file importer as this control's ItemImported, wrapping
        /// the same element in new arguments.
        /// </summary>
        private void FileImporter_ItemCaptured(object sender, DropLayerEventArgs args)
        {
            ItemImported(this, new DropLayerEventArgs(args.DroppedElement));
        }

        #endregion

        #region Constructor
        /// <summary>
        /// InitializeComponent must run first because every later step uses named XAML elements.
        /// The tooltip handler receives this control, and the assembly version is shown in the
        /// menu.
        /// </summary>
        public MainMenu()
        {
            InitializeComponent();
            new MainMenuTooltipHandler(this);
            // get version
            VersionText.Text = Assembly.GetExecutingAssembly().GetName().Version.ToString();

            AnimTranslate = new TranslateTransform();
            RenderTransform = AnimTranslate;
            // The slide animation starts with a target of 70 and a 400 ms exponential ease;
            // SlideOut and SlideIn only change its target.
            MoveAnim = new System.Windows.Media.Animation.DoubleAnimation(0 + 70, new Duration(new TimeSpan(0, 0, 0, 0, 400)));
            MoveAnim.EasingFunction = new System.Windows.Media.Animation.ExponentialEase();

            PrintAllBtn.Click += PrintAllBtn_Click;

            // Setting DataContext to the control itself lets XAML bindings read its public
            // properties.
            this.DataContext = this;

            FileImporter.ItemCaptured += FileImporter_ItemCaptured;
        }

        /// <summary>
        /// The print-all button uses the same XPS-and-dialog path as the main print button.
        /// </summary>
        private void PrintAllBtn_Click(object sender, RoutedEventArgs e)
        {
            PrintBtn_Click(sender, e);
        }
        #endregion

        #region Thumbs
        /// <summary>
        /// Moves the menu down by 70 units. BeginAnimation on the Y property replaces any running
        /// slide, so the move starts from wherever the menu currently is.
        /// </summary>
        public void SlideOut()
        {
            MoveAnim.To = 0 + 70;
            AnimTranslate.BeginAnimation(TranslateTransform.YProperty, MoveAnim);
        }

        /// <summary>
        /// Moves the menu back to its resting offset of 0.
        /// </summary>
        public void SlideIn()
        {
            MoveAnim.To = 0;
            AnimTranslate.BeginAnimation(TranslateTransform.YProperty, MoveAnim);
        }

        /// <summary>
        /// Subscribed on RootWindow rather than on a thumb, so a drag keeps following the pointer
        /// after it leaves the thumb.
        /// </summary>
        private void thumb_MouseMove(object sender, MouseEventArgs e)
        {
            HandleThumbMove(e.GetPosition(this));
        }

        private void RootWindow_TouchMove(object sender, TouchEventArgs e)
        {
            HandleThumbMove(e.GetTouchPoint(this).Position);
        }

        /// <summary>
        /// The page-select message is sent before HandleThumbUp runs. It names the pressed thumb
        /// and lists the page order as it was before any drag reorder. When nothing was pressed,
        /// IndexOf finds -1 and nothing is sent.
        /// </summary>
        private void thumb_TouchUp(object sender, TouchEventArgs e)
        {
            int targetIndex = this.CanvasStack.Children.IndexOf(LastDown as PanelThumb);
            if (targetIndex != -1)
            {
                SwitchPageToServer(targetIndex);
            }
            HandleThumbUp();
        }

        /// <summary>
        /// Mouse counterpart of the touch release: sends page-select for the pressed thumb, then
        /// finishes the tap or drag.
        /// </summary>
        private void thumb_MouseUp(object sender, MouseButtonEventArgs e)
        {
            int targetIndex = this.CanvasStack.Children.IndexOf(LastDown as PanelThumb);
            if (targetIndex != -1)
            {
                SwitchPageToServer(targetIndex);
            }
            HandleThumbUp();
        }

        /// <summary>
        /// Records the touch point of a pressed thumb as both the start and the latest position.
        /// </summary>
        private void Thumb_TouchDown(object sender, TouchEventArgs e)
        {
            HandleThumbDown(sender, e.GetTouchPoint(this).Position);
        }

        /// <summary>
        /// Records the mouse point of a pressed thumb as both the start and the latest position.
        /// </summary>
        private void Thumb_MouseDown(object sender, MouseButtonEventArgs e)
        {
            HandleThumbDown(sender, e.GetPosition(this));
        }

        /// <summary>
        /// Both positions are zeroed so HandleThumbUp sees no movement and treats this as a tap.
        /// The thumb whose delete button was used therefore becomes current before the confirmation
        /// dialog deletes CurrentThumb. Renumbering follows whatever the user chose.
        /// </summary>
        private void Thumb_DeleteEvent(object sender, EventArgs e)
        {
            LastDown = sender as PanelThumb;
            LastDownPosition = new Point(0, 0);
            FirstDownPosition = new Point(0, 0);
            ZPositionHelper.AdjustZOrder(LastDown as FrameworkElement);
            HandleThumbUp();
            DelPageBtn_Click(this, null);
            UpdateTotalPageCount();
        }

        /// <summary>
        /// Makes the source thumb current through a simulated tap, copies its canvas content, and
        /// raises ItemsCopied with MakeNewPage set. Creating the new page and placing the copies is
        /// left to the subscriber. Nothing is raised when the copy is null or empty.
        /// </summary>
        private void Thumb_CopyEvent(object sender, EventArgs e)
        {
            if (this.PageCount < MAX_PAGE_LIMIT)
            {
                System.Console.WriteLine("Copy event");
                LastDown = sender as PanelThumb;
                FirstDownPosition = new Point(0, 0);
                ZPositionHelper.AdjustZOrder(LastDown as FrameworkElement);
                HandleThumbUp();
                // Copy page
                IList<FrameworkElement> copyElements = CopyHelper.Copy((sender as PanelThumb).Canvas);
                if (this.ItemsCopied != null && copyElements != null && copyElements.Count > 0)
                {
                    this.ItemsCopied(this, new ItemsCopiedEventArgs(copyElements)
                    {
                        MakeNewPage = true
                    }); // just fire up event
                }

            }
            else
            {
                MessageBox.Show(Strings.Get("AddPage"), Strings.Get("AddPageCaption"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Selects the page at index and announces it with page-select. An index of -1 is ignored,
        /// and the sender is not used.
        /// </summary>
        public void UpdatePagePreview(object sender, int index)
        {
            if(index != -1)
            {
                LastDown = CanvasStack.Children[index];
                HandleThumbUp();
                SwitchPageToServer(index);
            }
        }

        /// <summary>
        /// Inserts a page just after the thumb whose add button was used and sends the insert to
        /// the server. A thumb that is no longer in the stack gives -1, which AddPageInBetween
        /// ignores.
        /// </summary>
        private void Thumb_AddPageEvent(object sender, EventArgs e)
        {
            System.Console.WriteLine("Add page event");
            PanelThumb thumb = sender as PanelThumb;
            int targetIndex = CanvasStack.Children.IndexOf(thumb);
            if (this.PageCount < MAX_PAGE_LIMIT)
            {
                 AddPageInBetween(targetIndex, "", true);
            }
            else
            {
                MessageBox.Show(Strings.Get("AddPage"), Strings.Get("AddPageCaption"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Creates a page at pageIndex + 1 and makes it current. For example, pageIndex 2 puts the
        /// new thumb at position 3. An empty identifier gets a fresh GUID; a supplied identifier is
        /// kept, so a page added by another client keeps its id. With toServer set, page-add,
        /// page-select and bg-changed are sent in that order, all for the new position.
        /// </summary>
        public void AddPageInBetween(int pageIndex, string pageIdentifier = "", bool toServer = false)
        {
            if (pageIndex != -1)
            {
                ItemCanvas c = new ItemCanvas();
                // The new canvas is shown before its thumb exists; HandleThumbUp then selects the
                // thumb and assigns the same canvas again.
                QUATELORCanvas.ItemCanvas = c;
                if (string.IsNullOrEmpty(pageIdentifier))
                {
                    c.Tag = Guid.NewGuid().ToString();
                }
                else
                {
                    c.Tag = pageIdentifier;
                }
                PanelThumb newThumb = CreatePanelThumb(c);
                CanvasStack.Children.Insert(pageIndex + 1, newThumb);
                LastDown = newThumb;
                // Positions are already zero from the previous release, so this acts as a tap and
                // selects the new thumb.
                HandleThumbUp();

                SetBackgroundEvent(this, null);

                // add page event
                if (this.PageAdded != null)
                {
                    this.PageAdded(this, EventArgs.Empty);
                }

                if (toServer)
                {
                    AddPageToServer(pageIndex + 1);
                    SwitchPageToServer(pageIndex + 1);
                    AddPageBackgroundToServer(pageIndex + 1);
                }
            }
        }

        /// <summary>
        /// Ends a press on LastDown and returns early when it is not a PanelThumb. Movement is
        /// measured on Y in page index mode and on X otherwise. A movement shorter than one thumb
        /// width selects the thumb. A longer one moves the thumb by whole thumb widths. In both
        /// cases the press state and drag offset are cleared and the pages are renumbered.
        /// </summary>
        private void HandleThumbUp()
        {
            PanelThumb thumb;
            if (LastDown != null && LastDown is PanelThumb)
            {
                thumb = (PanelThumb)LastDown;
            }
            else
            {
                return;
            }


            // Measuring with unlimited space gives DesiredSize a usable width even for a thumb
            // that has not been laid out yet, because that width is the tap threshold.
            thumb.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

            double moveAmt = 0;
            if (PageIndexBtn.IsChecked.Value)
            {
                moveAmt = LastDownPosition.Y - FirstDownPosition.Y;
            }
            else
            {
                moveAmt = LastDownPosition.X - FirstDownPosition.X;
            }
            if (Math.Abs(moveAmt) < thumb.DesiredSize.Width)
            {

                // Every child is cast to PanelThumb, so the stack must hold nothing else.
                foreach (var t in CanvasStack.Children)
                {
                    ((PanelThumb)t).IsSelected = false;
                }
                UpdateThumb(thumb);
                thumb.IsSelected = true;
                // Order matters: UpdateThumb moves the live updater first, then the page canvas is
                // shown and raised to the top of its z-order.
                SwitchCanvas(thumb.Canvas);
                ZPositionHelper.AdjustZOrder(thumb.Canvas, RelativeZPosition.Top);
            }
            else if (LastDown != null && LastDown is PanelThumb)
            {
                thumb = (PanelThumb)LastDown;
                // The shift is truncated toward zero. With a 60-wide thumb, a move of 150 gives 2
                // and a move of -100 gives -1. A thumb at position 1 moved by 2 lands at 3,
                // clamped to between 0 and the last position.
                int shiftAmt = (int)(moveAmt / thumb.DesiredSize.Width);
                if (Math.Abs(shiftAmt) > 0)
                {
                    int newIdx = CanvasStack.Children.IndexOf(thumb) + shiftAmt;
                    if (newIdx < 0)
                    {
                        newIdx = 0;
                    }
                    if (newIdx >= CanvasStack.Children.Count)
                    {
                        newIdx = CanvasStack.Children.Count - 1;
                    }

                    // The target is computed before removal, so a clamped target equal to the old
                    // last position becomes an append after the list shrinks by one.
                    CanvasStack.Children.Remove(thumb);
                    CanvasStack.Children.Insert(newIdx, thumb);
                }
            }
            LastDown = null;
            FirstDownPosition = new Point();
            LastDownPosition = new Point();
            // Drops the drag offset applied while moving, because the thumb's layout slot now
            // shows its position.
            thumb.RenderTransform = Transform.Identity;

            UpdateTotalPageCount();
        }

        /// <summary>
        /// Raises the pressed thumb in z-order so it draws over its neighbours while it is dragged.
        /// </summary>
        private void HandleThumbDown(object obj, Point p)
        {
            LastDownPosition = p;
            FirstDownPosition = p;
            LastDown = obj;
            ZPositionHelper.AdjustZOrder(LastDown as FrameworkElement);
        }

        /// <summary>
        /// Only acts while a press is active. The delta passed on is measured from the previous
        /// pointer event, not from the press point, and is limited to the axis used in the current
        /// mode.
        /// </summary>
        private void HandleThumbMove(Point p)
        {
            if (LastDown != null)
            {
                double newX = 0;
                double newY = 0;
                if (PageIndexBtn.IsChecked.Value)
                {
                    newX = 0;
                    newY = p.Y - LastDownPosition.Y;
                }
                else
                {
                    newX = p.X - LastDownPosition.X;
                    newY = 0;
                }
                TransformHelper.Transform(LastDown as PanelThumb, newX, newY);
                LastDownPosition = p;
            }
        }

        /// <summary>
        /// Builds a thumb for a page canvas and copies the canvas Tag, which is the page id. Page
        /// index mode uses 236 by 100; otherwise the default size applies. Each thumb also attaches
        /// move and release handlers to RootWindow, so with several thumbs a release runs the
        /// handlers several times. After the first run clears LastDown, the later runs find -1 and
        /// return early.
        /// </summary>
        private PanelThumb CreatePanelThumb(Panel canvas)
        {
            PanelThumb thumb = new PanelThumb(canvas);
            thumb.Tag = canvas.Tag;
            if (PageIndexBtn.IsChecked.Value)
            {
                thumb.Width = 217 + 19;
                thumb.Height = 100;
            }
            thumb.IsSelected = true;
            thumb.TouchDown += Thumb_TouchDown;
            thumb.MouseDown += Thumb_MouseDown;
            thumb.DeleteThumbEvent += Thumb_DeleteEvent;
            thumb.CopyThumbEvent += Thumb_CopyEvent;
            thumb.AddPageEvent += Thumb_AddPageEvent;
            thumb.Margin = new Thickness(20, 0, 0, 0);
            if (this.RootWindow != null)
            {
                this.RootWindow.PreviewMouseUp += thumb_MouseUp;
                this.RootWindow.PreviewTouchUp += thumb_TouchUp;
                this.RootWindow.MouseMove += thumb_MouseMove;
                this.RootWindow.TouchMove += RootWindow_TouchMove;
            }
            return thumb;
        }

        /// <summary>
        /// Appends a page without forcing an immediate preview refresh.
        /// </summary>
        private int AddNewPage(Panel canvas)
        {
            return AddNewPage(canvas, false);
        }

        /// <summary>
        /// Appends a thumb for the given canvas and selects it. The return value is its display
        /// number, for example 4 when three pages already exist, or -1 when the limit is reached.
        /// EyeSIGHT elements on the page shown before the call are hidden while the thumb is built
        /// and shown again afterwards. The scroller jumps to its end so the new thumb is visible.
        /// With update set, the preview is drawn at once.
        /// </summary>
        private int AddNewPage(Panel canvas, bool update)
        {
            if (PageCount >= MAX_PAGE_LIMIT)
            {
                MessageBox.Show(Strings.Get("AddPage"), Strings.Get("AddPageCaption"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return -1;
            }
            ItemCanvas CurrentItemCanvas = QUATELORCanvas.ItemCanvas;
            SwitchOffEyeSIGHTs(false, CurrentItemCanvas);
            PanelThumb thumb = CreatePanelThumb(canvas);
            thumb.Tag = canvas.Tag;
            CanvasStack.Children.Add(thumb);
            LastDown = thumb;
            HandleThumbUp();
            CanvasThumbScroller.ScrollToRightEnd();
            CanvasThumbScroller.ScrollToBottom();
            if (PageAdded != null)
            {
                PageAdded(this, EventArgs.Empty);
            }
            if (update)
            {
                thumb.DoUpdate();
            }
            SwitchOffEyeSIGHTs(true, CurrentItemCanvas);
            return thumb.Number;
        }

        /// <summary>
        /// Removes every thumb. It does not renumber pages, raise events, or change the displayed
        /// canvas or CurrentThumb.
        /// </summary>
        public void DeleteAllPage()
        {
            if (QUATELORCanvas == null)
            {
                return;
            }
            if (CanvasStack.Children.Count > 0)
            {
                CanvasStack.Children.Clear();
            }
        }

        /// <summary>
        /// Runs synchronously on the UI thread, so it can be called from a network thread. It
        /// selects the first thumb whose canvas Tag matches and that is not already selected, then
        /// updates the background menu to match that page's background type. An empty identifier, a
        /// missing canvas or no match changes nothing.
        /// </summary>
        public void SelectPageByIdentifier(string pageIdentifier = "")
        {
            if (QUATELORCanvas == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(pageIdentifier))
            {
                return;
            }

            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                foreach (PanelThumb p in CanvasStack.Children)
                {
                    if (p.Canvas.Tag != null && p.Canvas.Tag.Equals(pageIdentifier) && !p.IsSelected)
                    {
                        p.IsSelected = true;
                        LastDown = p;
                        HandleThumbUp();

                        //update background circle auto selection
                        RootWindow.BackgroundMenu.UpdateBtnBackground((p.Canvas as ItemCanvas).BackgroundType);
                        break;
                    }
                }
            }));
        }

        /// <summary>
        /// Creates a blank page with the given identifier, or a new GUID when none is given. The
        /// new canvas is made current before the thumb is added. Returns the new display number, or
        /// -1 when there is no canvas or the limit is reached. No server message is sent here;
        /// callers such as NextPage send their own.
        /// </summary>
        public int AddNewPage(string pageIdentifier = "")
        {
            if (QUATELORCanvas == null)
            {
                return -1;
            }
            if (PageCount >= MAX_PAGE_LIMIT)
            {
                MessageBox.Show(Strings.Get("AddPage"), Strings.Get("AddPageCaption"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return -1;
            }
            ItemCanvas CurrentItemCanvas = QUATELORCanvas.ItemCanvas;
            SwitchOffEyeSIGHTs(false, CurrentItemCanvas);
            ItemCanvas itemCanvas = new ItemCanvas();
            if (string.IsNullOrEmpty(pageIdentifier))
            {
                itemCanvas.Tag = Guid.NewGuid().ToString();
            }
            else
            {
                itemCanvas.Tag = pageIdentifier;
            }
            QUATELORCanvas.ItemCanvas = itemCanvas;
            int IndexAdded = AddNewPage(itemCanvas);
            SwitchOffEyeSIGHTs(true, CurrentItemCanvas);

            SetBackgroundEvent(this, null);

            return IndexAdded;
        }

        /// <summary>
        /// Set new page background
        /// </summary>
        /// <param name="pageBackground">pagebackground</param>
        public void SetPageBackground(PageBackground pageBackground, Brush brush, KBackgroundTypes kBackground)
        {
            foreach(object obj in this.CanvasStack.Children)
            {
                ItemCanvas itemCanvas = ((PanelThumb)(obj as PanelThumb)).Canvas as ItemCanvas;
                if (itemCanvas != null && itemCanvas.Tag != null && itemCanvas.Tag.Equals(pageBackground.pageId))
                {
                    itemCanvas.Background = brush;
                    itemCanvas.BackgroundType = kBackground;
                    break;
                }
            }
        }

        /// <summary>
        /// Adds a page locally only; no server message is sent from this button.
        /// </summary>
        private void PageBtn_Click(object sender, RoutedEventArgs e)
        {
            AddNewPage();
        }

        /// <summary>
        /// Update current QUATELOR canvas
        /// </summary>
        /// <param name="pageIdentifier"></param>
        public void SetPageCanvas(string pageIdentifier)
        {
            if (string.IsNullOrEmpty(pageIdentifier))
            {
                return;
            }

            // Check if current is the same page
            if (QUATELORCanvas.ItemCanvas.Tag != null && QUATELORCanvas.ItemCanvas.Tag.Equals(pageIdentifier))
            {
                return;
            }

            ItemCanvas foundtCanvas = null;
            foreach(object obj in this.CanvasStack.Children)
            {
                ItemCanvas itemCanvas = ((PanelThumb)(obj as PanelThumb)).Canvas as ItemCanvas;
                if (itemCanvas != null && itemCanvas.Tag != null && itemCanvas.Tag.Equals(pageIdentifier))
                {
                    foundtCanvas = itemCanvas;
                    break;
                }
            }
            if(foundtCanvas != null)
            {
                QUATELORCanvas.ItemCanvas = foundtCanvas;
            }
        }

        /// <summary>
        /// Searches only top-level GroupCanvas children of the page, through their whole subtree.
        /// EyeSIGHT elements placed directly on the page are not touched. Pause(true) is called in
        /// both directions; only the visibility differs, and Hidden keeps their layout space.
        /// </summary>
        private void SwitchOffEyeSIGHTs(bool visible, ItemCanvas c)
        {
            foreach (FrameworkElement ele in c.Children)
            {
                if (ele is GroupCanvas)
                {
                    IList<FrameworkElement> children = GroupCanvas.GetAllTreeChildren(ele as GroupCanvas);
                    foreach (FrameworkElement eleChild in children)
                    {
                        if (eleChild is EyeSIGHTInterface)
                        {
                            (eleChild as EyeSIGHTInterface).Pause(true);
                            eleChild.Visibility = visible ? Visibility.Visible : Visibility.Hidden;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stops the live updater of the previous current thumb and starts the new one's, so only
        /// one preview refreshes continuously.
        /// </summary>
        private void UpdateThumb(PanelThumb newThumb)
        {
            ItemCanvas CurrentItemCanvas = QUATELORCanvas.ItemCanvas;
            SwitchOffEyeSIGHTs(false, CurrentItemCanvas);
            if (CurrentThumb != null)
            {
                CurrentThumb.StopUpdater();
            }
            CurrentThumb = newThumb;
            CurrentThumb.StartUpdater();
            SwitchOffEyeSIGHTs(true, CurrentItemCanvas);
        }

        /// <summary>
        /// Returns the page canvas at a stack position; the index must be inside the stack.
        /// </summary>
        public Panel GetPanel(int i)
        {
            return (CanvasStack.Children[i] as PanelThumb).Canvas;
        }
        #endregion

        #region QUATELOR Event
        /// <summary>
        /// Forwards the four listed formats with the caller's file name as the suggested name. PNG
        /// is not listed, so it reaches the default case and only writes a console line.
        /// </summary>
        public void ExportAll(FileTypes fileTypes, string filename)
        {
            switch (fileTypes)
            {
                case FileTypes.IM:
                    HandleExportAll(FileTypes.IM, filename); break;
                case FileTypes.TELVAREN:
                    HandleExportAll(FileTypes.TELVAREN, filename); break;
                case FileTypes.PDF:
                    HandleExportAll(FileTypes.PDF, filename); break;
                case FileTypes.KWB:
                    HandleExportAll(FileTypes.KWB, filename); break;
                default:
                    Console.WriteLine("Unsupported export file type");
                    break;
            }
        }

        /// <summary>
        /// The export buttons pass no name, so HandleExportAll suggests the localized unnamed text.
        /// </summary>
        private void PdfExportAllBtn_Click(object sender, RoutedEventArgs e)
        {
            HandleExportAll(FileTypes.PDF);
        }

        private void PngExportAllBtn_Click(object sender, RoutedEventArgs e)
        {
            HandleExportAll(FileTypes.PNG);
        }

        private void TelvarenExportAllBtn_Click(object sender, RoutedEventArgs e)
        {
            HandleExportAll(FileTypes.TELVAREN);
        }

        private void IMExportAllBtn_Click(object sender, RoutedEventArgs e)
        {
            HandleExportAll(FileTypes.IM);
        }

        /// <summary>
        /// Returns true after a finished export, and false when a dialog is cancelled or an
        /// exception is caught; ExitBtn_Click relies on that. The on-screen keyboard starts before
        /// any dialog. The three project formats differ only in the suggested extension and all go
        /// through SaveAllPages. The finally block collapses the save-all expander on every path.
        /// </summary>
        private bool HandleExportAll(FileTypes type, string filename = "")
        {
            if(string.IsNullOrEmpty(filename))
            {
                filename = Strings.Get("unnamed");
            }
            WinGadgetsHelper.StartOnScreenKeyboard();
            try
            {
                string path = string.Empty;
                PanelThumb panelThumb = null;
                if (type == FileTypes.TELVAREN)
                {
                    path = FileExporter.GetPathFromDialog(FileTypes.TELVAREN, filename + ".telvaren");
                    if (string.IsNullOrEmpty(path)) { SaveAllExpander.IsExpanded = false; return false; }
                    SaveAllPages(path);
                }
                else if (type == FileTypes.IM)
                {
                    path = FileExporter.GetPathFromDialog(FileTypes.IM, filename + ".enb");
                    if (string.IsNullOrEmpty(path)) { SaveAllExpander.IsExpanded = false; return false; }
                    SaveAllPages(path);
                }
                else if (type == FileTypes.KWB)
                {
                    path = FileExporter.GetPathFromDialog(FileTypes.KWB, filename + ".kwb");
                    if (string.IsNullOrEmpty(path)) { SaveAllExpander.IsExpanded = false; return false; }
                    SaveAllPages(path);
                }
                else if (type == FileTypes.PNG)
                {
                    path = FileExporter.GetDirPathFromDialog();
                    if (string.IsNullOrEmpty(path)) { SaveAllExpander.IsExpanded = false; RootWindow.Cursor = Cursors.Arrow; return false; }
                    // Writes one PNG per page into the chosen folder, named from the localized
                    // page word and the display number; page 3 gets that word followed by 3.png.
                    foreach (object obj in CanvasStack.Children)
                    {
                        if (obj is PanelThumb)
                        {
                            panelThumb = obj as PanelThumb;
                            FileExporter.Export((obj as PanelThumb).Canvas, path + "\\" + Strings.Get("Page") + panelThumb.Number.ToString() + ".png");
                        }
                    }
                }
                else
                {
                    // PDF, and any type not matched above, takes this branch. The name is passed
                    // without an extension.
                    path = FileExporter.GetPathFromDialog(FileTypes.PDF, filename);
                    if (string.IsNullOrEmpty(path)) { SaveAllExpander.IsExpanded = false; RootWindow.Cursor = Cursors.Arrow; return false; }
                    if (SaveAllCanvasAsPdf(path))
                    {
                        PDFFilePath = path;
                    }
                }
            }
            catch (IOException e)
            {
                log.Debug(Assembly.GetExecutingAssembly().GetName().Version.ToString());
                log.Debug(e.Message);
                log.Debug(e.StackTrace);
                MessageBox.Show(Strings.Get("CouldNotSave"), Strings.Get("CouldNotSaveCaption"), MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            catch (Exception e)
            {
                log.Debug(Assembly.GetExecutingAssembly().GetName().Version.ToString());
                log.Debug(e.Message);
                log.Debug(e.StackTrace);
                MessageBox.Show(Strings.Get("CouldNotSave"), Strings.Get("CouldNotSaveCaption"), MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            finally
            {
                SaveAllExpander.IsExpanded = false;
            }
            return true;
        }

        /// <summary>
        /// With more than one page, every page is displayed once first so late-loading content is
        /// drawn before capture. All page canvases are then exported in stack order. Returns false
        /// only for an empty path.
        /// </summary>
        public bool SaveAllCanvasAsPdf(string path)
        {
            if(string.IsNullOrEmpty(path))
            {
                return false;
            }
            if (CanvasStack.Children.Count > 1)
            {
                BrowseAllPages();
            }
            IList<FrameworkElement> pages = new List<FrameworkElement>();
            foreach (object obj in CanvasStack.Children)
            {
                if (obj is PanelThumb)
                {
                    PanelThumb panelThumb = obj as PanelThumb;
                    pages.Add(panelThumb.Canvas as FrameworkElement);
                }
            }
            FileExporter.ExportAsPDF(pages, path);
            PDFFilePath = path;
            return true;
        }

        /// <summary>
        /// Saves only the displayed page, with the on-screen keyboard started first.
        /// </summary>
        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            WinGadgetsHelper.StartOnScreenKeyboard();
            SaveCurrentPage();
        }

        /// <summary>
        /// Toggles the save-all format expander; the export itself is started by the format buttons
        /// inside it.
        /// </summary>
        private void SaveAllBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!SaveAllExpander.IsExpanded)
            {
                SaveAllExpander.IsExpanded = true;
                return;
            }
            SaveAllExpander.IsExpanded = false;
        }

        /// <summary>
        /// Writes every page into one file by moving all page canvases into a temporary Canvas, in
        /// stack order. The shared canvas first gets an empty ItemCanvas, so the displayed page is
        /// released from it before being added elsewhere. Exceptions are rethrown to
        /// HandleExportAll. The finally block takes every page out of the temporary canvas and
        /// shows the original page again.
        /// </summary>
        public void SaveAllPages(string path)
        {
            Canvas tempCanvas = new Canvas();
            ItemCanvas current = QUATELORCanvas.ItemCanvas;
            IList<Panel> list = new List<Panel>();
            try
            {
                QUATELORCanvas.ItemCanvas = new ItemCanvas();
                foreach (PanelThumb p in CanvasStack.Children)
                {
                    tempCanvas.Children.Add(p.Canvas);
                    list.Add(p.Canvas);
                }
                FileExporter.Export(tempCanvas, path);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                foreach (Panel c in list)
                {
                    tempCanvas.Children.Remove(c);
                }
                tempCanvas.Children.Remove(current);
                QUATELORCanvas.ItemCanvas = current;
            }
        }

        /// <summary>
        /// The wait cursor covers the export. Both exception branches log and show an error, so the
        /// cursor is always reset afterwards. RootWindow must be set.
        /// </summary>
        public void SaveCurrentPage()
        {
            RootWindow.Cursor = Cursors.Wait;
            try
            {
                FileExporter.Export(QUATELORCanvas.ItemCanvas);
            }
            catch (IOException e)
            {
                log.Debug(e.Message);
                log.Debug(e.StackTrace);
                MessageBox.Show(Strings.Get("CouldNotSave"), Strings.Get("CouldNotSaveCaption"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception e)
            {
                log.Debug(e.Message);
                log.Debug(e.StackTrace);
                MessageBox.Show(Strings.Get("CouldNotSave"), Strings.Get("CouldNotSaveCaption"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            RootWindow.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Hides the main window, creates a fresh annotation toolbox, and raises SwitchedToDesktop.
        /// It waits for media on the canvas to pause before opening the toolbox. Nothing happens
        /// when RootWindow is null.
        /// </summary>
        private async void ToDesktopBtn_Click(object sender, RoutedEventArgs e)
        {
            if (this.RootWindow != null)
            {
                RootWindow.Visibility = Visibility.Hidden;

                Annotationtoolbox = new AnnotationToolbox(this.RootWindow);
                Annotationtoolbox.Cancelled += toolbox_Cancelled;
                Annotationtoolbox.ScreenShotMade += toolbox_ScreenShotMade;

                if (SwitchedToDesktop != null)
                {
                    SwitchedToDesktop(this, EventArgs.Empty);
                }

                //pause item videos
                await PauseMediaFiles(true);

                Annotationtoolbox.Open();
            }
        }

        /// <summary>
        /// Forwards the captured screenshot image as ScreenShotDropped. Any exception from a
        /// subscriber is logged and swallowed, so the toolbox keeps running.
        /// </summary>
        private void toolbox_ScreenShotMade(object sender, ScreenShotMadeEventArgs args)
        {
            try
            {
                if (this.ScreenShotDropped != null)
                {
                    this.ScreenShotDropped(this, new DropLayerEventArgs(args.ScreenShotImage));
                }
            }
            catch (Exception exception)
            {
                log.Debug(Assembly.GetExecutingAssembly().GetName().Version.ToString());
                log.Debug(exception.Message);
                log.Debug(exception.StackTrace);
            }
        }

        /// <summary>
        /// Restores the main window after the desktop toolbox is cancelled, then runs the media
        /// pass with enablePause set to false.
        /// </summary>
        private async void toolbox_Cancelled(object sender, EventArgs e)
        {
            RootWindow.IsEnabled = true;
            RootWindow.WindowState = WindowState.Maximized;

            //resume/replay video
            await PauseMediaFiles(false);
        }

        /// <summary>
        /// The type comes from the text after the last dot, upper-cased, so a file named
        /// report.final.pdf is read as PDF. Office and PDF files that pass the size check go to
        /// DocImportTypeSelectEvt. Everything else is imported as an archive and handed to Import.
        /// Any exception shows an open error, and the cursor is reset in finally.
        /// </summary>
        private void ImportBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (RootWindow != null)
                {
                    RootWindow.Cursor = Cursors.Wait;
                }
                string path = FileImporter.GetPathFromDialog();
                if (!string.IsNullOrEmpty(path))
                {
                    string[] exts = path.Split('.');
                    if (exts.Length > 0)
                    {
                        FileTypes type = FileImporter.GetFileTypeByExtension(exts[exts.Length - 1].ToUpper());
                        if (type == FileTypes.DOCX || type == FileTypes.PPTX || type == FileTypes.XLSX || type == FileTypes.PDF)
                        {
                            if (FileImporter.CheckFileSize(path))
                            {
                                DocImportTypeSelectEvt?.Invoke(
                                    sender: this,
                                    e: new Tuple<string, FileTypes>(path, type)
                                );
                            }
                        }
                        else
                        {
                            object importedObj = FileImporter.Import(out type, path, DocImportType.ARCHIVE, RootWindow);
                            Import(importedObj, type);
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                log.Debug(e1.Message);
                log.Debug(e1.StackTrace);
                MessageBox.Show(Strings.Get("CouldNotOpen"), Strings.Get("CouldNotOpenCaption"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                if (RootWindow != null)
                {
                    RootWindow.Cursor = Cursors.Arrow;
                }
            }
        }

        /// <summary>
        /// Routes an imported object by its runtime type. Saved project formats become one or more
        /// pages. An office control is shown as a dialog. Panels have their children moved onto the
        /// current page. Single elements are centred and raised as ItemImported. Image lists become
        /// one page each. Map data is turned into paths and images. A null object does nothing.
        /// </summary>
        public void Import(object ele, FileTypes type) // not 100% typesafe
        {
            if (ele != null)
            {
                if (type == FileTypes.TELVAREN || type == FileTypes.IM || type == FileTypes.KWB)
                {
                    // A single saved page: it is appended as a thumb, and the actions and videos
                    // inside its groups are hooked up to the main window again.
                    if (ele is ItemCanvas)
                    {
                        ItemCanvas c = ele as ItemCanvas;
                        AddNewPage(c);
                        foreach (FrameworkElement element in c.Children)
                        {
                            if (element is GroupCanvas)
                            {
                                IList<FrameworkElement> list = new List<FrameworkElement>();
                                GroupCanvas.GetAllTreeChildren(element as GroupCanvas, list, typeof(ItemActionWrapper));
                                foreach (FrameworkElement x in list)
                                {
                                    if (x is ItemActionWrapper)
                                    {
                                        ItemAction itemAction = ((ItemActionWrapper)(object)x).Action;
                                        itemAction.ItemDropped += new DropLayerEventHandler(RootWindow.Item_Dropped);
                                        itemAction.OpenBrowserEvent += RootWindow.Itemaction_OpenBrowserEvent;
                                    }
                                    else if (x is ClosableVideo)
                                    {
                                        (x as ClosableVideo).Closed += RootWindow.ToolMan.QUATELORCanvas_ItemRemoved;
                                    }
                                }
                                IList<FrameworkElement> children = GroupCanvas.GetAllTreeChildren(element as GroupCanvas);
                                foreach (FrameworkElement eleChild in children)
                                {
                                    if (eleChild is ClosableVideo)
                                    {
                                        (eleChild as ClosableVideo).Closed += RootWindow.ToolMan.QUATELORCanvas_ItemRemoved;
                                    }

                                }
                            }
                        }
                        // If the first page is still empty after the import, it is dropped so a
                        // fresh session does not keep a blank page 1. Pages are not renumbered
                        // here.
                        PanelThumb thumb1 = CanvasStack.Children[0] as PanelThumb;
                        if (thumb1.Canvas.Children.Count == 0)
                        {
                            CanvasStack.Children.Remove(thumb1);
                        }
                    }
                    else if (ele is Canvas)
                    {
                        IList<Canvas> list = new List<Canvas>();
                        // A GroupCanvas is placed on the current page as a fixed group. It is
                        // centred first when it has a real size; on a 1920-wide screen an 800-wide
                        // group is offset by 560.
                        if (ele is GroupCanvas)
                        {
                            (ele as GroupCanvas).IsFixedGroup = true;
                            FrameworkElement ele1 = ele as FrameworkElement;
                            if (!double.IsNaN(ele1.Width) &&
                                !double.IsNaN(ele1.Height) &&
                                ele1.Height != 0 &&
                                ele1.Width != 0)
                            {
                                TransformHelper.Transform(ele1, (StaticHelper.ScreenWidth - ele1.Width) / 2, (StaticHelper.ScreenHeight - ele1.Height) / 2);
                            }
                            QUATELORCanvas.Add(ele1);
                            return;
                        }
                        else
                        {
                            foreach (var item in (ele as Panel).Children)
                            {
                                if (item is ItemCanvas)
                                {
                                    ItemCanvas temp = item as ItemCanvas;
                                    list.Add(temp);
                                }
                            }
                        }
                        // Each page must be taken out of the imported container before it becomes
                        // a thumb. Only the last one is drawn at once, which saves a preview pass
                        // per page.
                        foreach (Canvas c in list)
                        {
                            (ele as Panel).Children.Remove(c);
                            if (c == list[list.Count - 1])
                            {
                                AddNewPage(c, true);
                            }
                            else
                            {
                                AddNewPage(c);
                            }
                        }
                        PanelThumb thumb1 = CanvasStack.Children[0] as PanelThumb;
                        if (thumb1.Canvas.Children.Count == 0)
                        {
                            CanvasStack.Children.Remove(thumb1);
                        }

                        // The first imported page is selected through a press and release at the
                        // same point, which counts as a tap. The container must hold at least one
                        // ItemCanvas, because First throws on an empty list.
                        Canvas currentElement = list.First();
                        InitializeEventsForXAMLImportedElements(list);
                        {
                            foreach (PanelThumb p in CanvasStack.Children)
                            {
                                if (p.Canvas == currentElement)
                                {
                                    HandleThumbDown(p, new Point());
                                    HandleThumbUp();
                                    break;
                                }
                            }
                        }
                        return;
                    }
                }
                else if (ele is OfficeFileControl)
                {
                    // An office document control is shown through DialogDropped. Its multi-page
                    // handler turns each converted image into its own page.
                    OfficeFileControl fele = ele as OfficeFileControl;
                    fele.Dropped += RootWindow.Item_Dropped;
                    fele.MultiPageImportEvt += async (sender, cloudImageResults) =>
                    {                  
                        var cloudImages = cloudImageResults.CloudImages;
                        var isFullscreen = cloudImageResults.IsFullScreen;

                        // Rejects the whole batch when it would exceed the limit. With 95 pages, 6
                        // images are refused and 5 are accepted.
                        if (cloudImages.Count > MAX_PAGE_LIMIT - PageCount)
                        {
                            MessageBox.Show(Strings.Get("AddPage"), Strings.Get("AddPageCaption"), MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }

                        // When logged in, each image gets a new page announced to the server with
                        // page-add, page-select and bg-changed, in that order, before the image is
                        // dropped and uploaded. A progress indicator counts the uploads.
                        if (RootWindow.LoggedIn)
                        {
                            int progress = 0;
                            fele.ShowLoadingIndicator(show: true, maxPage: cloudImages.Count, msg: "Uploading images, please wait...");
                            for (int idx = 0; idx < cloudImages.Count; idx++)
                            {
                                Console.WriteLine("MultiPageImportEvt Added new page");
                                AddNewPage();

                                Console.WriteLine("MultiPageImportEvt AddPageToServer");
                                AddPageToServer(CurrentPageIndex);

                                Console.WriteLine("MultiPageImportEvt SwitchPageToServer");
                                SwitchPageToServer(CurrentPageIndex);

                                Console.WriteLine("MultiPageImportEvt PageBackgroundToServer");
                                AddPageBackgroundToServer(CurrentPageIndex);

                                Console.WriteLine("Added new page and sent to server :" + CurrentPageIndex.ToString());

                                NRectImage element = new NRectImage(cloudImages[idx].Url, 800, (MetaDataInfo)null);
                                element.IsOfficeImage = true;
                             
                                if (!double.IsNaN(element.Width) &&
                                !double.IsNaN(element.Height) &&
                                element.Height != 0 &&
                                element.Width != 0)
                                {
                                    if (isFullscreen)
                                    {
                                        Console.WriteLine("before fullscreen width:{0} height:{1}", element.Width, element.Height);
                                        double actualScreenWidth = StaticHelper.ResizedWidth;
                                        double actualScreenHeight = StaticHelper.ResizedHeight;
                                        Console.WriteLine("actual display width:{0} height:{1}", actualScreenWidth, actualScreenHeight);
                                        // Scales to fit the resized display while keeping the
                                        // aspect ratio. An 800 by 600 image on a 1600 by 900 area
                                        // has ratios 2 and 1.5, so 1.5 is used and the image
                                        // becomes 1200 by 900.
                                        var widthRatio = actualScreenWidth / element.Width;
                                        var heightRatio = actualScreenHeight / element.Height;
                                        var resizedRatio = Math.Min(widthRatio, heightRatio);

                                        element.Width = element.Width * resizedRatio;
                                        element.Height = element.Height * resizedRatio;
                                        element.SetSize(element.Width, element.Height);
                                        Console.WriteLine("after fullscreen width:{0} height:{1}", element.Width, element.Height);
                                    }

                                    TransformHelper.TransformToCenter(element, new Size(StaticHelper.ResizedWidth, StaticHelper.ResizedHeight));
                                }

                                Console.WriteLine("Created the image element :" + element.Width.ToString() + "x" + element.Height.ToString());
                                RootWindow.Item_Dropped(this, new DropLayerEventArgs(element));

                                string pageIdentifier = UIElementProperties.GetPageProperty(element);
                                Console.WriteLine("Added new page and image dropped on page :" + pageIdentifier);

                                // The upload is awaited one second after the drop, and the
                                // dispatcher keeps running during that wait.
                                await Task.Delay(1000);

                                await this.RootWindow.UploadImportedImage(element as NRectImage);
                                fele.UpdateLoadingIndicator(++progress);
                            }
                            fele.ShowLoadingIndicator(false, 0, "");
                        }
                        else
                        {
                            // When not logged in, pages are created locally without server
                            // messages. Images are not scaled and are centred on the full screen
                            // size instead of the resized area.
                            for (int i = 0; i < cloudImages.Count; i++)
                            {
                                AddNewPage();
                                NRectImage element = new NRectImage(cloudImages[i].Url, 800, (MetaDataInfo)null);
                                if (!double.IsNaN(element.Width) &&
                                    !double.IsNaN(element.Height) &&
                                    element.Height != 0 &&
                                    element.Width != 0)
                                {
                                    TransformHelper.Transform(element, (StaticHelper.ScreenWidth - element.Width) / 2, (StaticHelper.ScreenHeight - element.Height) / 2);
                                }
                                this.RootWindow.Item_Dropped(this, new DropLayerEventArgs(element));
                            }
                        }
                        if (sender is OfficeFileControl)
                        {
                            (sender as OfficeFileControl).CloseWidget();
                        }
                    };

                    // When the dialog closes, DialogRemoved is raised with the control as sender,
                    // and the handler's captured reference is cleared.
                    fele.Closed += (s, e) =>
                    {
                        this.DialogRemoved?.Invoke(s, null);
                        fele = null;
                    };
                    if (DialogDropped != null)
                    {
                        this.DialogDropped(this, new DropLayerEventArgs(fele));
                    }
                }
                else if (ele is Panel)
                {
                    Panel ele1 = ele as Panel;
                    // The children are copied to a list first because removing them while
                    // enumerating Children would break the enumeration. Each child is moved onto
                    // the current page.
                    IList<object> list = new List<object>();
                    foreach (var x in ele1.Children)
                    {
                        list.Add(x);
                    }
                    foreach (var x in list)
                    {
                        FrameworkElement ele2 = x as FrameworkElement;
                        ele1.Children.Remove(ele2);
                        QUATELORCanvas.Add(x as FrameworkElement);
                    }
                }
                else if (ele is FrameworkElement)
                {
                    FrameworkElement ele1 = ele as FrameworkElement;
                    // An office file widget reopens its file in the office control when clicked.
                    if (ele1 is OfficeFileWidget)
                    {
                        (ele1 as OfficeFileWidget).Click += (s, e) =>
                        {
                            this.RootWindow.OpenOfficeFileCtrl((s as OfficeFileWidget).CurrentFilename);
                        };
                    }
                    if (!double.IsNaN(ele1.Width) &&
                        !double.IsNaN(ele1.Height) &&
                        ele1.Height != 0 &&
                        ele1.Width != 0)
                    {
                        TransformHelper.TransformToCenter(ele1, new Size(StaticHelper.ScreenWidth, StaticHelper.ScreenHeight));
                    }
                    // The element is centred on the screen when it has a real size, then handed to
                    // the host through ItemImported.
                    if (ItemImported != null)
                    {
                        ItemImported(this, new DropLayerEventArgs(ele1));
                        return;
                    }
                }
                else if (ele is IList<NRectImage>)
                {
                    if(type == FileTypes.PDF || type == FileTypes.DOCX || type == FileTypes.PPTX || type == FileTypes.XLSX)
                    {
                        // Converted document pages each get a new page and a page-add message,
                        // then their image is raised through ItemImported; no page-select is sent
                        // here.
                        IList<NRectImage> images = ele as IList<NRectImage>;
                        for(int i = 0; i < images.Count; i++)
                        {
                            AddNewPage();
                            AddPageToServer(CurrentPageIndex);
                            ItemImported?.Invoke(this, new DropLayerEventArgs(images[i]));
                        }                        
                    }
                }
                else if(type == FileTypes.MAP)
                {
                    HeaderJSON headerJSON = ele as HeaderJSON;
                    foreach(Item item in headerJSON.Items)
                    {
                        // The stroke text holds whitespace-separated x and y values read with the
                        // invariant culture. "10 20 30 40" gives the points (10,20) and (30,40),
                        // and an odd value at the end is skipped by the loop bound.
                        if(item.Type == "polyline")
                        {
                            IList<Point> points = new List<Point>();
                            string[] array = item.Stroke.Split();
                            for (int i = 0; i < array.Length - 1; i += 2)
                            {
                                points.Add(new Point(Convert.ToDouble(array[i], System.Globalization.CultureInfo.InvariantCulture), Convert.ToDouble(array[i + 1], System.Globalization.CultureInfo.InvariantCulture)));
                            }

                            System.Windows.Shapes.Path path = GeometryHelper.CreatePath(
                                isClosed: true,
                                geometry: GeometryHelper.CreateGeometry(points, isClosed: false)
                            );

                            // The path keeps the item id as its Tag, takes its size, thickness and
                            // colour from the item, and is cached as a bitmap. It is then moved,
                            // rotated and scaled about the origin as the item describes.
                            path.Tag = item.Id;
                            path.Height = item.Bounds.Height;
                            path.Width = item.Bounds.Width;
                            path.StrokeThickness = item.ElementSize;
                            BrushConverter bc = new BrushConverter();
                            path.Stroke = bc.ConvertFromString(item.ElementColor) as SolidColorBrush;

                            path.CacheMode = new BitmapCache();

                            TransformHelper.Transform(path,
                                item.Bounds.X,
                                item.Bounds.Y,
                                item.Angle,
                                item.Scale.X,
                                item.Scale.Y,
                                new Point(0, 0)
                            );

                            ItemImported(this, new DropLayerEventArgs(path));
                        }
                        else if(item.Type == "image")
                        {
                            // Map images are loaded from the application data folder joined with
                            // the item's relative path, as an absolute URI. Item types other than
                            // polyline and image are skipped.
                            NRectImage nrectImage = new NRectImage();
                            nrectImage.Tag = item.Id;
                            nrectImage.Height = item.Bounds.Height;
                            nrectImage.Width = item.Bounds.Width;

                            string localImagePath = ResLibHelper.InstellispaceData + "\\" + item.Local;

                            nrectImage.Source = new BitmapImage(new Uri(
                                localImagePath,
                                UriKind.Absolute
                            ));

                            ItemImported(this, new DropLayerEventArgs(nrectImage));
                        }
                    }
                    
                }
            }
        }

        /// <summary>
        /// Looks only at top-level groups on each imported page. FindChild then walks the nested
        /// groups, so videos placed directly on a page are not hooked up.
        /// </summary>
        private void InitializeEventsForXAMLImportedElements(IList<Canvas> listCanvas)
        {
            foreach (Canvas element in listCanvas)
            {
                foreach (object obj in element.Children) //not recurisvly check for inner group(s)
                {
                    if (obj is GroupCanvas)
                    {
                        FindChild((obj as GroupCanvas));
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first walk that connects every NVideo inside nested groups to ItemImported, so its
        /// screen captures come back as imported items.
        /// </summary>
        private void FindChild(GroupCanvas groupCanvas)
        {
            foreach (object obj in groupCanvas.Children)
            {
                if (obj is GroupCanvas)
                {
                    FindChild(obj as GroupCanvas);
                }
                else if (obj is NVideo)
                {
                    (obj as NVideo).ScreenCaptured += MainMenu_ScreenCaptured;
                }
            }
        }

        /// <summary>
        /// Passes the video's captured frame on as an imported item.
        /// </summary>
        private void MainMenu_ScreenCaptured(object sender, DropLayerEventArgs args)
        {
            this.ItemImported(this, args);
        }
       
        /// <summary>
        /// Toolbar route to the import dialog; it passes null routed arguments.
        /// </summary>
        internal void MainToolbar_ImportBtnClicked(object sender, EventArgs e) { ImportBtn_Click(sender, null); }

        /// <summary>
        /// Restores a backup file by importing it with the IM rules.
        /// </summary>
        public void ImportBackup(string filename)
        {
            object obj = FileImporter.Import(filename);
            Import(obj, FileTypes.IM);
        }
        #endregion

        #region Events
        /// <summary>
        /// Public entry point to the exit flow, including the save prompt.
        /// </summary>
        public void ExitApp()
        {
            ExitBtn_Click(this, null);
        }

        /// <summary>
        /// Yes saves all pages in TELVAREN format first; a cancelled or failed save aborts the
        /// exit. Both Yes and No then delete the backup, dispose the window, stop recording, notify
        /// the window and end the process with Environment.Exit, which skips normal application
        /// shutdown. Cancel does nothing.
        /// </summary>
        private void ExitBtn_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show(Strings.Get("SaveBeforeQuit"), Strings.Get("SaveBeforeQuitCaption"), MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                if (!HandleExportAll(FileTypes.TELVAREN))
                {
                    return;
                }
                RootWindow.DeleteBackup();
                if (RootWindow != null)
                {
                    (RootWindow as IDisposable).Dispose();
                }
                if (ScreenRec != null)
                {
                    ScreenRec.Stop();
                }
                if (RootWindow != null)
                {
                    RootWindow.ExitingApp();
                }
                Environment.Exit(0);
            }
            else if (result == MessageBoxResult.No)
            {
                RootWindow.DeleteBackup();
                if (RootWindow != null)
                {
                    (RootWindow as IDisposable).Dispose();
                }
                if (ScreenRec != null)
                {
                    ScreenRec.Stop();
                }
                if (RootWindow != null)
                {
                    RootWindow.ExitingApp();
                }
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Switches the canvas.
        /// </summary>
        /// <param name="canvas">The canvas.</param>
        private void SwitchCanvas(Panel canvas)
        {
            QUATELORCanvas.ItemCanvas = canvas as ItemCanvas;
            if (PageSwitched != null)
            {
                PageSwitched(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Undo, redo and replay only raise their event when someone is subscribed.
        /// </summary>
        private void UndoBtn_Click(object sender, RoutedEventArgs e)
        {
            if (this.UndoClicked != null)
            {
                this.UndoClicked(this, EventArgs.Empty);
            }
        }

        private void RedoBtn_Click(object sender, RoutedEventArgs e)
        {
            if (this.RedoClicked != null)
            {
                this.RedoClicked(this, EventArgs.Empty);
            }
        }

        private void ActivityReplay_Click(object sender, RoutedEventArgs e)
        {
            if (this.ActivityReplayClicked != null)
            {
                this.ActivityReplayClicked(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Prints only the first selected thumb's canvas. It stops after that thumb even when the
        /// dialog is cancelled.
        /// </summary>
        private void PrintSelectedBtn_Click(object sender, RoutedEventArgs e)
        {
            foreach (object obj in CanvasStack.Children)
            {
                if (obj is PanelThumb)
                {
                    PanelThumb panelThumb = obj as PanelThumb;
                    if (panelThumb.IsSelected)
                    {
                        System.Windows.Controls.PrintDialog pd = new PrintDialog();
                        if (pd.ShowDialog() == true)
                        {
                            pd.PrintVisual(panelThumb.Canvas, "PrintPage");
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Works in two phases. All pages are first written in stack order to a temporary XPS file,
        /// replacing any old one. A landscape print dialog with page ranges then reads that file
        /// back. Exceptions in either phase are only logged, so no error is shown when printing
        /// fails.
        /// </summary>
        private void PrintBtn_Click(object sender, RoutedEventArgs e)
        {
            string dir = ResLibHelper.TempDocPath;
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            string file = "\\" + "tempprint.xps";
            if (File.Exists(dir + file))
            {
                File.Delete(dir + file);
            }
            try
            {
                List<Visual> vc = new List<Visual>();
                foreach (object obj in CanvasStack.Children)
                {
                    if (obj is PanelThumb)
                    {
                        PanelThumb panelThumb = obj as PanelThumb;
                        vc.Add(panelThumb.Canvas);
                    }
                }

                using (XpsDocument xpsd = new XpsDocument(dir + file, FileAccess.ReadWrite))
                {
                    XpsDocumentWriter xpsdw = XpsDocument.CreateXpsDocumentWriter(xpsd);
                    SaveVisuals(xpsdw, vc);
                    xpsd.Close();
                }
            }
            catch (Exception e1)
            {
                log.Debug(e1.Message);
                log.Debug(e1.StackTrace);
            }
            try
            {
                WinGadgetsHelper.StartOnScreenKeyboard();
                PrintDialog pd = new PrintDialog();
                pd.UserPageRangeEnabled = true;
                pd.PrintTicket.PageOrientation = System.Printing.PageOrientation.Landscape;
                if (pd.ShowDialog() == true)
                {
                    FixedDocument doc = new FixedDocument();
                    using (XpsDocument xpsd = new XpsDocument(dir + file, FileAccess.Read))
                    {
                        // Prints the first fixed document of the sequence, which holds the pages
                        // written above.
                        doc = xpsd.GetFixedDocumentSequence().References[0].GetDocument(false);

                        DocumentPaginator paginator = doc.DocumentPaginator;
                        // A user page range wraps the paginator so only the chosen pages go to the
                        // printer.
                        if (pd.PageRangeSelection == PageRangeSelection.UserPages)
                        {
                            paginator = new PageRangeDocumentPaginator(doc.DocumentPaginator, pd.PageRange) as DocumentPaginator;
                        }

                        pd.PrintDocument(paginator, "PrintPages");
                        xpsd.Close();
                    }
                }
            }
            catch (Exception e2) //Printer not charged, e.g. printer offline
            {
                log.Debug(e2.Message);
                log.Debug(e2.StackTrace);
            }
        }

        /// <summary>
        /// Exposes a 1-based printer page range as a 0-based paginator over the source. For a
        /// 10-page document, the range 3 to 5 gives a start of 2, an end of 4 and 3 pages. The
        /// range 8 to 20 has its end clamped to 9, which gives 2 pages.
        /// </summary>
        public class PageRangeDocumentPaginator : DocumentPaginator
        {
            private int _startIndex;
            private int _endIndex;
            private DocumentPaginator _paginator;

            public PageRangeDocumentPaginator(DocumentPaginator paginator, PageRange pageRange)
            {
                this._startIndex = pageRange.PageFrom - 1;
                this._endIndex = pageRange.PageTo - 1;
                this._paginator = paginator;
                this._endIndex = Math.Min(this._endIndex, this._paginator.PageCount - 1);
            }

            public override DocumentPage GetPage(int pageNumber)
            {
                // Page 0 of this paginator is the source page at the start index. A fixed page is
                // rebuilt in a new ContainerVisual from shallow copies of its children, made
                // through the non-public MemberwiseClone. Their private _parent field is cleared
                // so they can be added to the new visual. Children without that field are left
                // out.
                DocumentPage page = this._paginator.GetPage(pageNumber + this._startIndex);
                ContainerVisual newPage = new ContainerVisual();

                //Clone the source page as the DocumentPage might be disposed later
                if (page.Visual is FixedPage)
                {
                    foreach (object ele in (page.Visual as FixedPage).Children)
                    {
                        MethodInfo clone = ele.GetType().GetMethod("MemberwiseClone",
                            System.Reflection.BindingFlags.Instance |
                            System.Reflection.BindingFlags.NonPublic);
                        UIElement clonedPageContent = clone.Invoke(ele, null) as UIElement;

                        //Get the internal property that holds the link to the parent FixedPage
                        FieldInfo parentPageField = clonedPageContent.GetType().GetField("_parent",
                            System.Reflection.BindingFlags.Instance |
                            System.Reflection.BindingFlags.NonPublic);

                        if (parentPageField != null)
                        {
                            //Null out the parent link so it can be reused
                            parentPageField.SetValue(clonedPageContent, null);
                            newPage.Children.Add(clonedPageContent);
                        }
                    }
                    return new DocumentPage(newPage, page.Size, page.BleedBox, page.ContentBox);
                }
                return page;
            }

            /// <summary>
            /// Always reports a valid count, because the count is computed directly from the
            /// source.
            /// </summary>
            public override bool IsPageCountValid
            {
                get { return true; }
            }

            public override int PageCount
            {
                // Returns 0 when the start lies past the source's last page or past the clamped
                // end; otherwise it counts both ends inclusively.
                get
                {
                    if (this._startIndex > this._paginator.PageCount - 1)
                        return 0;
                    if (this._startIndex > this._endIndex)
                        return 0;
                    return this._endIndex - this._startIndex + 1;
                }
            }

            public override Size PageSize
            {
                get { return this._paginator.PageSize; }
                set { this._paginator.PageSize = value; }
            }

            public override IDocumentPaginatorSource Source
            {
                get { return this._paginator.Source; }
            }
        }

        /// <summary>
        /// The batch collator writes each visual as one page in list order; EndBatchWrite completes
        /// the document.
        /// </summary>
        private void SaveVisuals(XpsDocumentWriter xpsdw, List<Visual> vc)
        {
            var vtxdw = (VisualsToXpsDocument)xpsdw.CreateVisualsCollator();
            foreach (Visual v in vc)
            {
                vtxdw.Write(v);
            }
            vtxdw.EndBatchWrite();
        }
        /// <summary>
        /// Only Yes deletes. The deleted page is CurrentThumb, and the deletion is sent to the
        /// server.
        /// </summary>
        private void DelPageBtn_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show(Strings.Get("DeletePageQuestion"), Strings.Get("DeletePageQuestionCaption"), MessageBoxButton.YesNoCancel, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                DeletePage(true);
            }
        }

        /// <summary>
        /// Closes the videos on the page first, both top-level ones and those inside groups, then
        /// raises PageDeleting. Another page is selected before the thumb is removed. After
        /// removal, with toServer set, page-select for the remaining page is sent, then page-delete
        /// with the removed page's Tag.
        /// </summary>
        private void DeletePage(bool toServer = false)
        {
            System.Console.WriteLine("Delet page server = {0}", toServer);
            IList<IVideo> listVideoCtrl = new List<IVideo>();
            foreach (FrameworkElement ele in CurrentThumb.Canvas.Children)
            {
                if (ele is GroupCanvas)
                {
                    foreach (FrameworkElement ele1 in (ele as GroupCanvas).Contains<IVideo>())
                    {
                        listVideoCtrl.Add(ele1 as IVideo);
                    }
                }
                else if (ele is IVideo)
                {
                    listVideoCtrl.Add(ele as IVideo);
                }
            }
            foreach (IVideo ivideo in listVideoCtrl)
            {
                ivideo.Close();
            }
            if (PageDeleting != null)
            {
                PageDeleting(this, EventArgs.Empty);
            }

            int currentIndex = CanvasStack.Children.IndexOf(CurrentThumb);
            PanelThumb deletingPanelThm = CurrentThumb;
            int newIndex = 0;
            // If this is the only page, a blank page is appended first and ends up at position 0.
            // When the last of several pages is deleted, the previous page is selected.
            if (currentIndex == (CanvasStack.Children.Count - 1))
            {
                if (CanvasStack.Children.Count > 1)
                {
                    newIndex = currentIndex - 1;
                    LastDown = CanvasStack.Children[newIndex];
                    HandleThumbUp();
                }
                else
                {
                    AddNewPage();
                }
            }
            else if (currentIndex == 0)
            {
                newIndex = currentIndex;
                LastDown = CanvasStack.Children[currentIndex + 1];
                HandleThumbUp();
            }
            else
            {
                // A middle page hands over to the previous one. Deleting position 2 of 5 selects
                // position 1 and reports 1.
                newIndex = currentIndex - 1;
                LastDown = CanvasStack.Children[newIndex];
                HandleThumbUp();
            }

            CanvasStack.Children.Remove(deletingPanelThm);
            if (toServer)
            {
                SwitchPageToServer(newIndex);
                DeletePagetoServer(deletingPanelThm.Tag.ToString());
            }

        }

        /// <summary>
        /// Sends page-delete for the given identifier. The event is raised without a null check.
        /// </summary>
        private void DeletePagetoServer(string pageIdentifier)
        {
            PageManipulationElements element = new PageManipulationElements()
            {
                Type = "page-delete",
                PageId = pageIdentifier
            };
            this.PageManipulationToServerEvent(this, element);
        }

        /// <summary>
        /// Pauses media while the lessons dialog is shown, and runs the resume pass when it is
        /// hidden.
        /// </summary>
        internal async Task LessonsDlgDisplayedEvt(bool isDisplay)
        {
            await PauseMediaFiles(isDisplay);
        }

        /// <summary>
        /// Deletes the page with the given Tag without any server message, so a deletion that came
        /// from the server is not sent back. When no page matches, the pages are only renumbered.
        /// </summary>
        public void RemovePage(string pageIdentifier)
        {
            foreach(PanelThumb panelThumb in this.CanvasStack.Children)
            {
                if(panelThumb.Tag != null && panelThumb.Tag.Equals(pageIdentifier))
                {
                    CurrentThumb = panelThumb;
                    DeletePage();
                    break;
                }
            }
            UpdateTotalPageCount();
        }

        /// <summary>
        /// Each quality button turns on the record toggle, whose Checked handler opens the
        /// expander, then starts recording at that quality.
        /// </summary>
        private void LQVideoSaveBtn_Click(object sender, RoutedEventArgs e)
        {
			if (this.RecordBtn.IsChecked == false)
			{
				this.RecordBtn.IsChecked = true;
            }
            HandleStartVideoSave(EScreenRecordQuality.LOW);
        }

        private void MQVideoSaveBtn_Click(object sender, RoutedEventArgs e)
        {
			if (this.RecordBtn.IsChecked == false)
			{
				this.RecordBtn.IsChecked = true;
            }
            HandleStartVideoSave(EScreenRecordQuality.MED);
        }

        private void HQVideoSaveBtn_Click(object sender, RoutedEventArgs e)
        {
			if (this.RecordBtn.IsChecked == false)
			{
				this.RecordBtn.IsChecked = true;
            }
            HandleStartVideoSave(EScreenRecordQuality.HIGH);
        }

        /// <summary>
        /// Checking the toggle only opens the quality expander; recording starts from one of the
        /// quality buttons.
        /// </summary>
        private void RecordBtn_Checked(object sender, RoutedEventArgs e)
        {
            if (!RecordExpander.IsExpanded)
                RecordExpander.IsExpanded = true;   
        }

        /// <summary>
        /// Asks for an AVI path. The suggested name is the localized recording text plus the year,
        /// month and day joined by dots without zero padding. An existing file is deleted first.
        /// Creating the Recorder starts capture and switches the button to its stop image. A
        /// cancelled dialog, a failed delete or any caught exception leaves recorder null and
        /// unchecks the toggle. The Unchecked handler then only resets the button image.
        /// </summary>
        private void HandleStartVideoSave(EScreenRecordQuality quality)
        {
            if (RecordExpander.IsExpanded)
                RecordExpander.IsExpanded = false;
            try
            {
                WinGadgetsHelper.StartOnScreenKeyboard();
                WinGadgetsHelper.DisableXvidDisplayStatus();
                InitDefaultSettings();
                filename = FileExporter.GetPathFromDialog(FileTypes.AVI, Strings.Get("ScratchPad_Recorded") + "_" + DateTime.Now.Year.ToString() + "." + DateTime.Now.Month.ToString() + "." + DateTime.Now.Day.ToString());
                try
                {
                    if (File.Exists(filename))
                    {
                        File.Delete(filename);
                    }
                }
                catch (Exception e1)
                {
                    log.Debug(e1.Message);
                    log.Debug(e1.StackTrace);
                    MessageBox.Show("Could not replace old file. Please make sure you have sufficient rights to delete it and if no other application is using it currently.", "Replace video", MessageBoxButton.OK, MessageBoxImage.Error);
                    filename = null;
                }
                if (!string.IsNullOrEmpty(filename))
                {
                    recorder = new Recorder(filename, encoder, encodingQuality, audioWaveFormat, encodeAudio, bitRate);
                    RecordBtn.Content = this.Resources["StopImg"] as System.Windows.Controls.Image;
                }
                else
                {
                    recorder = null;
                    RecordBtn.IsChecked = false;
                }
            }
            catch (System.Resources.MissingSatelliteAssemblyException) //Expression Encoder 4 SP2 not installed
            {
                RecordBtn.Background = this.Resources["RecordBrush"] as ImageBrush;
                recorder = null;
                RecordBtn.IsChecked = false;
                MessageBox.Show("Please install Expression Encoder 4 SP2, if it's not already installed.", "Missing Encoder", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (NotSupportedException) //renderingmode = norender
            {
                RecordBtn.Background = this.Resources["RecordBrush"] as ImageBrush;
                recorder = null;
                RecordBtn.IsChecked = false;
                MessageBox.Show(Strings.Get("MissingWMEncoder"), Strings.Get("RecordErrorCaption"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception exception)
            {
                log.Debug(Assembly.GetExecutingAssembly().GetName().Version.ToString());
                log.Debug(exception.Message);
                log.Debug(exception.StackTrace);
                RecordBtn.Background = this.Resources["RecordBrush"] as ImageBrush;
                recorder = null;
                RecordBtn.IsChecked = false;
                MessageBox.Show(Strings.Get("RecordError"), Strings.Get("RecordErrorCaption"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Unchecking closes the expander and finishes the recording.
        /// </summary>
        private void RecordBtn_Unchecked(object sender, RoutedEventArgs e)
        {
            if (RecordExpander.IsExpanded)
                RecordExpander.IsExpanded = false;
            HandleStopVideoSave();
        }

        /// <summary>
        /// Disposing the recorder completes the file. The user may then open Explorer with the file
        /// selected, after which the app switches to desktop mode. With no active recorder, only
        /// the button image is reset.
        /// </summary>
        private void HandleStopVideoSave()
        {
            try
            {
                RecordBtn.Content = this.Resources["RecordImg"] as System.Windows.Controls.Image;
                if (recorder != null)
                {
                    recorder.Dispose();
                    recorder = null;
                    if (MessageBox.Show(Strings.Get("SuccessRecordedOpenFolder"), Strings.Get("SuccessRecordedOpenFolderCaption"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        new System.Diagnostics.Process
                        {
                            StartInfo =
                            {
                                FileName = "explorer.exe",
                                Arguments = "/select, \"" + filename + "\""
                            }
                        }.Start();
                        ToDesktop();
                    }
                }
            }
            catch (Exception e1)
            {
                log.Debug(e1.Message);
                log.Debug(e1.StackTrace);
                MessageBox.Show(Strings.Get("RecordError"), Strings.Get("RecordErrorCaption"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void VideoProgessInfo_Click(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// Mirrors the page index dialog between left and right alignment; other alignments are
        /// left as they are.
        /// </summary>
        private void ToolbarSwitcher_Switched(object sender, EventArgs e)
        {
            if (PageIndexDialog != null)
            {
                if (PageIndexDialog.HorizontalAlignment == HorizontalAlignment.Left)
                {
                    PageIndexDialog.HorizontalAlignment = HorizontalAlignment.Right;
                }
                else if (PageIndexDialog.HorizontalAlignment == HorizontalAlignment.Right)
                {
                    PageIndexDialog.HorizontalAlignment = HorizontalAlignment.Left;
                }
            }
        }

        /// <summary>
        /// Opens page index mode through the toggle's Checked handler.
        /// </summary>
        public void PageIndexOpen()
        {
            PageIndexBtn.IsChecked = true;
        }

        /// <summary>
        /// Closes page index mode and the horizontal page dialog.
        /// </summary>
        public void PageIndexClose()
        {
            PageIndexBtn.IsChecked = false;
            if (HorizontalPageDialog != null)
            {
                HorizontalPageDialog.Close();
            }
        }

        /// <summary>
        /// Moves the thumbnail scroller from its current parent into the horizontal dialog; it has
        /// to be detached before SetContent. The thumbs are enlarged to 236 by 100. Pages not yet
        /// laid out are briefly made current and then redrawn. The previously shown page is
        /// restored by identifier before the dialog is shown through DialogDropped.
        /// </summary>
        private void PageIndexBtn_Checked(object sender, RoutedEventArgs e)
        {
            if(HorizontalPageDialog == null)
            {
                HorizontalPageDialog = new HorizontalPageDialog();
                HorizontalPageDialog.Closed += HorizontalPageDialog_Closed;
                HorizontalPageDialog.PrevClicked += HorizontalPageDialog_PrevPage;
                HorizontalPageDialog.NextClicked += HorizontalPageDialog_NextPage;
            }   
            (CanvasThumbScroller.Parent as Panel).Children.Remove(CanvasThumbScroller);
            this.CanvasStack.Orientation = System.Windows.Controls.Orientation.Horizontal;
            this.CanvasStack.Width = SystemParameters.PrimaryScreenWidth - 20;
            Console.WriteLine("CanvasStack.Width :" + CanvasStack.Width.ToString());

            string prevPageIdentifier = QUATELORCanvas.ItemCanvas.Tag.ToString();
            foreach (PanelThumb thumb in this.CanvasStack.Children)
            {
                thumb.Width = 217 + 19;
                thumb.Height = 100;
                if (thumb.Canvas.ActualHeight == 0 || thumb.Canvas.ActualWidth == 0)
                {
                    QUATELORCanvas.ItemCanvas = thumb.Canvas as ItemCanvas;
                }
                thumb.DoUpdate();
                
            }
            SetPageCanvas(prevPageIdentifier);

            HorizontalPageDialog.SetContent(CanvasThumbScroller);

            if (this.DialogDropped != null)
            {
                this.DialogDropped(this, new DropLayerEventArgs(this.HorizontalPageDialog));
            }
        }

        /// <summary>
        /// Sets codec, quality 100, the NAudio 44M16 wave format and audio encoding. The audio bit
        /// rate is the entry at index (n + 1) / 2 of the ascending supported rates; with 8 rates
        /// that is index 4, the fifth lowest.
        /// </summary>
        private void InitDefaultSettings()
        {
            encoder = SharpAvi.KnownFourCCs.Codecs.Xvid;
            encodingQuality = 100;
            audioWaveFormat = NAudio.Wave.SupportedWaveFormat.WAVE_FORMAT_44M16;
            encodeAudio = true;
            audioQuality = (SharpAvi.Codecs.Mp3AudioEncoderLame.SupportedBitRates.Length + 1) / 2;
            bitRate = SharpAvi.Codecs.Mp3AudioEncoderLame.SupportedBitRates.OrderBy((int br) => br).ElementAt(audioQuality);
        }

        /// <summary>
        /// Closing the dialog unchecks the toggle, whose Unchecked handler puts the scroller back.
        /// </summary>
        private void HorizontalPageDialog_Closed(object sender, EventArgs args)
        {
            PageIndexBtn.IsChecked = false;
        }

        /// <summary>
        /// Scrolls the strip by one step, then goes to the previous page.
        /// </summary>
        private void HorizontalPageDialog_PrevPage(object sender, EventArgs args)
        {
            CanvasThumbScroller.LineLeft();
            PrevPage();
        }

        /// <summary>
        /// Scrolls the strip by one step, then goes to the next page, creating it if needed.
        /// </summary>
        private void HorizontalPageDialog_NextPage(object sender, EventArgs args)
        {
            CanvasThumbScroller.LineRight();
            NextPage();
        }

        /// <summary>
        /// Closing the page index dialog unchecks the page index toggle.
        /// </summary>
        private void PageIndexDialog_Closed(object sender, EventArgs args)
        {
            PageIndexBtn.IsChecked = false;
        }

        /// <summary>
        /// Moves the scroller back into the menu grid as a 360-wide horizontal strip of 60 by 60
        /// thumbs, and closes the page index dialog if it exists. The horizontal page dialog is not
        /// closed here.
        /// </summary>
        private void PageIndexBtn_Unchecked(object sender, RoutedEventArgs e)
        {
            (CanvasThumbScroller.Parent as Panel).Children.Remove(CanvasThumbScroller);
            this.CanvasThumbScroller.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
            this.CanvasThumbScroller.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            this.CanvasStack.Orientation = System.Windows.Controls.Orientation.Horizontal;
            this.CanvasStack.Width = 360;
            Console.WriteLine("CanvasStack.Width :" + CanvasStack.Width.ToString());
            foreach (PanelThumb thumb in this.CanvasStack.Children)
            {
                thumb.Width = 60;
                thumb.Height = 60;
            }
            PageGrid.Children.Add(CanvasThumbScroller);
            if(PageIndexDialog != null)
            {
                PageIndexDialog.Close();
            }            
        }

        /// <summary>
        /// Does nothing on the first page. Otherwise media is paused before the previous page is
        /// shown and announced.
        /// </summary>
        public async void PrevPage()
        {
            Console.WriteLine("prev page main menu");
            int targetIndex = CurrentPageIndex - 1;
            if(targetIndex >= 0)
            {
                await PauseMediaFiles(true);
                GotoPage(targetIndex);
            }            
        }

        /// <summary>
        /// Media is paused first. Going past the last page appends a page under the limit and sends
        /// page-add. For example, at position 2 of 3 pages, position 3 is created. GotoPage then
        /// also sends its background.
        /// </summary>
        public async void NextPage()
        {
            Console.WriteLine("next page main menu");
            await PauseMediaFiles(true);

            int targetIndex = CurrentPageIndex + 1;
            bool isNewPage = false;
            if (targetIndex > (this.CanvasStack.Children.Count - 1))
            {
                if (PageCount < MAX_PAGE_LIMIT)
                {
                    AddNewPage();
                    AddPageToServer(targetIndex);
                    isNewPage = true;
                }
                else
                {
                    MessageBox.Show(Strings.Get("AddPage"), Strings.Get("AddPageCaption"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }
            GotoPage(targetIndex, isNewPage);
        }

        /// <summary>
        /// Page Tags in stack order; this is the page order every server message carries.
        /// </summary>
        private string[] GetPageCollection()
        {
            string[] pageCollection = new string[CanvasStack.Children.Count];
            for(int i = 0; i < CanvasStack.Children.Count; i++)
            {
                pageCollection[i] = (CanvasStack.Children[i] as PanelThumb).Tag.ToString();
            }
            return pageCollection;
        }

        /// <summary>
        /// Sends page-add with the position, the Tag of the page at that position and the full page
        /// order.
        /// </summary>
        public void AddPageToServer(int currentIndex)
        {
            string[] pageCollection = GetPageCollection();
            PageAddingElements element = new PageAddingElements()
            {
                Type = "page-add",
                Index = currentIndex,
                PageId = (CanvasStack.Children[currentIndex] as PanelThumb).Tag.ToString(),
                PageCollection = pageCollection
            };
            this.AddPageToServerEvent(this, element);
        }

        /// <summary>
        /// The background type is read from the displayed canvas, not from the page at
        /// currentIndex. Callers call it right after that page became current. The URL and storage
        /// metadata are sent empty.
        /// </summary>
        public void AddPageBackgroundToServer(int currentIndex)
        {
            PageBackgroundElements element = new PageBackgroundElements()
            {
                Type = "bg-changed",
                BgDetails = new PageBgDetails()
                {
                    Type = QUATELORCanvas.ItemCanvas.BackgroundType.ToString(),
                    PageId = (CanvasStack.Children[currentIndex] as PanelThumb).Tag.ToString(),
                    Url = string.Empty,
                    MetaData = new MetaData()
                    {
                        Key = string.Empty,
                        Bucket = string.Empty,
                    }
                }
            };
            this.AddPageBgToServerEvent(this, element);
        }

        /// <summary>
        /// Sends page-select for the page at the given position, with the full page order.
        /// </summary>
        public void SwitchPageToServer(int currentIndex)
        {
            string[] pageCollection = GetPageCollection();
            PageManipulationElements element = new PageManipulationElements()
            {
                Type = "page-select",
                PageId = (CanvasStack.Children[currentIndex] as PanelThumb).Tag.ToString(),
                PageCollection = pageCollection
            };
            this.PageManipulationToServerEvent(this, element);
        }

        /// <summary>
        /// Deselects everything synchronously on the UI thread, then walks the direct children of
        /// top-level groups. NVideo is paused when it is playing or when enablePause is set.
        /// YouTube videos get PauseVideo(false) when they are on the displayed page or when
        /// resuming, and PauseVideo(true) otherwise. HttpsVideo is always paused.
        /// </summary>
        private async Task PauseMediaFiles(bool enablePause)
        {
            Console.WriteLine("PauseMediaFile start enablePause:" + enablePause.ToString());
            //pause item videos
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                QUATELORCanvas.DeselectAll();
            }));
            foreach (object obj in QUATELORCanvas.Items)
            {
                GroupCanvas element = obj as GroupCanvas;
                if (element != null)
                {
                    foreach (object child in element.Children)
                    {
                        if (child is NVideo)
                        {
                            NVideo nvideo = child as NVideo;
                            if (nvideo != null && (nvideo.IsPlaying || enablePause))
                            {
                                nvideo.PauseVideo();
                            }
                        }
                        else if (child is YoutubeVideo)
                        {
                            YoutubeVideo ytVideo = child as YoutubeVideo;
                            if (ytVideo != null)
                            {
                                string pageIdentifier = UIElementProperties.GetPageProperty(ytVideo);
                                if ((pageIdentifier != null && pageIdentifier.Equals(QUATELORCanvas.ItemCanvas.Tag)) || !enablePause)
                                {
                                    await ytVideo.PauseVideo(false);
                                }
                                else
                                {
                                    await ytVideo.PauseVideo(true);
                                }
                            }
                        }
                        else if(child is HttpsVideo)
                        {
                            HttpsVideo webvideo = child as HttpsVideo;
                            if(webvideo != null)
                            {
                                webvideo.Pause();
                            }
                        }
                    }
                }
            }
            Console.WriteLine("PauseMediaFile end enablePause:" + enablePause.ToString());
        }

        /// <summary>
        /// Selects the page when the index is in range and renumbers the pages. It always sends
        /// page-select, and for a new page also bg-changed.
        /// </summary>
        private void GotoPage(int index, bool isNewPage = false)
        {
            Console.WriteLine("going to page:" + index.ToString());
            if(index >=0 && index < CanvasStack.Children.Count)
            {
                LastDown = CanvasStack.Children[index];
                HandleThumbUp();
            }
            
            UpdateTotalPageCount();

            //Send to server
            SwitchPageToServer(index);
            if(isNewPage)
            {
                AddPageBackgroundToServer(index);
            }
        }

        /// <summary>
        /// Function to browse pages in the begining of the pdf export.
        /// This is to prevent whiteout pdf images for async web or video.
        /// </summary>
        private void BrowseAllPages()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                int currentIndex = CanvasStack.Children.IndexOf(CurrentThumb);
                Console.WriteLine("Browsing page curr: " + currentIndex.ToString());
                for (int i = 0; i < CanvasStack.Children.Count; i++)
                {
                    Console.WriteLine("Browsing page index: " + i.ToString());
                    LastDown = CanvasStack.Children[i];
                    HandleThumbUp();
                    var frame = new System.Windows.Threading.DispatcherFrame();
                    Task.Delay(1000).ContinueWith(t => frame.Continue = false);
                    System.Windows.Threading.Dispatcher.PushFrame(frame);
                }
                Console.WriteLine("Reset to previous page:" + currentIndex.ToString());
                LastDown = CanvasStack.Children[currentIndex];
                HandleThumbUp();
            }));
        }

        /// <summary>
        /// Renumbers the thumbs 1 to N in stack order and gives each one the total. It then raises
        /// CurrentPageChanged with a 1-based current page; at position 2 of 4 pages it reports 3
        /// and 4.
        /// </summary>
        private void UpdateTotalPageCount()
        {
            // Update page number
            short number = 1;

            foreach (var x in CanvasStack.Children)
            {
                PanelThumb panelThumb = (x as PanelThumb);
                panelThumb.Number = number++;
                (x as PanelThumb).TotalPage = Convert.ToString(CanvasStack.Children.Count);
            }
            if (CurrentPageChanged != null)
			{
				CurrentPageChanged(this, new PageChangedEventArgs(CurrentPageIndex + 1, CanvasStack.Children.Count));
			}
        }
        #region Key events

        /// <summary>
        /// Same path as the desktop button.
        /// </summary>
        public void ToDesktop()
        {
            ToDesktopBtn_Click(this, null);
        }

        /// <summary>
        /// Same path as the exit button, including the save prompt.
        /// </summary>
        public void Exit()
        {
            ExitBtn_Click(this, null);
        }
        #endregion

        /// <summary>
        /// Always false, so the menu is never transformed; assigned values are ignored.
        /// </summary>
        public bool IsTransformAllowed { get { return false; } set { } }

        private void CanvasThumbScroller_Scroll(object sender, ScrollEventArgs e)
        {
        }

        /// <summary>
        /// Compares each thumb's Tag as a string with pageId and stops at the first match.
        /// </summary>
        public bool IsPageExists(string pageId)
        {
            bool found = false;
            foreach (PanelThumb panel in CanvasStack.Children)
            {
                if(panel.Tag != null && panel.Tag.ToString() == pageId)
                {
                    found = true;
                    break;
                }
            }
            return found;
        }
    }
}
