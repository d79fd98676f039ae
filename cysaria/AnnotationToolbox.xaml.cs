/*
 * Runs a floating toolbox window that drives on-screen annotation. It creates one
 * AnnotationBackground overlay when a tool first needs it, then reuses it, switching its ink
 * canvas between selection, pen, marker and stroke-erase modes and adding a screen curtain or
 * spotlight on top. Ink can be turned into pasted text through handwriting recognition, or into a
 * pasted image; either way the result goes to the clipboard and a synthetic Ctrl+V follows.
 * Screenshot buttons hide the toolbox content and, on a later dispatcher pass, either open a
 * SnapshotBackground with a CancelWindow for area selection or grab the full screen, then forward
 * the image through ScreenShotMade and close. A thread-local CBT hook and the WS_EX_NOACTIVATE
 * style keep the toolbox from taking activation, and closing shows the root window again.
 */
using TELVAREN.QUATELOR.ScratchPad.Language;
using TELVAREN.QUATELOR.ScratchPad.Toolbars.Annotation;
using TELVAREN.QUATELOR.ScratchPad.Toolbars.Tooltip;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Tools;
using TELVAREN.Utils.Helpers;
using TELVAREN.Utils.Recognition;
using TELVAREN.Utils.ScreenShot;
using TELVAREN.Utils.WinAPI;
using TELVAREN.WPF.Controls.Buttons;
using TELVAREN.WPF.Controls.Images;
using TELVAREN.WPF.Controls.IO;
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Threading;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;
using log4net;
using WinAPI = TELVAREN.Utils.WinAPI;

namespace TELVAREN.QUATELOR.ScratchPad
{
    /// <summary>
    /// Interaction logic for AnnotationToolbox.xaml
    /// </summary>
    public partial class AnnotationToolbox : Window
    {
        /// <summary>
        /// Written to only in the recognition and paste catch blocks and when Close fails after a
        /// screenshot.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(typeof(AnnotationToolbox));
        /// <summary>
        /// Raised from the Closing handler and also when the close animation completes, so a close
        /// through the back button reaches subscribers from both places.
        /// </summary>
        public event EventHandler Cancelled;
        /// <summary>
        /// Carries the image from the selection overlay or the full-screen grab; the toolbox closes
        /// right after raising it.
        /// </summary>
        public event ScreenShotMadeEventHandler ScreenShotMade;
        #region Fields

        /// <summary>
        /// Spotlight on annob's TopCanvas, or null when none; together with screenc it decides
        /// whether annob may be hidden.
        /// </summary>
        private Spotlight spot;
        /// <summary>
        /// Latest curtain added to annob's TopGrid; its Closed handler sets this back to null.
        /// </summary>
        private ScreenCurtain screenc;

        /// <summary>
        /// Area-selection overlay for the current non-full screenshot; closed on cancel, on a bad
        /// area, or when the close animation ends.
        /// </summary>
        SnapshotBackground annot = null;
        /// <summary>
        /// Closed when the user starts choosing an area, when a screenshot is made, or replaced by
        /// the next screenshot request.
        /// </summary>
        private CancelWindow cancelWindow = null;

        /// <summary>
        /// Created by the first Draw, Erase, Curtain, Spotlight or line choice, then reused by
        /// toggling Visibility instead of being recreated.
        /// </summary>
        private AnnotationBackground annob = null;
        private bool IsScreenshot = false;
        /// <summary>
        /// Window passed to the constructor; made visible, focused and activated again when the
        /// toolbox closes.
        /// </summary>
        private Window RootWindow;

        /// <summary>
        /// Ink colour pushed into annob.Ink when drawing starts; the marker and pen paths rewrite
        /// only its alpha (80 or 255) and keep the RGB.
        /// </summary>
        public Color SelectedColor;

        public SolidColorBrush SelectedBrush { get; set; }

        /// <summary>
        /// Element pressed inside ColorStack; a colour counts as chosen only when the mouse-up
        /// lands on the same element.
        /// </summary>
        private object MouseDownOn;

        private bool WasReco = false;

        private double WidthBuffer;
        private double HeightBuffer;

        private bool IsDragging = false;
        private Point LastPos;

        private bool IsMouseDown = false;

        /// <summary>
        /// Kept in a field so the delegate handed to SetWindowsHookEx is not collected while the
        /// native hook can still call it.
        /// </summary>
        WinAPI.HookProc cbtCallbackDelegate;

        /// <summary>
        /// Hook handle; CbtCallbackFunction removes it on the first activation it sees.
        /// </summary>
        IntPtr hook;

        #endregion



        /// <summary>
        /// Attached to the HwndSource in AnnoWindow_Loaded. On WM_MOVING it repacks the message as
        /// a WinForms Message for ReDrawWindow and marks it handled so WPF skips its own
        /// processing; all other messages leave handled false, so the zero return is ignored.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref Boolean handled)
        {
            if (msg == UnsafeNativeMethods.WM_MOVING)
            {
                UnsafeNativeMethods.ReDrawWindow(new System.Windows.Forms.Message
                {
                    HWnd = hwnd,
                    Msg = msg,
                    WParam = wParam,
                    LParam = lParam,
                    Result = IntPtr.Zero
                });

                handled = true;
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Sets the margin, centres the window on the primary screen for one brand value, wires the
        /// drag handle, and installs a CBT hook on the UI thread.
        /// </summary>
        public AnnotationToolbox(Window root)
        {
            // WH_CBT is the Win32 hook kind notified before windows are activated, created, moved
            // and so on.
            const int WH_CBT = 5;

            InitializeComponent();
            // Thickness is a struct, so it is copied, edited and assigned back; setting
            // this.Margin.Top directly would not compile.
            Thickness t = this.Margin;
            t.Top = 100;
            t.Left = 100;
            t.Right = 0;
            t.Bottom = 0;
            this.Margin = t;
            if (ConfigurationSettings.GetInstance().CurrentBrand == IntelliSpace_Brand.MITAVAN)
            {
                // Centring: a 1080-high screen and a 600-high window give Top = (1080 - 600) / 2 =
                // 240.
                this.Top = (System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height - this.Height) / 2;
                this.Left = (System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width - this.Width) / 2;
            }
            IsScreenshot = false;
            RootWindow = root;

            SelectedColor = Colors.Black;

            this.StateChanged += AnnotationToolbox_StateChanged;
            DragHandle.MouseDown += AnnotationToolbox_MouseDown;
            DragHandle.TouchDown += MetalRect_TouchDown;
            WidthBuffer = this.Width;
            HeightBuffer = this.Height;


            // Built only for what its constructor does with this window; no reference is kept
            // here.
            new AnnotationToolbarTooltipHandler(this);

            cbtCallbackDelegate = new WinAPI.HookProc(CbtCallbackFunction);
            // A zero module handle plus the current native thread id makes the hook thread-local,
            // so it sees only windows on this UI thread.
            hook = NativeWin32.SetWindowsHookEx(WH_CBT, cbtCallbackDelegate, IntPtr.Zero, AppDomain.GetCurrentThreadId());
        }

        private void MetalRect_TouchDown(object sender, TouchEventArgs e)
        {
        }

        /// <summary>
        /// DragMove throws unless the left button is down, hence the check before calling it.
        /// </summary>
        private void AnnotationToolbox_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Minimising switches back to the selection tool, which clears the ink and hides the
        /// overlay when no curtain or spotlight is open.
        /// </summary>
        private void AnnotationToolbox_StateChanged(object sender, EventArgs e)
        {
            if (this.WindowState == WindowState.Minimized)
            {
                MouseBtn_Click(this, null);
            }
        }

        /// <summary>
        /// The window is not closed here; Closeboard_Completed does that once the CloseBoard
        /// animation finishes.
        /// </summary>
        public void BackBtn_Click(object sender, RoutedEventArgs e)
        {
            WPF.Controls.MixPanelTracking.Track("Restore WelvitorTeach Selected");
            Storyboard story = (Storyboard)this.FindResource("CloseBoard");
            story.Completed += Closeboard_Completed;
            story.Begin();
        }

        /// <summary>
        /// Raises Cancelled, closes any snapshot overlay, then Close, which runs Window_Closing as
        /// well.
        /// </summary>
        private void Closeboard_Completed(object sender, EventArgs e)
        {
            if (this.Cancelled != null) this.Cancelled(this, EventArgs.Empty);
            if (annot != null)
                annot.Close();
            this.Close();
        }

        /// <summary>
        /// OnSourceInitialized is the first point where the window has an HWND, so the glass call
        /// is made here rather than in the constructor.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            WinAPI.WindowHelper.ExtendGlass(this, new Thickness(-1));
        }
        #region ScreenShot

        /// <summary>
        /// Closes the selection overlay, restores the toolbox opacity, and puts the toolbox back on
        /// top of the windows that were shown above it.
        /// </summary>
        void cancelWindow_Cancelled(object sender, EventArgs e)
        {
            if (annot != null)
                annot.Close();
            FinishScreenshot();
            WinAPI.WindowHelper.SetTopMost(this);
        }

        /// <summary>
        /// Reverses the opacity of 0 set by HandleScreenShot.
        /// </summary>
        void FinishScreenshot()
        {
            this.BaseGrid.Opacity = 1.0;
        }

        /// <summary>
        /// Once the user starts dragging a selection, the cancel window is no longer shown.
        /// </summary>
        private void annot_BeginToChose(object sender, EventArgs e)
        {
            if (cancelWindow != null)
                cancelWindow.Close();
        }
        #endregion

        /// <summary>
        /// Runs on every close path: closes the annotation overlay only while it is still loaded,
        /// then brings the root window back.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (this.Cancelled != null)
                this.Cancelled(this, EventArgs.Empty);

            if (annob != null && annob.IsLoaded)
                annob.Close();

            RootWindow.Visibility = Visibility.Visible;
            RootWindow.Focus();
            RootWindow.Activate();
        }

        /// <summary>
        /// OriginalSource may be the line element itself or its Grid; HandleLine resolves either.
        /// </summary>
        private void LineStack_TouchDown(object sender, TouchEventArgs e)
        {
            HandleLine(e.OriginalSource);
        }

        private void LineStack_MouseDown(object sender, MouseButtonEventArgs e)
        {
            HandleLine(e.OriginalSource);
        }

        /// <summary>
        /// Applies the existing fill of the pressed swatch only if press and release hit the same
        /// element, then always switches to the Draw tool.
        /// </summary>
        private void ColorStack_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (MouseDownOn != null && MouseDownOn == e.OriginalSource)
            {
                // With customcolor false the passed Color is ignored and the swatch's current fill
                // is read instead.
                HandleColor(e.OriginalSource, new Color(), false);
                this.MouseDownOn = null;
            }

            DrawBtn_Click(this, null);
        }

        private void ColorStack_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.MouseDownOn = e.OriginalSource;
        }

        /// <summary>
        /// Clears every swatch border, finds the Ellipse/Border pair from whichever of them was
        /// clicked, highlights the border in gray, optionally sets a custom fill, and reads
        /// SelectedBrush and SelectedColor back from the fill. For any other element the borders
        /// are still cleared and the preview keeps the previous brush.
        /// </summary>
        private void HandleColor(Object ele, Color color, bool customcolor)
        {
            // Every ColorStack child must be a Border; the foreach casts each one and would throw
            // on anything else.
            foreach (Border b in ColorStack.Children)
            {
                b.BorderBrush = Brushes.Transparent;
            }

            Ellipse el = null;
            Border p = null;

            if (ele is Ellipse)
            {
                el = ele as Ellipse;
                p = el.Parent as Border;
            }
            else if (ele is Border)
            {
                p = ele as Border;
                el = p.Child as Ellipse;
            }

            if (el != null && p != null)
            {
                p.BorderBrush = Brushes.Gray;
                if (customcolor)
                    el.Fill = new SolidColorBrush(color);

                SelectedBrush = el.Fill as SolidColorBrush;
                this.SelectedColor = SelectedBrush.Color;
            }

            // Keeps the ColorBoxBtn preview in step with the chosen brush.
            if (this.ColorBoxBtn.Content is Ellipse)
            {
                (this.ColorBoxBtn.Content as Ellipse).Fill = SelectedBrush;
            }
        }

        #region Top handlers
        /// <summary>
        /// Selection tool: clears the ink, hides the overlay unless a spotlight or curtain is open,
        /// turns ink off and canvas selection on, and shows the selection toolbar.
        /// </summary>
        private void MouseBtn_Click(object sender, RoutedEventArgs e)
        {
            if (annob != null)
                annob.Clear();

            if (annob != null && spot == null && screenc == null)
                annob.Visibility = Visibility.Hidden;

            if (annob != null)
            {
                annob.Ink.DeActivate();
                annob.QUATELORCanvas.IsSelectEnabled = true;
            }

            this.MouseBtn.IsChecked = true;
            NToggleButton.UncheckButtons(this.QuickIconsGrid, this.MouseBtn);
            if (this.MouseBtn.IsChecked.Value)
            {
                this.HideAllToolbarsExcept(this.SelectionToolbar);
            }

        }

        /// <summary>
        /// Every ToolbarGrid child and the parent of p must be Borders; all are collapsed, then
        /// only p's Border is shown.
        /// </summary>
        private void HideAllToolbarsExcept(StackPanel p)
        {
            foreach (var ele in this.ToolbarGrid.Children)
            {
                ((Border)ele).Visibility = Visibility.Collapsed;
            }

            (p.Parent as Border).Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Turns ink on with SelectedColor, so a colour picked earlier applies at once, and
        /// switches the canvas out of select mode.
        /// </summary>
        private void DrawBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DrawBtn.IsChecked = true;
            NToggleButton.UncheckButtons(this.QuickIconsGrid, this.DrawBtn);
            if (this.DrawBtn.IsChecked.Value)
            {
                this.HideAllToolbarsExcept(this.InkToolbar);
            }

            this.EraseBtn.IsChecked = false;

            if (annob == null)
            {
                annob = new AnnotationBackground(this);
                annob.LayoutUpdated += new EventHandler(annob_LayoutUpdated);
                annob.Show();
                // The new overlay window appears above the toolbox, so the toolbox is made topmost
                // again to stay reachable.
                WinAPI.WindowHelper.SetTopMost(this);
            }
            else
            {
                annob.Visibility = Visibility.Visible;
            }

            if (annob != null)
            {
                annob.Ink.Color = this.SelectedColor;
                annob.Ink.Activate();
                annob.QUATELORCanvas.IsSelectEnabled = false;
            }
        }

        /// <summary>
        /// Marker: thickness 12, rectangular tip, and alpha 80 over the current RGB, e.g. opaque
        /// red (255,255,0,0) becomes (80,255,0,0). It reads annob.Ink, so the overlay must already
        /// exist.
        /// </summary>
        private void HandleMarker(object sender, RoutedEventArgs e)
        {
            this.EraseBtn.IsChecked = false;
            this.MiddleStroke.IsChecked = false;

            if (this.MarkerStroke.IsChecked == true)
            {
                annob.Ink.Thickness = 12;
                Color c = annob.Ink.Color;
                this.SelectedColor = Color.FromArgb(80, c.R, c.G, c.B);
                annob.Ink.Color = this.SelectedColor;
                annob.Ink.TipStyle = StylusTip.Rectangle;
                annob.Ink.Activate();
            }
        }

        /// <summary>
        /// Pen: thickness 5, round tip, alpha forced back to 255, which removes the marker's
        /// translucency while keeping the hue.
        /// </summary>
        private void HandlePen(object sender, RoutedEventArgs e)
        {
            this.EraseBtn.IsChecked = false;
            this.MarkerStroke.IsChecked = false;
            if (this.MiddleStroke.IsChecked == true)
            {
                Color c = annob.Ink.Color;
                this.SelectedColor = Color.FromArgb(255, c.R, c.G, c.B);
                annob.Ink.Color = this.SelectedColor;
                annob.Ink.TipStyle = StylusTip.Ellipse;
                annob.Ink.Thickness = 5;
                annob.Ink.Activate();
            }
        }

        /// <summary>
        /// Resets all line tiles to a faint white (alpha 10), runs the Draw tool, highlights the
        /// chosen tile in gray, and applies marker or pen settings depending on whether the chosen
        /// element is MarkerStroke.
        /// </summary>
        private void HandleLine(object ele)
        {
            foreach (Grid g in this.LineStack.Children)
            {
                g.Background = new SolidColorBrush(Color.FromArgb(10, 255, 255, 255));
            }

            // Must run before annob.Ink is touched below, because it creates the overlay on first
            // use.
            DrawBtn_Click(ele, new RoutedEventArgs());

            FrameworkElement line = null;
            Grid par = null;

            if (ele is Grid)
            {
                par = ele as Grid;
                // A clicked Grid stands for its first child; any other element stands for itself
                // and its parent Grid.
                line = par.Children[0] as FrameworkElement;
            }
            else
            {
                line = ele as FrameworkElement;
                par = line.Parent as Grid;
            }

            par.Background = Brushes.Gray;
            if (line == MarkerStroke)
            {
                this.annob.Ink.Thickness = 12;
                Color c = this.annob.Ink.Color;
                this.SelectedColor = Color.FromArgb(80, c.R, c.G, c.B);
                this.annob.Ink.Color = this.SelectedColor;
                this.annob.Ink.TipStyle = StylusTip.Rectangle;
            }
            else
            {
                Color c = this.annob.Ink.Color;
                this.SelectedColor = Color.FromArgb(255, c.R, c.G, c.B);
                this.annob.Ink.Color = this.SelectedColor;
                this.annob.Ink.TipStyle = StylusTip.Ellipse;
                this.annob.Ink.Thickness = 5;
            }
        }

        /// <summary>
        /// Opens or shows the overlay and switches ink to EraseByStroke, where touching a stroke
        /// removes the whole stroke; both stroke-style toggles are cleared.
        /// </summary>
        private void EraseBtn_Click(object sender, RoutedEventArgs e)
        {
            if (annob == null)
            {
                annob = new AnnotationBackground(this);
                annob.Show();
            }
            else
            {
                annob.Visibility = Visibility.Visible;
            }

            if (annob != null)
            {
                annob.Ink.Activate();
                annob.QUATELORCanvas.IsSelectEnabled = false;
                annob.Ink.EditingMode = InkCanvasEditingMode.EraseByStroke;
            }
            this.EraseBtn.IsChecked = true;
            this.MarkerStroke.IsChecked = false;
            this.MiddleStroke.IsChecked = false;
        }
        #endregion

        #region Selection buttons
        /// <summary>
        /// Removes the overlay's annotations and leaves the current tool as it is.
        /// </summary>
        private void ClearBtn_Click(object sender, RoutedEventArgs e)
        {
            if (annob != null)
                annob.Clear();
        }

        private void TIPBtn_Click(object sender, RoutedEventArgs e)
        {
            WinGadgetsHelper.StartOnScreenKeyboard();
        }

        /// <summary>
        /// Sends Ctrl+C as synthetic key events; because the toolbox does not take activation, the
        /// foreground window stays the application beneath it and receives them.
        /// </summary>
        private void CopyBtn_Click(object sender, RoutedEventArgs e)
        {
            WinAPI.Keyboard.PressKey(WinAPI.Keyboard.Keys.LeftControl, WinAPI.Keyboard.Flags.None);
            WinAPI.Keyboard.PressKey('C', WinAPI.Keyboard.Flags.None);
            WinAPI.Keyboard.PressKey('c', WinAPI.Keyboard.Flags.KeyUp);
            WinAPI.Keyboard.PressKey(WinAPI.Keyboard.Keys.LeftControl, WinAPI.Keyboard.Flags.KeyUp);
        }

        /// <summary>
        /// Same sequence for Ctrl+V: Ctrl down, V down, V up, Ctrl up.
        /// </summary>
        private void PasteBtn_Click(object sender, RoutedEventArgs e)
        {
            WinAPI.Keyboard.PressKey(WinAPI.Keyboard.Keys.LeftControl, WinAPI.Keyboard.Flags.None);
            WinAPI.Keyboard.PressKey('V', WinAPI.Keyboard.Flags.None);
            WinAPI.Keyboard.PressKey('V', WinAPI.Keyboard.Flags.KeyUp);
            WinAPI.Keyboard.PressKey(WinAPI.Keyboard.Keys.LeftControl, WinAPI.Keyboard.Flags.KeyUp);
        }
        #endregion

        #region Toggle buttons
        /// <summary>
        /// Each click adds a new ScreenCurtain to annob.TopGrid; screenc points only at the latest
        /// one.
        /// </summary>
        private void CurtainBtn_Click(object sender, RoutedEventArgs e)
        {
            if (annob == null)
            {
                annob = new AnnotationBackground(this);
                annob.Show();
            }
            else
            {
                annob.Visibility = Visibility.Visible;
            }

            screenc = new ScreenCurtain();
            screenc.Closed += new EventHandler(screenc_Closed);
            annob.TopGrid.Children.Add(screenc);
        }

        /// <summary>
        /// Unhooks the closed curtain and hides the overlay only if the Draw tool is off and no
        /// spotlight is still attached.
        /// </summary>
        void screenc_Closed(object sender, EventArgs e)
        {
            (sender as ScreenCurtain).Closed -= screenc_Closed;
            screenc = null;

            if (annob != null)
            {
                if (this.DrawBtn.IsChecked.Value == false)
                {
                    // A null Parent means the spotlight has already been taken off the canvas.
                    if (spot == null || spot.Parent == null)
                        annob.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Recognises the strokes, takes the first candidate, clears the strokes, copies the
        /// trimmed text, pastes it into the foreground application, and returns to the selection
        /// tool. A blank result stops after the strokes are cleared. Any exception is logged with
        /// the assembly version and a warning box is shown.
        /// </summary>
        private void InkPasteBtn_Click(object sender, RoutedEventArgs e)
        {
            if (annob != null)
            {
                String result = "";
                try
                {
                    if (annob.Ink.Strokes.Count == 0)
                        return;

                    // Takes only the first candidate; an empty result array throws here and ends
                    // in the warning box.
                    result = NInkRecognizer.RecognizeWriting(annob.Ink.Strokes)[0];
                    WasReco = true;
                    annob.Ink.Strokes.Clear();

                    if (String.IsNullOrWhiteSpace(result.Trim()))
                        return;

                    // The clipboard can be held by another process, so up to five attempts are
                    // made with 100 ms between them; if it stays busy, about half a second passes
                    // on the UI thread and the paste is still sent.
                    for (int i = 0; i < 5; i++)
                    {
                        try
                        {
                            Clipboard.SetText(result.Trim());
                            break;
                        }
                        catch { }
                        Thread.Sleep(100);
                    }

                    PasteBtn_Click(this, null);
                    MouseBtn_Click(this, null);
                }
                catch (Exception ex)
                {
                    log.Debug(System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());
                    log.Debug(ex.Message + "   --  " + result);
                    log.Debug(ex.StackTrace);
                    MessageBox.Show(LangSource.Get("RecoNotAble"), LangSource.Get("RecoNotAbleCaption"), MessageBoxButton.OK, MessageBoxImage.Warning);
                }

            }
        }

        /// <summary>
        /// Renders the stroke area of annob.RootGrid to a bitmap, puts it on the clipboard, clears
        /// the overlay, pastes, and returns to the selection tool; failures are only logged.
        /// </summary>
        private void DrawingPasteBtn_Click(object sender, RoutedEventArgs e)
        {
            if (annob != null)
            {
                try
                {
                    if (annob.Ink.Strokes.Count == 0)
                        return;

                    // Opaque white for the capture, so the image has a solid background instead of
                    // the canvas's faint one.
                    this.annob.Ink.Background = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));

                    var r = annob.Ink.Strokes.GetBounds();

                    // Widens the bounds by 6 units to the right and downward only; strokes
                    // spanning 200 by 100 are captured as 206 by 106.
                    r.Width += 6;
                    r.Height += 6;

                    for (int i = 0; i < 5; i++)
                    {
                        try
                        {
                            Clipboard.SetImage(UIConverter.ConvertToBitmapSource(annob.RootGrid, r));
                            break;
                        }
                        catch { }
                        Thread.Sleep(100);
                    }

                    WasReco = true;
                    annob.Clear();
                    // Restores the faint alpha-15 background once the image has been taken.
                    this.annob.Ink.Background = new SolidColorBrush(Color.FromArgb(15, 255, 255, 255));
                    PasteBtn_Click(this, null);
                    MouseBtn_Click(this, null);
                }
                catch (Exception ex)
                {
                    log.Debug(System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());
                    log.Debug(ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Mode of the last area-selection screenshot; the full-screen path leaves it unchanged.
        /// </summary>
        SelectionModes CurrentSelectionMode = SelectionModes.None;

        private void LassoSnapBtn_Click(object sender, RoutedEventArgs e)
        {
            HandleScreenShot(SelectionModes.Lasso);
        }

        private void EllipseSnapBtn_Click(object sender, RoutedEventArgs e)
        {
            HandleScreenShot(SelectionModes.Ellipse);
        }

        private void RectSnapBtn_Checked(object sender, RoutedEventArgs e)
        {
            HandleScreenShot(SelectionModes.Rect);
        }

        private void FullScreenSnapBtn_Click(object sender, RoutedEventArgs e)
        {
            HandleScreenShot(SelectionModes.Full);
        }

        /// <summary>
        /// Sets BaseGrid opacity to 0 and invalidates it so the toolbox content is not in the
        /// capture. The rest is queued at ContextIdle, below render priority, so the hidden state
        /// is drawn first. Full mode grabs the screen and goes straight to annot_ScreenShotMade;
        /// other modes open a selection overlay with a cancel window.
        /// </summary>
        private void HandleScreenShot(SelectionModes mode)
        {
            BaseGrid.Opacity = 0.0;
            BaseGrid.InvalidateVisual();
            BaseGrid.InvalidateProperty(UIElement.OpacityProperty);
            BaseGrid.InvalidateArrange();
            BaseGrid.InvalidateMeasure();

            BaseGrid.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (mode != SelectionModes.Full)
                {
                    CurrentSelectionMode = mode;

                    annot = new SnapshotBackground(mode);
                    annot.Freeze();
                    // The overlay reports a finished image, the start of a drag, or an area it
                    // rejects through these three events.
                    annot.ScreenShotMade += new ScreenShotMadeEventHandler(annot_ScreenShotMade);
                    annot.BeginToChose += new EventHandler(annot_BeginToChose);
                    annot.BadArea += new EventHandler(annot_BadArea);
                    annot.Show();

                    // Shown after the overlay so it sits above it and can cancel the selection.
                    cancelWindow = new CancelWindow(annot);
                    cancelWindow.Cancelled += new EventHandler(cancelWindow_Cancelled);
                    cancelWindow.Show();
                }
                else
                {
                    NRectImage img = new NRectImage(ScreenshotHelper.GetWPFScreenShot());
                    annot_ScreenShotMade(this, new ScreenShotMadeEventArgs(img));
                }
            }), System.Windows.Threading.DispatcherPriority.ContextIdle);
        }

        /// <summary>
        /// Closes the cancel window, forwards the image, and closes the toolbox; closing runs
        /// Window_Closing, so Cancelled is raised after ScreenShotMade as well.
        /// </summary>
        void annot_ScreenShotMade(object sender, ScreenShotMadeEventArgs args)
        {
            IsScreenshot = true;

            if (cancelWindow != null)
                cancelWindow.Close();

            if (this.ScreenShotMade != null)
                this.ScreenShotMade(this, args);

            try
            {
                Close();
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                log.Debug(ex.StackTrace);
                // if we have already closed
            }
        }

        /// <summary>
        /// A rejected area ends the screenshot: toolbox opacity comes back and the overlay is
        /// closed.
        /// </summary>
        void annot_BadArea(object sender, EventArgs e)
        {
            this.FinishScreenshot();
            if (annot != null)
                annot.Close();
        }
        #endregion

        /// <summary>
        /// Any colour box selection change shows the colour picker toolbar.
        /// </summary>
        private void ColorBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            this.HideAllToolbarsExcept(this.ColorPickerToolbar);
        }

        /// <summary>
        /// The first use creates the overlay; later uses remove the existing spotlight, unhooking
        /// its Closed first so spot_Closed does not run for it, before adding a new one, so this
        /// path leaves one spotlight at a time.
        /// </summary>
        private void SpotlightBtn_Click(object sender, RoutedEventArgs e)
        {
            if (annob == null)
            {
                annob = new AnnotationBackground(this);
                annob.Show();
            }
            else
            {
                if (spot != null)
                {
                    annob.TopCanvas.Children.Remove(spot);
                    spot.Closed -= spot_Closed;
                    spot = null;
                }

                annob.Visibility = Visibility.Visible;
            }

            if (annob != null)
            {
                spot = new Spotlight(annob);
                spot.Closed += spot_Closed;

                annob.TopCanvas.Children.Add(spot);
            }


        }

        void spot_Closed(object sender, EventArgs e)
        {
            // Uses the spot field, not sender, so it always acts on the current spotlight.
            spot.Closed -= spot_Closed;
            spot = null;
            if (annob != null)
            {
                if (this.DrawBtn.IsChecked.Value == false)
                {
                    if (screenc == null || screenc.Parent == null)
                        annob.Visibility = Visibility.Hidden;
                }
            }
        }

        private void annob_LayoutUpdated(object sender, EventArgs e)
        {
        }

        private void SPIcon_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void SPIcon_MouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void SPIcon_MouseMove(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// The snapshot toolbar is shown only when the toggle becomes checked; unchecking leaves
        /// the toolbars as they are.
        /// </summary>
        private void SnapshotBtn_Click(object sender, RoutedEventArgs e)
        {
            if (this.SnapshotBtn.IsChecked.Value)
            {
                this.HideAllToolbarsExcept(this.SnapshotToolbar);
            }
        }

        /// <summary>
        /// Both the style change and the message hook need the native handle, which exists by
        /// Loaded.
        /// </summary>
        private void AnnoWindow_Loaded(object sender, RoutedEventArgs e)
        {
            SetWindowStyle();

            HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            source.AddHook(WndProc);
        }

        /// <summary>
        /// Shows the window and then plays the PopupBoard entrance animation.
        /// </summary>
        public void Open()
        {
            this.Show();

            Storyboard story = (Storyboard)this.FindResource("PopupBoard");
            story.Begin();
        }

        /// <summary>
        /// HCBT_ACTIVATE arrives before a window on this thread is activated; a nonzero return
        /// blocks it. The hook removes itself on that first activation, so it blocks exactly one
        /// activation on the thread, and every other notification goes on down the hook chain.
        /// </summary>
        private int CbtCallbackFunction(int code, IntPtr wParam, IntPtr lParam)
        {
            const int HCBT_ACTIVATE = 5;

            if (code == HCBT_ACTIVATE)
            {
                NativeWin32.UnhookWindowsHookEx(this.hook);
                return 1;
            }
            else
                return NativeWin32.CallNextHookEx(IntPtr.Zero, code, wParam, lParam);
        }

        /// <summary>
        /// ORs WS_EX_NOACTIVATE into the extended style (GWL_EXSTYLE = -20) and keeps the existing
        /// bits, so clicking the toolbox does not make it the foreground window.
        /// </summary>
        private void SetWindowStyle()
        {
            var hwnd = new WindowInteropHelper(this).Handle;

            int WS_EX_NOACTIVATE = 0x08000000;
            int index = -20; // GWL_EXSTYLE
            int newValue = GetWindowLong(hwnd, index) | WS_EX_NOACTIVATE;
            NativeWin32.SetWindowLong(hwnd, index, new IntPtr(newValue));
        }

        /// <summary>
        /// Only the read is imported here; the write goes through NativeWin32.SetWindowLong.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        /// <summary>
        /// Brings the window back to the left edge and shows the toolbars again.
        /// </summary>
        private void MaxAnnotationBtn_Click(object sender, RoutedEventArgs e)
        {
            Left = 0;
            MaxAnnotationBtn.Visibility = Visibility.Hidden;
            ToolbarGrid.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Slides the window 70 units past the left screen edge and hides the toolbars, leaving
        /// MaxAnnotationBtn visible to restore it.
        /// </summary>
        private void MinAnnotationBtn_Click(object sender, RoutedEventArgs e)
        {
            MaxAnnotationBtn.Visibility = Visibility.Visible;
            Left = -70;
            ToolbarGrid.Visibility = Visibility.Hidden;
        }
    }
}
