/*
 * Runs the drawing toolbar: each tool button opens one animated picker in PickerGrid, and the
 * pickers' events are raised again as the toolbar's own events, so a host subscribes only here. A
 * tool click runs HandleButtons to check the button and uncheck its group, then
 * MakeAllPickerInvisibleExcept to open that picker and close the rest. The Trigger methods reach
 * the same handlers from code. Pen, colour and line picks also update the ArrowHandler, and
 * picking a highlighter saves the line thickness so a later solid pen can restore it.
 * SwitchPosition moves the toolbar to the other side and flips the direction pickers open in.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;

using log4net;

using TELVAREN.WPF.Controls.DropLayer;
using TELVAREN.WPF.Controls.Buttons;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Dialogs;

using TELVAREN.QUATELOR.ScratchPad.Widgets.Menu.EventArguments;

using TELVAREN.QUATELOR.ScratchPad.Composition;
using TELVAREN.QUATELOR.ScratchPad.Toolbars.Tooltip;
using TELVAREN.QUATELOR.ScratchPad.Toolbars.Handler;
using TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker;
using TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker.EventArguments;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars
{
    /// <summary>
    /// Interaction logic for Toolbar.xaml
    /// </summary>
    public partial class Toolbar : UserControl, TELVAREN.WPF.Controls.Interfaces.ISwitchableControl, TELVAREN.WPF.Controls.Interfaces.INotDeleteable
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(Toolbar));

        #region tool objects
        /// <summary>
        /// Replaced by a new Spotlight on every spotlight click from the extras picker.
        /// </summary>
        private Widgets.Tools.Spotlight SpotL;
        /// <summary>
        /// Replaced by a new ScreenCurtain on every curtain click from the extras picker.
        /// </summary>
        private Widgets.Tools.ScreenCurtain SCurtain;
        /// <summary>
        /// Holds the interface built by the latest EyeSIGHTBtn_Click; each click replaces it.
        /// </summary>
        private TELVAREN.WPF.Controls.Player.EyeSIGHTInterface EyeSIGHT;
        /// <summary>
        /// Built in the constructor before the picker events that write to it are hooked. The
        /// RootWindow setter, the colour and line handlers and HandleButtons all write through this
        /// field.
        /// </summary>
        private TELVAREN.QUATELOR.ScratchPad.Toolbars.Handler.ArrowHandler ArrowH;
        /// <summary>
        /// Line thickness saved when a highlighter marker is picked and restored on the next solid
        /// pen pick. It only has meaning while WasHighlighterBefore is true.
        /// </summary>
        private double ThicknessBeforeHighlighter;
        /// <summary>
        /// True from a highlighter pick until the next solid pen pick. This stops a second
        /// highlighter pick from overwriting the saved thickness with the highlighter's own.
        /// </summary>
        private bool WasHighlighterBefore;
        #endregion

        #region properties
        /// <summary>
        /// Events the host subscribes to; the handlers below raise picker events again through
        /// them. Each raiser checks for null first, so raising with no subscribers does nothing.
        /// </summary>
        public event EventHandler DrawBtnClicked;
        public event EventHandler SelectBtnClicked;
        public event EventHandler FillBucketBtnClicked;
        public event BrushSelectedEventHandler BrushSelected;
        public event EventHandler WritingRecognitionClicked;
        public event EventHandler ShapeRecognitionClicked;
        public event LineStyleSelectedEventHandler LineStyleSelected;
        public event FunctionSelectedEventHandler FunctionSelected;
        public event ArrowSelectedEventHandler ArrowSelected;
        public event DropLayerEventHandler PathRefDropped;
        public event EventHandler PointEraserSelected;
        public event EventHandler StrokeEraserSelected;
        public event DropLayerEventHandler ScreenShotDropped;
        public event ItemsCopiedEventHandler ItemsCopied;
        public event ItemDeletedEventHandler ItemDeleted;
        public event ShapeSelectedEventHandler ShapeSelected;
        public event EventHandler TextToolSelected;
        public event DropLayerEventHandler PasteDropped;
        public event DropLayerEventHandler ObjectDropped;
        public event EventHandler ConferenceClicked;
        public event DropLayerEventHandler EyeSIGHTImageDropped;
        public event EventHandler StampSelected;
        public event EventHandler EraseAllClicked;
        public event EventHandler EraseObjectsClicked;
        public event EventHandler EraseStrokesClicked;
        public event EventHandler PreSmoothingSelected;
        public event EventHandler PostSmoothingSelected;
        /// <summary>
        /// Last brush chosen in either the colour picker or the background picker, whichever fired
        /// most recently. It starts as the colour picker's brush.
        /// </summary>
        public Brush SelectedBrush { get; set; }
        /// <summary>
        /// The constructor sets this to Right and VerticalPosition to Center.
        /// </summary>
        public HorizontalAlignment HorizontalPosition { get; set; }
        public VerticalAlignment VerticalPosition { get; set; }

        private INCanvas _QUATELORCanvas;
        /// <summary>
        /// A null value is ignored and the previous canvas stays. A non-null canvas is also set as
        /// SelectionPickerTool.SelectionCanvas, so both keep the same canvas.
        /// </summary>
        public INCanvas QUATELORCanvas
        {
            get { return _QUATELORCanvas; }
            set
            {
                if (value != null)
                {
                    _QUATELORCanvas = value;
                    this.SelectionPickerTool.SelectionCanvas = value;
                }
            }
        }

        private Size StartSize;

        private System.Windows.Window _RootWindow;
        /// <summary>
        /// Also passes the window to the arrow handler. The pen and marker handlers cast this to
        /// MainWindow to reach its StampOverlay, so it must hold a MainWindow before either is
        /// picked.
        /// </summary>
        public System.Windows.Window RootWindow
        {
            get { return _RootWindow; }
            set
            {
                _RootWindow = value;
                this.ArrowH.RootWindow = this.RootWindow;
            }
        }
        #endregion

        #region getter/setter
        /// <summary>
        /// Returns the line picker held inside the thickness picker. Changes made here and in the
        /// thickness picker act on the same object.
        /// </summary>
        public LinePicker LinePickerTool
        {
            get
            {
                return this.ThicknessPickerTool.LinePickerTool;
            }
        }
        #endregion

        /// <summary>
        /// Sign given to pickers as DirectionFactor when they open. It starts at -1 and
        /// SwitchPosition negates it, so it is only ever -1 or 1.
        /// </summary>
        private int PickerDirection = -1;

        /// <summary>
        /// InitializeComponent must run first because every later step touches named XAML elements.
        /// ArrowH is built before the picker events that write to it are hooked.
        /// </summary>
        public Toolbar()
        {

            this.InitializeComponent();
            this.SideSwitcher = new SideSwitcherDelegate(this);

            this.HorizontalPosition = HorizontalAlignment.Right;
            this.VerticalPosition = VerticalAlignment.Center;

            this.ArrowH = new ArrowHandler(this, ArrowPickerTool);
            this.ArrowH.ArrowRefDropped += new DropLayerEventHandler(this.RefDropped);

            this.StartSize = new Size(110, 390);

            // Copies the colour picker's initial brush so SelectedBrush matches it before any
            // pick.
            this.SelectedBrush = this.ColorPickerTool.SelectedBrush;

            // Sets the branding label from the configured brand. Unknown brands get the same text
            // as the first case, and one brand also dims the drag handle and projector images.
            switch (ConfigurationSettings.GetInstance().CurrentBrand)
            {
                case IntelliSpace_Brand.TELVAREN:
                    this.toolBar_branding.Text = "SOLVENEX";
                    break;
                case IntelliSpace_Brand.MITAVAN:
                    this.toolBar_branding.Text = "     EVLAVIK";
                    this.drag_handle_image.Opacity = 0.8;
                    this.projector.Opacity = 0.7;
                    break;
                case IntelliSpace_Brand.SyvoMex:
                    this.toolBar_branding.Text = "";
                    break;
                case IntelliSpace_Brand.quavonor:
                    this.toolBar_branding.Text = "";
                    break;
                default:
                    toolBar_branding.Text = "SOLVENEX";
                    break;
            }

            // For this brand the toolbar subscribes to its own EyeSIGHTImageDropped event. Images
            // from an interface built by EyeSIGHTBtn_Click therefore reach
            // ExtrasPickerTool_EyeSIGHTDropped, which raises ObjectDropped and fades the element
            // in.
            if (ConfigurationSettings.GetInstance().CurrentBrand == IntelliSpace_Brand.MITAVAN)
            {
                this.EyeSIGHTImageDropped += new DropLayerEventHandler(ExtrasPickerTool_EyeSIGHTDropped);
            }
            #region event hooking


            this.ArrowPickerTool.ArrowSelected += new ArrowSelectedEventHandler(ArrowPickerTool_ArrowSelected);

            this.ColorPickerTool.BrushSelected += new BrushSelectedEventHandler(ColorPickerTool_BrushSelected);

            // The line picker and the pen picker share one handler, so a style from either sets
            // the arrow thickness and raises LineStyleSelected.
            this.LinePickerTool.LineStyleSelected += new LineStyleSelectedEventHandler(LinePickerTool_LineStyleSelected);

            this.PenPickerTool.LineStyleSelected += new LineStyleSelectedEventHandler(LinePickerTool_LineStyleSelected);
            // Marker and solid pen picks go through the highlighter save and restore handlers
            // below rather than straight to LineStyleSelected.
            this.PenPickerTool.MarkerSelected += new LineStyleSelectedEventHandler(PenPickerTool_MarkerSelected);
            this.PenPickerTool.PreSmoothingSelected += new EventHandler(PenPickerTool_PreSmoothingSelected);
            this.PenPickerTool.SolidPenSelected += new LineStyleSelectedEventHandler(PenPickerTool_SolidPenSelected); ;
            this.PenPickerTool.PostSmoothingSelected += new EventHandler(PenPickerTool_PostSmoothingSelected);
            this.PenPickerTool.StampSelected += new EventHandler(PenPickerTool_StampSelected);


            this.BackgroundPickerTool.BrushSelected += new BrushSelectedEventHandler(BackgroundPickerTool_BrushSelected);

            this.FunctionPickerTool.FunctionSelected += new FunctionSelectedEventHandler(FunctionPickerTool_FunctionSelected);
            this.FunctionPickerTool.PathRefDropped += new DropLayerEventHandler(RefDropped);

            this.EraserPickerTool.PointEraserSelected += new EventHandler(EraserPickerTool_PointEraserSelected);
            this.EraserPickerTool.StrokeEraserSelected += new EventHandler(EraserPickerTool_StrokeEraserSelected);
            this.EraserPickerTool.EraseAllClicked += new EventHandler(EraserPickerTool_EraseAllClicked);
            this.EraserPickerTool.EraseObjectsClicked += new EventHandler(EraserPickerTool_EraseObjectsClicked);
            this.EraserPickerTool.EraseStrokesClicked += new EventHandler(EraserPickerTool_EraseStrokesClicked);


            this.ExtrasPickerTool.SpotlightBtnClicked += new EventHandler(this.SpotlightBtn_Click);
            this.ExtrasPickerTool.CurtainBtnClicked += new EventHandler(this.CurtainBtn_Click);

            // Same brand check as above. For that brand the extras picker's EyeSIGHT button builds
            // the interface here. Other brands get the interface or image from the picker's drop
            // events, which go straight to ExtrasPickerTool_EyeSIGHTDropped.
            if (ConfigurationSettings.GetInstance().CurrentBrand == IntelliSpace_Brand.MITAVAN)
            {
                this.ExtrasPickerTool.EyeSIGHTBtnClicked += new EventHandler(EyeSIGHTBtn_Click);
            }
            else
            {
                this.ExtrasPickerTool.EyeSIGHTInterfaceDropped += new DropLayerEventHandler(ExtrasPickerTool_EyeSIGHTDropped);
                this.ExtrasPickerTool.EyeSIGHTImageDropped += new DropLayerEventHandler(ExtrasPickerTool_EyeSIGHTDropped);
            }


            this.ExtrasPickerTool.WidgetSelected += new EventHandler(ExtrasPickerTool_WidgetSelected);
            this.ExtrasPickerTool.ConferenceClicked += new EventHandler(ExtrasPickerTool_ConferenceClicked);
            this.ExtrasPickerTool.BrowserDropped += new DropLayerEventHandler(ExtrasPickerTool_BrowserDropped);
            this.ExtrasPickerTool.MathWidgetDropped += new DropLayerEventHandler(ExtrasPickerTool_MathWidgetDropped);

            this.ShapePickerTool.ShapeRecognitionClicked += new EventHandler(this.ShapePickerTool_ShapeRecognitionClicked);
            this.ShapePickerTool.ShapeSelected += new ShapeSelectedEventHandler(ShapePickerTool_ShapeSelected);


            this.TextPickerTool.WritingRecognitionClicked += new EventHandler(TextPickerTool_WritingRecognitionClicked);
            this.TextPickerTool.TextToolClicked += new EventHandler(TextPickerTool_TextToolClicked);

            this.SnapShotPickerTool.ScreenShotMade += new DropLayerEventHandler(SnapShotPickerTool_ScreenShotMade);

            this.SelectionPickerTool.ItemsCopied += new ItemsCopiedEventHandler(SelectionPickerTool_ItemsCopied);
            this.SelectionPickerTool.ItemDeleted += new ItemDeletedEventHandler(SelectionPickerTool_ItemDeleted);
            this.SelectionPickerTool.PasteDropped += new DropLayerEventHandler(this.SelectionPickerTool_PasteDropped);

            #endregion
            MainToolbarTooltipHandler mthandler = new MainToolbarTooltipHandler(this);
            // Simulates a draw button click so the toolbar starts with the pen tool checked and
            // its picker open. This runs inside the constructor, before outside code can
            // subscribe, so DrawBtnClicked reaches no external handler here.
            this.DrawBtn.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

            // Takes the render transform declared in XAML for the slide animation; SwitchPosition
            // later replaces it with a new TranslateTransform.
            this.AnimTranslate = this.RenderTransform as TranslateTransform;
            // SlideIn and SlideOut reuse this one animation and change only its To value. It runs
            // 400 ms with exponential easing, and the first target of ScreenWidth + 180 is
            // overwritten before each use.
            this.MoveAnim = new DoubleAnimation(StaticHelper.ScreenWidth + 180, new Duration(TimeSpan.FromMilliseconds(400)));
            this.MoveAnim.EasingFunction = new ExponentialEase();
        }



        private void PenPickerTool_StampSelected(object sender, EventArgs e)
        {
            if (this.StampSelected != null)
                this.StampSelected(this, null);
        }
        /// <summary>
        /// Raises Click on the selection picker's copy button, so a copy started from code takes
        /// the same path as a tap, ItemsCopied included.
        /// </summary>
        public void TriggerCopy()
        {
            this.SelectionPickerTool.CopyBtn.RaiseEvent(new RoutedEventArgs(Button.ClickEvent, this.SelectionPickerTool.CopyBtn));
        }
        /// <summary>
        /// Same as TriggerCopy, for the paste button and the PasteDropped path.
        /// </summary>
        public void TriggerPaste()
        {
            this.SelectionPickerTool.PasteBtn.RaiseEvent(new RoutedEventArgs(Button.ClickEvent, this.SelectionPickerTool.PasteBtn));
        }

        /// <summary>
        /// Restores the thickness saved on the highlighter pick: for example 3 is saved, the
        /// highlighter uses 20, and this sets 3 again. It then passes the solid pen's args through
        /// the line style handler. Without an earlier highlighter pick the thickness is left as it
        /// is. Either way the main window's stamp overlay is deactivated.
        /// </summary>
        private void PenPickerTool_SolidPenSelected(object sender, LineStyleSelectedEventArgs args)
        {
            if (WasHighlighterBefore)
            {
                this.LinePickerTool.Thickness = ThicknessBeforeHighlighter;
                this.WasHighlighterBefore = false;
                LinePickerTool_LineStyleSelected(sender, args);

            }

            (this.RootWindow as MainWindow).StampOverlay.DeActivate();
        }

        /// <summary>
        /// Only the first highlighter pick in a row saves the thickness and applies
        /// args.HighlighterThickness. A repeat highlighter pick, or a marker that is not a
        /// highlighter, changes no thickness. Example: thickness 3 with highlighter 20 saves 3 and
        /// sets 20 until a solid pen is picked.
        /// </summary>
        private void PenPickerTool_MarkerSelected(object sender, LineStyleSelectedEventArgs args)
        {

            if (args.IsHighlighter && !WasHighlighterBefore)
            {
                ThicknessBeforeHighlighter = this.LinePickerTool.Thickness;
                WasHighlighterBefore = true;
                this.LinePickerTool.Thickness = args.HighlighterThickness;
                LinePickerTool_LineStyleSelected(sender, args);
            }
            (this.RootWindow as MainWindow).StampOverlay.DeActivate();

        }
        #region Animation
        /// <summary>
        /// Set from RenderTransform in the constructor and replaced in SwitchPosition; both slide
        /// methods animate its X.
        /// </summary>
        TranslateTransform AnimTranslate;
        DoubleAnimation MoveAnim;
        /// <summary>
        /// Targets ScreenWidth + 50, e.g. 1970 on a 1920 wide screen, using the shared 400 ms ease.
        /// </summary>
        public void SlideOut()
        {
            this.MoveAnim.To = StaticHelper.ScreenWidth + 50;
            this.AnimTranslate.BeginAnimation(TranslateTransform.XProperty, this.MoveAnim);
        }
        /// <summary>
        /// Targets ScreenWidth minus the explicit Width property, e.g. 1920 − 110 = 1810. Width is
        /// not ActualWidth, and if Width was never set it is NaN, which makes the target NaN.
        /// </summary>
        public void SlideIn()
        {
            this.MoveAnim.To = StaticHelper.ScreenWidth - this.Width;
            this.AnimTranslate.BeginAnimation(TranslateTransform.XProperty, this.MoveAnim);
        }
        #endregion
        /// <summary>
        /// Passes the event on with the picker's own sender, fades the new element in, then
        /// switches the toolbar to the select tool through TriggerSelectButton.
        /// </summary>
        private void ExtrasPickerTool_BrowserDropped(object sender, DropLayerEventArgs args)
        {
            if (this.ObjectDropped != null)
            {
                this.ObjectDropped(sender, args);
            }

            AnimationHelper.AppearSmoothly(args.DroppedElement);
            this.TriggerSelectButton();
        }

        /// <summary>
        /// Same steps as the browser drop: ObjectDropped, fade in, then select tool.
        /// </summary>
        private void ExtrasPickerTool_MathWidgetDropped(object sender, DropLayerEventArgs args)
        {
            if (this.ObjectDropped != null)
            {
                ObjectDropped(sender, args);
            }

            AnimationHelper.AppearSmoothly(args.DroppedElement);

            this.TriggerSelectButton();
        }



        private void ExtrasPickerTool_ConferenceClicked(object sender, EventArgs e)
        {
            if (this.ConferenceClicked != null)
                this.ConferenceClicked(sender, e);

        }
        #region event raising
        /// <summary>
        /// The widget chosen in the extras picker arrives as sender and is wrapped as a
        /// UserControl. A sender of any other type gives null in the args.
        /// </summary>
        private void ExtrasPickerTool_WidgetSelected(object sender, EventArgs e)
        {
            if (this.FunctionSelected != null)
                this.FunctionSelected(this, new FunctionSelectedEventArgs(sender as UserControl));
        }

        /// <summary>
        /// Most forwarders raise the event again with the toolbar as sender, often with
        /// EventArgs.Empty. The shape, arrow, function picker, line style and object drop
        /// forwarders keep the picker's own sender instead.
        /// </summary>
        private void PenPickerTool_PostSmoothingSelected(object sender, EventArgs e)
        {
            if (this.PostSmoothingSelected != null)
                this.PostSmoothingSelected(this, EventArgs.Empty);
        }

        private void PenPickerTool_PreSmoothingSelected(object sender, EventArgs e)
        {
            if (this.PreSmoothingSelected != null)
                this.PreSmoothingSelected(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Both EyeSIGHT routes end here. Unlike the browser and math drops, it leaves the current
        /// tool selected.
        /// </summary>
        private void ExtrasPickerTool_EyeSIGHTDropped(object sender, DropLayerEventArgs args)
        {
            if (this.ObjectDropped != null)
            {
                this.ObjectDropped(sender, args);
            }

            AnimationHelper.AppearSmoothly(args.DroppedElement);

        }

        private void SelectionPickerTool_PasteDropped(object sender, DropLayerEventArgs args)
        {
            if (this.PasteDropped != null)
                this.PasteDropped(this, args);


        }

        private void TextPickerTool_TextToolClicked(object sender, EventArgs e)
        {
            if (this.TextToolSelected != null)
                this.TextToolSelected(this, EventArgs.Empty);
        }

        /// <summary>
        /// Passes the picker's source and args on unchanged.
        /// </summary>
        private void ShapePickerTool_ShapeSelected(object source, ShapeSelectedEventArgs args)
        {
            if (this.ShapeSelected != null)
                this.ShapeSelected(source, args);
        }



        private void TextPickerTool_WritingRecognitionClicked(object sender, EventArgs e)
        {
            if (this.WritingRecognitionClicked != null)
                this.WritingRecognitionClicked(this, EventArgs.Empty);
        }

        private void ShapePickerTool_ShapeRecognitionClicked(object sender, EventArgs e)
        {
            if (this.ShapeRecognitionClicked != null)
                this.ShapeRecognitionClicked(this, EventArgs.Empty);
        }



        private void SelectionPickerTool_ItemDeleted(object sender, ItemDeletedEventArgs args)
        {
            if (this.ItemDeleted != null)
                this.ItemDeleted(this, args);
        }

        private void SelectionPickerTool_ItemsCopied(object sender, ItemsCopiedEventArgs args)
        {
            if (this.ItemsCopied != null)
                this.ItemsCopied(this, args);
        }

        private void SnapShotPickerTool_ScreenShotMade(object sender, DropLayerEventArgs args)
        {
            if (this.ScreenShotDropped != null)
                this.ScreenShotDropped(this, args);
        }

        private void EraserPickerTool_EraseStrokesClicked(object sender, EventArgs e)
        {
            if (this.EraseStrokesClicked != null)
                this.EraseStrokesClicked(this, EventArgs.Empty);

        }

        private void EraserPickerTool_EraseObjectsClicked(object sender, EventArgs e)
        {
            if (this.EraseObjectsClicked != null)
                this.EraseObjectsClicked(this, EventArgs.Empty);

        }

        private void EraserPickerTool_EraseAllClicked(object sender, EventArgs e)
        {
            if (this.EraseAllClicked != null)
                this.EraseAllClicked(this, EventArgs.Empty);

        }

        /// <summary>
        /// Passes on the picker's own EventArgs, where the erase-all, erase-objects and
        /// erase-strokes forwarders send EventArgs.Empty.
        /// </summary>
        private void EraserPickerTool_StrokeEraserSelected(object sender, EventArgs e)
        {
            if (this.StrokeEraserSelected != null)
                this.StrokeEraserSelected(this, e);

        }

        private void EraserPickerTool_PointEraserSelected(object sender, EventArgs e)
        {
            if (this.PointEraserSelected != null)
                this.PointEraserSelected(this, e);
        }

        /// <summary>
        /// Receives path drops from both the function picker and the arrow handler and raises them
        /// as PathRefDropped with the toolbar as sender.
        /// </summary>
        private void RefDropped(object sender, DropLayerEventArgs args)
        {
            if (this.PathRefDropped != null)
                this.PathRefDropped(this, args);
        }

        private void ArrowPickerTool_ArrowSelected(object sender, ArrowSelectedEventArgs args)
        {
            if (this.ArrowSelected != null)
                this.ArrowSelected(sender, args);
        }

        private void FunctionPickerTool_FunctionSelected(object sender, FunctionSelectedEventArgs args)
        {
            if (this.FunctionSelected != null)
                this.FunctionSelected(sender, args);
        }
        #endregion

        #region event handling
        private void Ink_StrokeCollected(object sender, InkCanvasStrokeCollectedEventArgs e)
        {
        }

        #region button handling
        /// <summary>
        /// Pen tool: checks the button, opens only the pen picker, then tells the host.
        /// TriggerDrawButton also calls it directly, with null args.
        /// </summary>
        private void DrawBtn_Click(object sender, RoutedEventArgs e)
        {
            this.HandleButtons(this.DrawBtn);

            this.MakeAllPickerInvisibleExcept(this.PenPickerTool);
            if (this.DrawBtnClicked != null)
                this.DrawBtnClicked(this, EventArgs.Empty);
        }
        private void EditBtn_Click(object sender, RoutedEventArgs e)
        {
            this.HandleButtons(this.EditBtn);
            this.MakeAllPickerInvisibleExcept(this.SelectionPickerTool);

            if (this.SelectBtnClicked != null)
                this.SelectBtnClicked(this, EventArgs.Empty);
        }
        /// <summary>
        /// Calls the eraser picker's Trigger before the buttons are updated and raises no toolbar
        /// event itself. Eraser mode changes reach the host through the eraser picker's own events.
        /// </summary>
        private void EraseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.EraserPickerTool.Trigger();

            this.HandleButtons(this.EraseBtn);
            this.MakeAllPickerInvisibleExcept(EraserPickerTool);
        }

        private void BucketBtn_Click(object sender, RoutedEventArgs e)
        {
            HandleButtons(this.BucketBtn);
            this.MakeAllPickerInvisibleExcept(this.BackgroundPickerTool);
            if (this.FillBucketBtnClicked != null)
                this.FillBucketBtnClicked(this, EventArgs.Empty);
        }
        /// <summary>
        /// Only a solid colour changes the arrow colour. Any other brush leaves the arrow colour as
        /// it was, while SelectedBrush and BrushSelected still change.
        /// </summary>
        private void ColorPickerTool_BrushSelected(object sender, BrushSelectedEventArgs args)
        {
            if (args.SelectedBrush is SolidColorBrush)
                this.ArrowH.StrokeColor = (args.SelectedBrush as SolidColorBrush).Color;

            this.SelectedBrush = args.SelectedBrush;

            if (this.BrushSelected != null)
                this.BrushSelected(this, args);

        }
        /// <summary>
        /// Serves the line picker, the pen picker and both highlighter paths. It copies
        /// args.Thickness to the arrow handler before raising LineStyleSelected.
        /// </summary>
        private void LinePickerTool_LineStyleSelected(object sender, LineStyleSelectedEventArgs args)
        {
            this.ArrowH.Thickness = (args).Thickness;
            if (this.LineStyleSelected != null)
                this.LineStyleSelected(sender, args);
        }

        /// <summary>
        /// Shares SelectedBrush and BrushSelected with the colour picker but leaves the arrow
        /// colour alone.
        /// </summary>
        private void BackgroundPickerTool_BrushSelected(object sender, BrushSelectedEventArgs args)
        {

            this.SelectedBrush = args.SelectedBrush;

            if (this.BrushSelected != null)
                this.BrushSelected(this, args);

        }
        /// <summary>
        /// Checks the pressed toggle only when IsChecked is exactly false, so null stays null.
        /// LineBtn's group to uncheck is the ToggleButtons panel; for any other button it is its
        /// parent Panel. ToggleButtonsSec is cleared for every button, and the arrow handler is
        /// switched off for any button but LineBtn.
        /// </summary>
        private void HandleButtons(object sender)
        {

            if (sender is NToggleButton)
                if ((sender as ToggleButton).IsChecked == false)
                    (sender as ToggleButton).IsChecked = true;

            // With null every child takes the else branch, so every animation picker opens and
            // every picker is deselected. Each caller then makes a second call naming its own
            // picker, which closes the rest.
            this.MakeAllPickerInvisibleExcept(null);

            if (sender == this.LineBtn)
                NToggleButton.UncheckButtons(ToggleButtons, sender);
            else
                NToggleButton.UncheckButtons(((sender as FrameworkElement).Parent as Panel), sender);

            NToggleButton.UncheckButtons(ToggleButtonsSec, sender);

            if (sender != this.LineBtn)
                this.ArrowH.IsEnabled = false;


        }
        /// <summary>
        /// Picker named in the last call to MakeAllPickerInvisibleExcept. It is null from
        /// HandleButtons until the caller names one, and SwitchPosition reopens it.
        /// </summary>
        private FrameworkElement SelectedPicker;
        /// <summary>
        /// When ctrl is non-null, every other child of PickerGrid that is an AnimationPicker
        /// closes, and ctrl opens with the current PickerDirection. Every IPicker, the opened one
        /// included, has its selection cleared.
        /// </summary>
        private void MakeAllPickerInvisibleExcept(FrameworkElement ctrl)
        {
            SelectedPicker = ctrl;
            foreach (UIElement item in this.PickerGrid.Children)
            {
                if (ctrl != null && item != ctrl)
                {
                    if (item is AnimationPicker)
                        (item as AnimationPicker).Close();
                }
                else
                {

                    if (item is AnimationPicker)
                    {
                        (item as AnimationPicker).DirectionFactor = this.PickerDirection;
                        (item as AnimationPicker).Open();
                    }
                }

                if (item is IPicker)
                    (item as IPicker).DeselectAll();



            }
        }

        /// <summary>
        /// Line tool: raises ArrowSelected with the start end and turns the arrow handler on.
        /// HandleButtons leaves the handler alone for this button.
        /// </summary>
        private void LineBtn_Click(object sender, RoutedEventArgs e)
        {
            this.HandleButtons(this.LineBtn);
            this.MakeAllPickerInvisibleExcept(this.ArrowPickerTool);

            if (this.ArrowSelected != null)
                this.ArrowSelected(this, new ArrowSelectedEventArgs(TELVAREN.WPF.Controls.Arrow.ArrowEnds.Start));
            this.ArrowH.IsEnabled = true;
        }

        private void ShapeBtn_Click(object sender, RoutedEventArgs e)
        {
            this.HandleButtons(this.ShapeBtn);
            this.MakeAllPickerInvisibleExcept(this.ShapePickerTool);
            // Raises Click on the drawing recognition input button, giving the circle input button
            // as the event source.
            this.ShapePickerTool.DrawingRecoInputBtn.RaiseEvent(new RoutedEventArgs(Button.ClickEvent, this.ShapePickerTool.CircleShapeInputBtn));
        }

        private void ThicknessBtn_Click(object sender, RoutedEventArgs e)
        {
            this.HandleButtons(this.ThicknessBtn);
            this.MakeAllPickerInvisibleExcept(this.ThicknessPickerTool);
        }
        /// <summary>
        /// HandleButtons unchecks only FunctionBtn's parent panel and ToggleButtonsSec; LineBtn is
        /// cleared here directly.
        /// </summary>
        private void FunctionBtn_Click(object sender, RoutedEventArgs e)
        {
            this.HandleButtons(this.FunctionBtn);
            this.LineBtn.IsChecked = false;
            this.MakeAllPickerInvisibleExcept(FunctionPickerTool);
        }

        /// <summary>
        /// Builds a new spotlight over RootWindow on every click and hands it to FunctionSelected
        /// subscribers. With no subscriber it is created and not shown.
        /// </summary>
        private void SpotlightBtn_Click(object sender, EventArgs e)
        {

            this.SpotL = new Widgets.Tools.Spotlight(RootWindow);
            if (this.FunctionSelected != null)
                this.FunctionSelected(this, new FunctionSelectedEventArgs(SpotL));

        }

        /// <summary>
        /// Same as the spotlight, with a new ScreenCurtain that takes no window.
        /// </summary>
        private void CurtainBtn_Click(object sender, EventArgs e)
        {

            this.SCurtain = new Widgets.Tools.ScreenCurtain();
            if (this.FunctionSelected != null)
                this.FunctionSelected(this, new FunctionSelectedEventArgs(SCurtain));

        }

        /// <summary>
        /// Builds a new EyeSIGHT interface with a scale thumb and a MatrixTransform, and centres
        /// it, or its top-most group, on a screen-sized area. It then hands it to FunctionSelected
        /// subscribers, sets HookParent and starts playback. The top-most lookup runs after
        /// FunctionSelected, so it sees where subscribers placed the element; a null result leaves
        /// HookParent unset.
        /// </summary>
        private void EyeSIGHTBtn_Click(object sender, EventArgs e)
        {
            #region eyesight
            this.EyeSIGHT = new TELVAREN.WPF.Controls.Player.EyeSIGHTInterface();

            this.EyeSIGHT.SetScaleThumb(true);
            // Images dropped from the interface go out through the toolbar's EyeSIGHTImageDropped
            // event.
            this.EyeSIGHT.ImageDropped += new DropLayerEventHandler(EyeSIGHT_ImageDropped);

            this.EyeSIGHT.RenderTransform = new MatrixTransform();

            FrameworkElement FrameworkElement = EyeSIGHT as FrameworkElement;

            if (this.EyeSIGHT.Parent != null
                && this.EyeSIGHT.Parent is TELVAREN.WPF.Controls.Composition.GroupCanvas)
            {
                FrameworkElement = TELVAREN.WPF.Controls.Composition.GroupCanvas.GetTopMostGroupParent((this.EyeSIGHT.Parent as TELVAREN.WPF.Controls.Composition.GroupCanvas));
            }

            TransformHelper.TransformToCenter(FrameworkElement,
                new Size(StaticHelper.ScreenWidth, StaticHelper.ScreenHeight));

            if (this.FunctionSelected != null)
                this.FunctionSelected(this, new FunctionSelectedEventArgs(this.EyeSIGHT));


            FrameworkElement topmost = VisualHierarchyHelper.GetTopMostElement(EyeSIGHT as FrameworkElement);
            if (topmost != null)
            {
                this.EyeSIGHT.HookParent = topmost;
            }
            #endregion

            this.EyeSIGHT.Play();
        }

        private void EyeSIGHT_ImageDropped(object sender, DropLayerEventArgs args)
        {
            if (this.EyeSIGHTImageDropped != null)
                this.EyeSIGHTImageDropped(this, args);
        }

        private void ExtrasBtn_Click(object sender, RoutedEventArgs e)
        {
            this.HandleButtons(this.ExtrasBtn);
            this.MakeAllPickerInvisibleExcept(this.ExtrasPickerTool);
        }


        /// <summary>
        /// Clears all four snap mode buttons each time the snapshot tool opens, so no capture mode
        /// is checked.
        /// </summary>
        private void SnapShotBtn_Click(object sender, RoutedEventArgs e)
        {
            this.HandleButtons(this.SnapShotBtn);
            this.MakeAllPickerInvisibleExcept(this.SnapShotPickerTool);
            this.SnapShotPickerTool.RectSnapBtn.IsChecked = false;
            this.SnapShotPickerTool.EllipseSnapBtn.IsChecked = false;
            this.SnapShotPickerTool.LassoSnapBtn.IsChecked = false;
            this.SnapShotPickerTool.FullScreenSnapBtn.IsChecked = false;
        }

        private void TextBtn_Click(object sender, RoutedEventArgs e)
        {
            this.HandleButtons(this.TextBtn);
            this.MakeAllPickerInvisibleExcept(this.TextPickerTool);
            // As with the shape tool, raises Click on the recognition input button, giving the
            // keyboard input button as source.
            this.TextPickerTool.WritingRecoInputBtn.RaiseEvent(new RoutedEventArgs(Button.ClickEvent, this.TextPickerTool.KeyboardInputBtn));
        }

        #endregion

        #endregion

        /// <summary>
        /// Calls the click handler directly with null args and then checks EditBtn. Callers in code
        /// get the same picker changes and SelectBtnClicked event as a tap.
        /// </summary>
        public void TriggerSelectButton()
        {
            this.EditBtn_Click(this, null);
            this.EditBtn.IsChecked = true;
        }
        public void TriggerDrawButton()
        {
            this.DrawBtn_Click(this, null);
            this.DrawBtn.IsChecked = true;
        }

        /// <summary>
        /// Also runs EraserPickerTool.Trigger through the click handler before checking EraseBtn.
        /// </summary>
        public void TriggerEraserButton()
        {

            this.EraseBtn_Click(this, null);
            this.EraseBtn.IsChecked = true;
        }
        #region Position and Size
        /// <summary>
        /// Created in the constructor with this toolbar; SwitchPosition hands the actual side move
        /// to it.
        /// </summary>
        SideSwitcherDelegate SideSwitcher;

        /// <summary>
        /// Puts a new TranslateTransform at X = 0 in place of the animated one, dropping any slide
        /// offset. It then moves the toolbar to the other side and negates PickerDirection, e.g. -1
        /// to 1. An open animated picker is closed and reopened so it opens in the new direction.
        /// </summary>
        public void SwitchPosition()
        {
            this.AnimTranslate = new TranslateTransform();
            this.RenderTransform = this.AnimTranslate;
            this.SideSwitcher.SwitchPosition();
            this.PickerDirection *= -1;
            if (this.SelectedPicker != null && this.SelectedPicker is AnimationPicker)
            {
                AnimationPicker ap = this.SelectedPicker as AnimationPicker;
                ap.DirectionFactor = this.PickerDirection;
                ap.Close();
                ap.Open();
            }
        }
        #endregion

        /// <summary>
        /// Lets outside code raise ObjectDropped with the toolbar as sender, the same as the picker
        /// forwarders.
        /// </summary>
        public void OnObjectDropped(DropLayerEventArgs args)
        {
            if (this.ObjectDropped != null)
                this.ObjectDropped(this, args);
        }
    }
}
