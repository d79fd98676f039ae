/*
 * Runs a side toolbar that opens extra tools when its pickers and buttons are clicked. The tools
 * are a spotlight, a curtain, a stopwatch, a calculator, a browser, a periodic-table widget, a
 * camera interface and a PhET dashboard. Each new tool is handed to listeners through
 * FunctionSelected or a drop event rather than placed here. Toolbar buttons mark themselves
 * checked through HandleButtons and toggle one picker through MakeAllPickerInvisibleExcept, and
 * launching any tool hides every picker again. The newest instance of each tool is kept in a field
 * so the curtain can minimize or close it, and each tool's uncheck event clears the toolbar button
 * it came from.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

using log4net;

using TELVAREN.WPF.Controls.Composition;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.QUATELOR.ScratchPad.Composition;
using TELVAREN.WPF.Controls.Interfaces;
using TELVAREN.WPF.Controls.Buttons;
using TELVAREN.WPF.Controls.Player;

using TELVAREN.QUATELOR.ScratchPad.Widgets.Tools;
using TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker;

using TELVAREN.WPF.Controls.DropLayer;

using TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker.EventArguments;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars
{
    /// <summary>
    /// Interaction logic for KExtrasToolbar.xaml
    /// </summary>
    public partial class KExtrasToolbar : UserControl, INotDeleteable, ICanIgnoreTransform
    {
        protected static readonly ILog log =
   LogManager.GetLogger(typeof(KExtrasToolbar));

        public KGroupMaker GroupMaker;
        /// <summary>
        /// Each holds the most recent instance made by its click handler, and every click
        /// overwrites it; CurtainBtn_Click reads WebBrowser, SWatch, MathCalc, EyeSIGHT and
        /// PhetView to minimize or close whichever are set.
        /// </summary>
        Spotlight SpotL = null;
        ScreenCurtain SCurtain = null;
        public StopWatchTool SWatch = null;
        public CalculatorTool MathCalc = null;

        public Browser WebBrowser = null;
        public EyeSIGHTInterface EyeSIGHT = null;
        public WebGadgets PhetView = null;
        WebWidgets PeriodicTableWidget = null;

        /// <summary>
        /// Records the last non-null picker passed to MakeAllPickerInvisibleExcept.
        /// </summary>
        FrameworkElement SelectedPicker = null;
        INCanvas _QUATELORCanvas;
        Window _RootWindow;
        public event DropLayerEventHandler EyeSIGHTImageDropped;
        public event DropLayerEventHandler EyeSIGHTInterfaceDropped;

        public event FunctionSelectedEventHandler FunctionSelected;
        public event EventHandler BrowserMinimzedEvent;
        public event EventHandler BrowserClosedEvent;
        public event EventHandler OfficeControlClosedEvent;
        public event EventHandler GroupMakerEvent;
        public event EventHandler RandomStudentSelectEvent;
        public event DropLayerEventHandler WebWidgetDropped;

        public HorizontalAlignment HorizontalPosition { get; set; }

        public VerticalAlignment VerticalPosition { get; set; }

        /// <summary>
        /// Copied into an AnimationPicker's DirectionFactor just before that picker opens.
        /// </summary>
        public int PickerDirection { get; set; } = -1;
        public INCanvas QUATELORCanvas
        {
            get
            {
                return _QUATELORCanvas;
            }
            set
            {
                // A null assignment is ignored, so the previously set canvas is kept.
                if (value != null)
                {
                    _QUATELORCanvas = value;
                }
            }
        }

        public Window RootWindow
        {
            get { return _RootWindow; }
            set
            {
                _RootWindow = value;
            }
        }

        /// <summary>
        /// Always reports false and discards assignments.
        /// </summary>
        public bool IsTransformAllowed
        {
            get { return false; }
            set { }
        }

        public KExtrasToolbar()
        {
            this.InitializeComponent();

            HorizontalPosition = HorizontalAlignment.Right;
            VerticalPosition = VerticalAlignment.Center;

            KUtilPickerTool.SpotlightBtnClicked += new EventHandler(SpotlightBtn_Click);
            KUtilPickerTool.CurtainBtnClicked += new EventHandler(CurtainBtn_Click);
            KUtilPickerTool.StopwatchBtnClicked += new EventHandler(StopwatchBtn_Click);
            KUtilPickerTool.CalculatorBtnClicked += new EventHandler(CalcBtn_Click);
            KUtilPickerTool.BrowserBtnClicked += new EventHandler(WebBrowserBtnClicked);

            // The handler attached to GroupMakerClicked raises GroupMakerEvent, while
            // RandomStudentClicked raises RandomStudentSelectEvent.
            KActivityPickerTool.GroupMakerClicked += new EventHandler(KActivityPickerTool_RandomStudentSelectionClicked);
            KActivityPickerTool.RandomStudentClicked += new EventHandler(KActivityPickerTool_RandomStudentClicked);

            KCameraPickerTool.VideoCameraBtnClicked += new EventHandler(VideoCameraBtn_Clicked);
            KChemistryPickerTool.PeriodicTablePicked += PeriodicTableBtn_Clicked;
        }

        /// <summary>
        /// Starts true, and ExpandOrCollapsePicker flips it before acting, so the first call
        /// collapses the toolbar.
        /// </summary>
        public bool IsExpanded = true;

        #region PeriodicTable

        public event DropLayerEventHandler ObjectDropped;

        #endregion
        private void KActivityPickerTool_RandomStudentClicked(object sender, EventArgs e) 
        {
            RandomStudentSelectEvent?.Invoke(this, null);
        }

        private void KActivityPickerTool_RandomStudentSelectionClicked(object sender, EventArgs e)
        {
            GroupMakerEvent?.Invoke(this, null);
        }

        #region Utility

        /// <summary>
        /// Builds a new browser on every click and replaces the WebBrowser field, which is the
        /// instance the curtain later minimizes.
        /// </summary>
        private void WebBrowserBtnClicked(object sender, EventArgs e)
        {
            WebBrowser = new Browser("www.google.com");
            WebBrowser.ScreenCaptured += Browser_ScreenCaptured;
            WebBrowser.UnCheckEvent += WebBrowser_UnCheckEvent;
            WebBrowser.MinimizeEvent += WebBrowser_MinimizeEvent;

            // Null hides every picker and closes the animated ones, so the utility picker shuts
            // once a tool is chosen.
            MakeAllPickerInvisibleExcept(null);

            FunctionSelected?.Invoke(this, new FunctionSelectedEventArgs(WebBrowser));
        }

        /// <summary>
        /// The browser is launched from the utility picker, so its uncheck clears UtilityBtn before
        /// BrowserClosedEvent is forwarded.
        /// </summary>
        private void WebBrowser_UnCheckEvent(object sender, EventArgs e)
        {
            UtilityBtn.IsChecked = false;
            BrowserClosedEvent?.Invoke(this, null);
        }

        private void WebBrowser_MinimizeEvent(object sender, EventArgs e)
        {
            this.BrowserMinimzedEvent?.Invoke(this, null);
        }

        /// <summary>
        /// Browser captures leave through WebWidgetDropped with the same arguments, so listeners
        /// treat captures and widgets alike.
        /// </summary>
        private void Browser_ScreenCaptured(object sender, DropLayerEventArgs args)
        {
            this.WebWidgetDropped.Invoke(this, args);
        }

        /// <summary>
        /// The periodic table is delivered as a dropped widget rather than through
        /// FunctionSelected, and its uncheck clears the Chemistry button that opened its picker.
        /// </summary>
        private void PeriodicTableBtn_Clicked(object sender, EventArgs e)
        {
            PeriodicTableWidget = new WebWidgets("https://www.widgets.example/widgets/chemistry/periodic-table.html");
            PeriodicTableWidget.UnCheckEvent += ((object c, EventArgs d) =>
            {
                ChemistryBtn.IsChecked = false;
            });
            MakeAllPickerInvisibleExcept(null);
            if (this.WebWidgetDropped != null) this.WebWidgetDropped(this, new DropLayerEventArgs(PeriodicTableWidget));
        }

        /// <summary>
        /// Forwards the drop with the original sender, then animates the dropped element into view
        /// once the listeners have run.
        /// </summary>
        private void ExtrasPickerTool_EyeSIGHTDropped(object sender, DropLayerEventArgs args)
        {
            if (ObjectDropped != null)
            {
                ObjectDropped(sender, args);
            }
            AnimationHelper.AppearSmoothly(args.DroppedElement);
        }

        private void SpotlightBtn_Click(object sender, EventArgs e)
        {
            SpotL = new Spotlight(RootWindow);
            SpotL.UnCheckEvent += Utility_UnCheckEvent;
            MakeAllPickerInvisibleExcept(null);
            if (FunctionSelected != null)
            {
                FunctionSelected(this, new FunctionSelectedEventArgs(SpotL));
            }
        }

        /// <summary>
        /// Shared by the spotlight, curtain, stopwatch and calculator, all of which come from the
        /// utility picker.
        /// </summary>
        private void Utility_UnCheckEvent(object sender, EventArgs e)
        {
            UtilityBtn.IsChecked = false;
        }

        /// <summary>
        /// Before the curtain is created, the browser is minimized and the stopwatch, calculator,
        /// camera interface and PhET gadget are closed, each only if its field is set.
        /// </summary>
        private void CurtainBtn_Click(object sender, EventArgs e)
        {
            if (WebBrowser != null)
            {
                WebBrowser.MinimizeBrowser();
            }
            if (SWatch != null) SWatch.Close();
            if (MathCalc != null) MathCalc.Close();
            // Close is reached through the ClosableVideo type of the camera interface.
            if (EyeSIGHT != null)
            {
                ((ClosableVideo)EyeSIGHT).Close();
            }
            if (PhetView != null)
            {
                PhetView.CloseWebGadgets();
            }
            // Raised after the other tools are shut and before the curtain is announced.
            OfficeControlClosedEvent?.Invoke(this, null);
            SCurtain = new ScreenCurtain();
            SCurtain.UnCheckEvent += Utility_UnCheckEvent;
            MakeAllPickerInvisibleExcept(null);
            if (FunctionSelected != null)
            {
                FunctionSelected(this, new FunctionSelectedEventArgs(SCurtain));
            }
        }

        private void StopwatchBtn_Click(object sender, EventArgs e)
        {
            SWatch = new StopWatchTool();
            SWatch.UnCheckEvent += Utility_UnCheckEvent;
            MakeAllPickerInvisibleExcept(null);
            if (FunctionSelected != null)
            {
                FunctionSelected(this, new FunctionSelectedEventArgs(SWatch));
            }
        }

        private void CalcBtn_Click(object sender, EventArgs e)
        {
            MathCalc = new CalculatorTool();
            MathCalc.UnCheckEvent += Utility_UnCheckEvent;
            MakeAllPickerInvisibleExcept(null);
            if (FunctionSelected != null)
            {
                FunctionSelected(this, new FunctionSelectedEventArgs(MathCalc));
            }
        }

        #endregion

        #region EyeSIGHT
        /// <summary>
        /// True while VideoCameraBtn_Clicked builds the camera interface; together with the null
        /// check, it blocks a second instance from being created during that work.
        /// </summary>
        private bool IsOpening = false;

        #endregion

        private void EyeSIGHT_ImageDropped(object sender, DropLayerEventArgs args)
        {
            System.Console.WriteLine("EyeSIGHT_ImageDropped");
            if (this.EyeSIGHTImageDropped != null)
            {
                EyeSIGHTImageDropped(this, args);
            }
        }

        /// <summary>
        /// Given a picker, toggles it: a hidden one is shown with PickerDirection applied and
        /// opened, and a visible one is hidden and closed; every other child is hidden and closed.
        /// Clicking Utility twice therefore shows KUtilPickerTool and then hides it. Given null, it
        /// hides and closes all children without deselecting anything.
        /// </summary>
        private void MakeAllPickerInvisibleExcept(FrameworkElement ctrl)
        {
            if (ctrl != null)
            {
                SelectedPicker = ctrl;

                foreach (UIElement element in KPickerGrid.Children)
                {
                    if (element != ctrl)
                    {
                        element.Visibility = System.Windows.Visibility.Hidden;
                        if (element is AnimationPicker)
                        {
                            (element as AnimationPicker).Close();
                        }
                    }
                    else
                    {
                        if (element.Visibility != System.Windows.Visibility.Visible)
                        {
                            element.Visibility = System.Windows.Visibility.Visible;
                            if (element is AnimationPicker)
                            {
                                (element as AnimationPicker).DirectionFactor = PickerDirection;
                                (element as AnimationPicker).Open();
                            }
                        }
                        else
                        {
                            element.Visibility = System.Windows.Visibility.Hidden;
                            if (element is AnimationPicker)
                            {
                                (element as AnimationPicker).Close();
                            }
                        }
                    }

                    // Runs for every IPicker child, including the one just shown, so no earlier
                    // selection stays highlighted.
                    if (element is IPicker)
                    {
                        (element as IPicker).DeselectAll();
                    }
                }
            }
            else
            {
                foreach (UIElement element in KPickerGrid.Children)
                {
                    element.Visibility = System.Windows.Visibility.Hidden;
                    if (element is AnimationPicker)
                    {
                        (element as AnimationPicker).Close();
                    }
                }
            }
        }

        /// <summary>
        /// Forces the clicked toggle to checked, so a second click keeps the button checked even
        /// though the picker toggles closed. It then passes the button's parent Panel and the
        /// button itself to KToggleButton.UncheckButtons.
        /// </summary>
        private void HandleButtons(object sender)
        {
            if (sender is KToggleButton)
            {
                if ((sender as KToggleButton).IsChecked == false)
                {
                    (sender as KToggleButton).IsChecked = true;
                }
            }
            KToggleButton.UncheckButtons((sender as FrameworkElement).Parent as Panel, sender);
        }

        /// <summary>
        /// Lets outside code raise ObjectDropped with this toolbar as the sender.
        /// </summary>
        public void OnObjectDropped(DropLayerEventArgs args)
        {
            if (ObjectDropped != null)
            {
                ObjectDropped(this, args);
            }
        }

        private void UtilityBtn_Click(object sender, RoutedEventArgs e)
        {
            HandleButtons(UtilityBtn);
            MakeAllPickerInvisibleExcept(KUtilPickerTool);
        }

        private void ChemistryBtn_Click(object sender, RoutedEventArgs e)
        {
            HandleButtons(ChemistryBtn);
            MakeAllPickerInvisibleExcept(KChemistryPickerTool);
        }

        private void ExpandCollapseBtn_Click(object sender, RoutedEventArgs e)
        {
            ExpandOrCollapsePicker();
        }

        /// <summary>
        /// Hides all pickers first, then flips IsExpanded. When expanded, the utility grid is shown
        /// with the down-arrow icon; when collapsed, its radio buttons are unchecked and the grid
        /// is collapsed under the up-arrow icon. Both icons are looked up in application resources
        /// each time, and each is wrapped in a new ContentControl.
        /// </summary>
        public void ExpandOrCollapsePicker()
        {
            MakeAllPickerInvisibleExcept(null);

            this.IsExpanded = !this.IsExpanded;

            if (this.IsExpanded)
            {
                ExpandUtilsGrid.Visibility = Visibility.Visible;
                var content = new ContentControl();
                content.ContentTemplate = Application.Current.FindResource("DownArrowIcon") as DataTemplate;
                ExpandCollapseBtn.Content = content;
            }
            else
            {
                UnCheckAllButtons();
                ExpandUtilsGrid.Visibility = Visibility.Collapsed;
                var content = new ContentControl();
                content.ContentTemplate = Application.Current.FindResource("UpArrowIcon") as DataTemplate;
                ExpandCollapseBtn.Content = content;
            }
        }

        /// <summary>
        /// Only NRadioButton children are unchecked; any other child keeps its state.
        /// </summary>
        private void UnCheckAllButtons()
        {
            foreach (var child in ExpandUtilsGrid.Children)
            {
                if (child is NRadioButton)
                {
                    (child as NRadioButton).IsChecked = false;
                }
            }
        }

        private void ActivityBtn_Click(object sender, RoutedEventArgs e)
        {
            HandleButtons(ActivityBtn);
            MakeAllPickerInvisibleExcept(KActivityPickerTool);
        }

        /// <summary>
        /// The camera button skips the pickers and calls the camera handler directly with null
        /// arguments.
        /// </summary>
        private void EyeSIGHTBtn_Click(object sender, RoutedEventArgs e)
        {
            HandleButtons(EyeSIGHTBtn);
            VideoCameraBtn_Clicked(this, null);
        }

        private void VideoCameraBtn_Clicked(object sender, EventArgs e)
        {
            MakeAllPickerInvisibleExcept(null);

            // When an instance already exists, a click only hides the pickers, and the instance
            // lives until its Closed event.
            if (EyeSIGHT != null || IsOpening) return;

            IsOpening = true;

            EyeSIGHT = new EyeSIGHTInterface();
            EyeSIGHT.SetScaleThumb(true); //In order to keep it's thumb to look good.
            EyeSIGHT.Closed += EyeSIGHT_Closed;
            EyeSIGHT.ImageDropped += new DropLayerEventHandler(EyeSIGHT_ImageDropped);
            // Gives the element an identity MatrixTransform before it is centred.
            EyeSIGHT.RenderTransform = new MatrixTransform();

            FrameworkElement topMostElement = EyeSIGHT;
            if (EyeSIGHT.Parent != null && EyeSIGHT.Parent is GroupCanvas)
            {
                //let the screenshot be dropped on top of the IWB
                topMostElement = GroupCanvas.GetTopMostGroupParent(EyeSIGHT.Parent as GroupCanvas);
            }

            // Centres the element within the screen size reported by StaticHelper.
            TransformHelper.TransformToCenter(topMostElement, new Size(StaticHelper.ScreenWidth, StaticHelper.ScreenHeight));

            if (FunctionSelected != null)
            {
                FunctionSelected(this, new FunctionSelectedEventArgs(EyeSIGHT));
            }

            // Looked up after FunctionSelected, once listeners may have placed the element in a
            // visual tree; if nothing is found, HookParent is left unchanged.
            var topmost = VisualHierarchyHelper.GetTopMostElement(EyeSIGHT);
            if (topmost != null)
            {
                EyeSIGHT.HookParent = topmost;
            }

            EyeSIGHT.Play();
            IsOpening = false;
        }

        /// <summary>
        /// Disposes the interface and clears the field so the next camera click builds a fresh one,
        /// then unchecks the toolbar button.
        /// </summary>
        private void EyeSIGHT_Closed(object sender, EventArgs e)
        {
            if (EyeSIGHT != null)
            {
                EyeSIGHT.Dispose();
            }
            EyeSIGHT = null;
            EyeSIGHTBtn.IsChecked = false;
        }

        /// <summary>
        /// Opens a new dashboard on every click and routes its gadgets and screenshots out through
        /// this toolbar's events.
        /// </summary>
        private void PhETBtn_Click(object sender, RoutedEventArgs e)
        {
            MakeAllPickerInvisibleExcept(null);

            PhETDashBoard dashboard = new PhETDashBoard();
            dashboard.Closed += DashBoard_CloseEvent;
            dashboard.WebGadgetDropped += DashBoard_WebGadgetDropped;
            dashboard.ScreenshotDropped += DashBoard_ScreenshotDropped;
            dashboard.Show();
        }

        private void DashBoard_ScreenshotDropped(object sender, DropLayerEventArgs args)
        {
            WebWidgetDropped?.Invoke(this, args);
        }

        /// <summary>
        /// Calls ExpandOrCollapsePicker, which flips IsExpanded, so each dashboard close toggles
        /// the toolbar between expanded and collapsed.
        /// </summary>
        private void DashBoard_CloseEvent(object sender, EventArgs e)
        {
            ExpandOrCollapsePicker();
        }

        /// <summary>
        /// Keeps the gadget in PhetView so the curtain can close it; the as-cast leaves PhetView
        /// null for any other type.
        /// </summary>
        private void DashBoard_WebGadgetDropped(object sender, FunctionSelectedEventArgs args)
        {
            PhetView = args.SelectedFunction as WebGadgets;
            FunctionSelected?.Invoke(this, args);
        }
    }
}
