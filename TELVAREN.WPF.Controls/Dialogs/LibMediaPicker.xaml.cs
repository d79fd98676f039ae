/*
 * Shows a paged grid of thumbnails and lets the user drag one out of the grid or double-tap it to
 * build a new element, such as an image, a local video, a YouTube video or another web video,
 * which is then handed to listeners through the Dropped event. Mouse and touch input from the root
 * window and the image grid both feed HandleDown, HandleMove and HandleUp. These three share
 * MoveObj, LastPosition, ClickedOnce and lastMousePosition. A text box with a paste popup turns
 * selected text into a dropped TextBlock, and a list of text results opens the chosen web address.
 * RootWindow must be set before presses outside the grid can start a drag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using TELVAREN.QUATELOR.ScratchPad.Helpers;
using TELVAREN.WPF.Controls;
using TELVAREN.WPF.Controls.Buttons;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.WPF.Controls.DropLayer;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Images;
using TELVAREN.WPF.Controls.Interfaces;
using TELVAREN.WPF.Controls.Player;
using TELVAREN.WPF.Controls.SearchLogic;
using TELVAREN.WPF.Controls.JSONParser;
using System.Windows.Input;

namespace TELVAREN.WPF.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for LibMediaPicker.xaml
    /// </summary>
    public partial class LibMediaPicker : UserControl, ILazyLoader
    {
        /// <summary>
        /// Set by the first release on a thumbnail and cleared by the timer tick, a drop or
        /// ClearThumbs; a second release while it is set can count as a double click.
        /// </summary>
        private bool ClickedOnce;

        /// <summary>
        /// Pointer position in picker coordinates at the press; HandleMove offsets MoveObj by the
        /// distance from this point.
        /// </summary>
        protected Point LastPosition;

        /// <summary>
        /// Thumbnail currently held, or null; OnSelected reads it, so HandleUp clears it only after
        /// OnSelected has run.
        /// </summary>
        protected FrameworkElement MoveObj;

        private FrameworkElement LastObj
        {
            get; set;
        }
        /// <summary>
        /// Bounds the double-click window: ClickedOnce stays set only until the first tick.
        /// </summary>
        private DispatcherTimer DoubleClickTimer;

        public event EventHandler Next;

        public event EventHandler Previous;

        public bool IsOfficeFileControl;

        protected ThumbPagingLogic Paging;

        public event EventHandler Closing;
        public event EventHandler NeedsUpdate;

        public bool IsTransformAllowed { get; set; }

        public event EventHandler ToDesktopRequested;

        /// <summary>
        /// Bound as the results list source in the constructor; UpdateTextResults swaps the source
        /// for a different list.
        /// </summary>
        public List<CloudImageInfo> CloudTextCollection
        {
            get;
            set;
        }

        /// <summary>
        /// When dropping is on, an unchecked thumbnail is marked checked before its element is
        /// raised at a fixed (200,200), so a repeat selection does not drop it twice; the sender is
        /// then also tested against the paging buttons.
        /// </summary>
        private void _Ink_Selected(object sender, EventArgs e)
        {
            if (IsDropping)
            {
                if (sender is KThumbnailImage)
                {
                    var kti = sender as KThumbnailImage;
                    if (!kti.Checked)
                    {
                        FrameworkElement newEle = null;
                        if (kti.Type == ImageType.LocalImage || kti.Type == ImageType.Media)
                        {
                            newEle = new NRectImage(kti.OriginalPath, 800, null);
                        }
                        else if (kti.Type == ImageType.CloudVideo)
                        {
                            newEle = new YoutubeVideo(kti.OriginalPath, 320, 240, null);
                        }
                        kti.Checked = true;
                        OnDrop(new DropLayerEventArgs(newEle) { DropPosition = new System.Windows.Point(200, 200) });
                    }
                }
            }
            // Next and Previous are raised only when paging reports a page in that direction, and
            // before the page actually changes.
            if (sender == NextBtn)
            {
                if (Paging.IsNext && Next != null)
                {
                    Next(this, EventArgs.Empty);
                }
                Paging.ShowNext();
            }
            else if (sender == PrevBtn)
            {
                if (Paging.IsPrevious && Previous != null)
                {
                    Previous(this, EventArgs.Empty);
                }
                Paging.ShowPrevious();
            }
        }

        public event DropLayerEventHandler Dropped;

        public event EventHandler Closed;

        private Window _RootWindow;
        /// <summary>
        /// Assigning a window hooks its mouse and preview touch events, so a press anywhere in that
        /// window reaches HandleDown and moves keep tracking after the pointer leaves the grid.
        /// </summary>
        public Window RootWindow
        {
            get { return _RootWindow; }
            set
            {
                _RootWindow = value;
                _RootWindow.MouseDown += new MouseButtonEventHandler(this.MainWindow_MouseDown);
                _RootWindow.MouseMove += new MouseEventHandler(this.MainWindow_MouseMove);

                _RootWindow.PreviewTouchDown += new EventHandler<TouchEventArgs>(ImagePicker_TouchDown); ;
                _RootWindow.PreviewTouchMove += new EventHandler<TouchEventArgs>(ImagePicker_TouchMove); ;
            }
        }

        /// <summary>
        /// When false, neither OnSelected nor _Ink_Selected creates or raises an element.
        /// </summary>
        public bool IsDropping = true;
        public LibMediaPicker()
        {
            InitializeComponent();
            DoubleClickTimer = new DispatcherTimer();
            DoubleClickTimer.Interval = new TimeSpan(0, 0, 0, 0, 300); // 300 miliseconds
            DoubleClickTimer.Tick += new EventHandler(DoubleClickTimer_Tick);
            ImageGrid.MouseUp += new MouseButtonEventHandler(this.MainWindow_MouseUp);
            ImageGrid.TouchUp += new EventHandler<TouchEventArgs>(ImageGrid_TouchUp);

            NextBtn.TouchUp += new EventHandler<TouchEventArgs>(NextBtn_TouchUp);
            PrevBtn.TouchUp += new EventHandler<TouchEventArgs>(PrevBtn_TouchUp);
            // Page size is rows times columns of the result grid, for example 3 rows by 4 columns
            // gives 12 thumbnails per page.
            Paging = new ThumbPagingLogic(this.ResultGrid, this.ResultGrid.Rows * this.ResultGrid.Columns);
            // Registered with handledEventsToo because a TextBox marks its own mouse-up as handled
            // during selection, so a plain subscription would not see the release that ends a
            // drag-select.
            Wikitext.AddHandler(UIElement.MouseUpEvent, new MouseButtonEventHandler(TextBox_SelectionEnd), true);

            CloudTextCollection = new List<CloudImageInfo>();
            CALRAROTextResults.ItemsSource = CloudTextCollection;
        }

        /// <summary>
        /// Replaces the list source, so later changes to CloudTextCollection stop showing in the
        /// list.
        /// </summary>
        public void UpdateTextResults(List<CloudImageInfo> cloudImageInfos)
        {
            CALRAROTextResults.ItemsSource = cloudImageInfos;
        }

        /// <summary>
        /// Marking the touch handled stops it bubbling on to ancestor touch-up handlers.
        /// </summary>
        void PrevBtn_TouchUp(object sender, TouchEventArgs e)
        {
            e.Handled = true;
        }

        void NextBtn_TouchUp(object sender, TouchEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Stops after one tick, so each double-click window lasts 300 ms from the first release.
        /// </summary>
        void DoubleClickTimer_Tick(object sender, EventArgs e)
        {
            ClickedOnce = false;
            DoubleClickTimer.Stop();
        }
        /// <summary>
        /// Position of the previous release; a second release counts as a double click only within
        /// 10 px of it on both axes.
        /// </summary>
        private Point lastMousePosition = new Point(0, 0);


        /// <summary>
        /// Touch points are converted to picker coordinates so touch and mouse share the same
        /// handlers.
        /// </summary>
        void ImageGrid_TouchUp(object sender, TouchEventArgs e)
        {
            var pos = e.GetTouchPoint(this).Position;
            this.HandleUp(pos);
        }

        void ImagePicker_TouchMove(object sender, TouchEventArgs e)
        {
            var pos = e.GetTouchPoint(this).Position;
            this.HandleMove(pos);
        }

        void ImagePicker_TouchDown(object sender, TouchEventArgs e)
        {
            var pos = e.GetTouchPoint(this).Position;
            this.HandleDown(e.OriginalSource, pos);
        }

        /// <summary>
        /// Also resets ClickedOnce, so a tap made before clearing cannot pair with a tap on the new
        /// thumbnails.
        /// </summary>
        public void ClearThumbs()
        {
            Paging.ClearThumbs();
            ClickedOnce = false;
        }

        public void AddThumb(FrameworkElement e)
        {
            Paging.AddThumb(e);
        }

        public void RemoveThumb(FrameworkElement e)
        {
            Paging.RemoveThumb(e);
        }

        public void SetThumbs(IList<FrameworkElement> img, bool append)
        {
            Paging.SetThumbs(img, append);
        }


        private void MainWindow_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Console.WriteLine("[LibMediaPicker]:" + MethodBase.GetCurrentMethod().Name);
            this.HandleUp(e.GetPosition(this));
        }

        private bool mouseDown;
        /// <summary>
        /// Moves are forwarded only between a press and a release; HandleMove does nothing unless a
        /// thumbnail was picked up.
        /// </summary>
        private void MainWindow_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.mouseDown)
            {
                this.HandleMove(e.GetPosition(this));
            }
        }

        private void MainWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Console.WriteLine("[LibMediaPicker]:" + MethodBase.GetCurrentMethod().Name);
            this.HandleDown(e.OriginalSource, e.GetPosition(this));
        }

        /// <summary>
        /// Skips dragging and selects the thumbnail directly at the given point; MoveObj is left
        /// pointing at it afterwards.
        /// </summary>
        public void ThumbnailImageDoubleClick(KThumbnailImage th, Point ps)
        {
            this.MoveObj = th;
            this.OnSelected(ps);
        }

        /// <summary>
        /// Walks up from the pressed element to the enclosing KThumbnailImage and starts a drag
        /// only if that thumbnail allows transforms; it then raises the thumbnail and the picker to
        /// the front so the dragged image draws above the other controls.
        /// </summary>
        private void HandleDown(object e, Point pos)
        {
            Console.WriteLine("[LibMediaPicker]:" + MethodBase.GetCurrentMethod().Name);

            mouseDown = true;
            KThumbnailImage th = CompositionHelper.FindParentType(typeof(KThumbnailImage), e as FrameworkElement) as KThumbnailImage;
            if (th != null)
            {
                if (th == null || ((ICanIgnoreTransform)th).IsTransformAllowed)
                {
                    this.LastPosition = pos;
                    this.MoveObj = th;
                    ZPositionHelper.AdjustZOrder(this.MoveObj, RelativeZPosition.Front);
                    ZPositionHelper.AdjustZOrder(this, RelativeZPosition.Front);

                }
            }

        }

        /// <summary>
        /// Each move replaces the transform with the total offset since the press rather than
        /// adding a step, for example a press at (100,50) and a move to (130,40) give X=30 and
        /// Y=-10.
        /// </summary>
        private void HandleMove(Point posOnPicker)
        {
            if (this.MoveObj != null)
            {
                var newPos = posOnPicker;
                TranslateTransform tf = new TranslateTransform();
                tf.X = newPos.X - this.LastPosition.X;
                tf.Y = newPos.Y - this.LastPosition.Y;
                this.MoveObj.RenderTransform = tf;
            }
        }

        /// <summary>
        /// A release either drops the held thumbnail, when it is outside the grid or completes a
        /// double click, or snaps it back; either way the picker goes back in z-order.
        /// </summary>
        private void HandleUp(Point posOnPicker)
        {
            Console.WriteLine("[LibMediaPicker]:" + MethodBase.GetCurrentMethod().Name);

            mouseDown = false;
            if (this.MoveObj != null)
            {
                bool doubleClick = false;
                // A first release always arms the timer; a later one within 10 px while armed is a
                // double click, for example (50,60) then (55,62) gives gaps of 5 and 2. A far
                // release while armed changes nothing.
                if ((Math.Abs(this.lastMousePosition.X - posOnPicker.X) < 10 && Math.Abs(this.lastMousePosition.Y - posOnPicker.Y) < 10) || !ClickedOnce)
                {
                    if (this.ClickedOnce)
                    {
                        doubleClick = true;
                        this.DoubleClickTimer.Stop();
                    }
                    else if (!ClickedOnce)
                    {
                        this.ClickedOnce = true;
                        this.DoubleClickTimer.Start();
                    }
                }


                //Check if the page position is below the tools panel
                Point posDiffScreen = new Point((StaticHelper.ScreenWidth - this.ImageGrid.ActualWidth) / 2, (StaticHelper.ScreenHeight - this.ImageGrid.ActualHeight) / 2);
                // The screen offset assumes the grid is centred on screen, for example on a
                // 1920×1080 screen with a 1200×800 grid it is (360,140), so a release at (-20,300)
                // drops at (340,440).
                if ((posOnPicker.X < 0 || posOnPicker.X > this.ImageGrid.ActualWidth)
                    || (posOnPicker.Y < 0 || posOnPicker.Y > this.ImageGrid.ActualHeight)
                    || doubleClick)
                {
                    //Restore Checked Status of Information Object in this above layer in this case the item will be added

                    if (this.MoveObj is KThumbnailImage)
                    {
                        (this.MoveObj as KThumbnailImage).Checked = true;
                    }
                    // OnSelected still reads MoveObj, which is why it is cleared only afterwards.
                    this.OnSelected(new Point(posDiffScreen.X + posOnPicker.X, posDiffScreen.Y + posOnPicker.Y));
                    ClickedOnce = false;

                }
                else
                {
                    // Mapping (0,0) through the current transform yields the drag offset, and its
                    // negation is passed to TransformHelper.
                    Point p = this.MoveObj.RenderTransform.Transform(new Point(0, 0));
                    TransformHelper.Transform(this.MoveObj, -p.X, -p.Y, 0, 1);

                    //Restore Checked Status of Information Object in this above layer
                    if (this.MoveObj is KThumbnailImage)
                    {
                        (this.MoveObj as KThumbnailImage).Checked = false;
                    }

                }
                LastObj = this.MoveObj;
                this.MoveObj = null;
                lastMousePosition = posOnPicker;

                // Sends the picker back after the front placement made in HandleDown.
                ZPositionHelper.AdjustZOrder(this, RelativeZPosition.Back);
            }
        }

        /// <summary>
        /// Paging buttons are ignored while IsOfficeFileControl is set.
        /// </summary>
        private void NextBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!IsOfficeFileControl)
            {
                this.Paging.ShowNext();

                UpdatePageNumber();
            }
        }

        private void PrevBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!IsOfficeFileControl)
            {
                this.Paging.ShowPrevious();

                UpdatePageNumber();
            }
        }

        private void UpdatePageNumber()
        {
            if (!IsOfficeFileControl)
            {
                // PageNum is zero-based, so PageNum 2 of 7 shows "3 / 7".
                this.pageCount.Text = (this.Paging.PageNum + 1).ToString() + " / " + this.Paging.TotalPages.ToString();
            }

        }

        /// <summary>
        /// Listeners are told first, then the picker detaches itself; if its parent is not a Panel,
        /// it stays in place.
        /// </summary>
        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            //It is removed from its owner if it was added manually, otherwise it is not normal
            if (this.Closed != null)
            {
                this.Closed(this, EventArgs.Empty);
            }
            if (this.Parent != null && this.Parent is Panel)
            {
                (this.Parent as Panel).Children.Remove(this);
            }
        }


        protected void OnDrop(DropLayerEventArgs args)
        {
            Console.WriteLine("[LibMediaPicker]:" + MethodBase.GetCurrentMethod().Name);

            if (this.Dropped != null)
            {
                this.Dropped(this, args);
            }
        }

        /// <summary>
        /// Turns the held thumbnail into a new element by type and raises it at the given point;
        /// the thumbnail's checked state and transform are reset, and any exception shows the
        /// "Broken" popup instead.
        /// </summary>
        protected virtual void OnSelected(Point mpos)
        {
            Console.WriteLine("[LibMediaPicker]:" + MethodBase.GetCurrentMethod().Name);

            if (IsDropping && this.MoveObj != null)
            {
                KThumbnailImage info = null;
                if (this.MoveObj is KThumbnailImage)
                {
                    info = this.MoveObj as KThumbnailImage;
                }
                else
                {
                    return;
                }
                try
                {
                    FrameworkElement newEle = null;
                    if (string.IsNullOrEmpty(info.OriginalPath))
                    {
                        return;
                    }
                    else if (info.Type == ImageType.LocalImage || info.Type == ImageType.Media)
                    {
                        newEle = new NRectImage(info.OriginalPath, 800, info.MetaData);
                    }
                    else if (info.Type == ImageType.CloudVideo)
                    {
                        // A path that is not an absolute URI makes this constructor throw, which
                        // lands in the catch below.
                        System.Uri selectedUri = new System.Uri(info.OriginalPath);

                        // For a file URI, LocalPath is the file path, so an existing file becomes
                        // a local video; web addresses fall through to the URL checks.
                        if (!string.IsNullOrEmpty(selectedUri.LocalPath) && File.Exists(selectedUri.LocalPath))
                        {
                            newEle = new NVideo(selectedUri.LocalPath, info.MetaData);
                        }
                        else if (!string.IsNullOrEmpty(info.OriginalPath))
                        {
                            // The substring test is on the whole address, so any URL containing
                            // "youtu" plays as YouTube and everything else as a plain web video.
                            if (info.OriginalPath.Contains("youtube") || info.OriginalPath.Contains("youtu"))
                            {
                                newEle = new YoutubeVideo(info.OriginalPath, 320, 240, info.MetaData);
                            }
                            else
                            {
                                newEle = new HttpsVideo(info.OriginalPath, info.MetaData);
                            }
                        }
                    }
                    // Runs whether or not an element was built, so an unsupported type still
                    // releases the thumbnail.
                    info.Checked = false;
                    info.RenderTransform = Transform.Identity;
                    if (newEle != null)
                    {
                        AdjustPosValue(newEle, ref mpos);
                        // Fades the thumbnail from transparent to opaque over 450 ms as it
                        // reappears in the grid.
                        DoubleAnimation animation = new DoubleAnimation(0.0f, 1.0f, new System.Windows.Duration(new TimeSpan(0, 0, 0, 0, 450)));
                        animation.EasingFunction = new ExponentialEase();
                        info.BeginAnimation(FrameworkElement.OpacityProperty, animation);

                        OnDrop(new DropLayerEventArgs(newEle) { DropPosition = mpos });
                    }
                }
                catch (Exception e)
                {
                    info.Checked = false;
                    info.RenderTransform = Transform.Identity;

                    SimplePopupHelper.ShowPopup(info, LangSource.Get("Broken"));
                }



            }
        }

        /// <summary>
        /// Shifts the point so the element is centred on it, then clamps it to non-negative values.
        /// For example, a 400×300 element at (500,200) goes to (300,50), and one at (100,100) goes
        /// to (-100,-50), clamped to (0,0).
        /// </summary>
        private void AdjustPosValue(FrameworkElement ele, ref Point mpos)
        {
            if (ele is GroupCanvas)
            {
                NRect myRect = ((GroupCanvas)ele).BaseRect;
                mpos = new Point(mpos.X - myRect.Width / 2.0, mpos.Y - myRect.Height / 2.0);
            }
            else if (!double.IsNaN(ele.Width) && ele.Width > 0)
            {
                mpos = new Point(mpos.X - ele.Width / 2.0, mpos.Y - ele.Height / 2.0);
            }
            else if (ele is YoutubeVideo)
            {
                // Without an explicit width, the video is measured with unlimited space to read
                // its natural size.
                ele.Measure(new System.Windows.Size(Double.PositiveInfinity, Double.PositiveInfinity));
                mpos = new Point(mpos.X - ele.DesiredSize.Width / 2.0, mpos.Y - ele.DesiredSize.Height / 2.0);
            }

            if (mpos.X < 0)
            {
                mpos.X = 0;
            }

            if (mpos.Y < 0)
            {
                mpos.Y = 0;
            }
        }

        /// <summary>
        /// Shows the page counter once loading starts and fills it with the current page.
        /// </summary>
        public void StartLoading()
        {
            this.Paging.StartLoading();
            this.pageCount.Visibility = Visibility.Visible;
            this.UpdatePageNumber();
        }

        public string SelectedText { get; set; }
        public int SelectionLength { get; set; }

        /// <summary>
        /// Only caches the selection; the popup opens later on mouse-up, so it does not flicker
        /// while the selection is still being dragged.
        /// </summary>
        void TextBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            txtPastePopup.IsOpen = false;
            SelectedText = ((TextBox)sender).SelectedText;
            this.SelectionLength = ((TextBox)sender).SelectionLength;
        }

        void TextBox_SelectionEnd(object sender, MouseButtonEventArgs e)
        {
            // Uses the length cached by the last selection change.
            if (this.SelectionLength >= 1)
            {
                txtPastePopup.IsOpen = true;
            }
        }

        /// <summary>
        /// Builds a wrapped TextBlock from the cached selection, using Poppins at 24 with a line
        /// height of 36, and raises it centred on screen.
        /// </summary>
        void Text_PasteButtonClicked(object sender, RoutedEventArgs e)
        {
            txtPastePopup.IsOpen = false;
            var txt = this.SelectedText;
            if (!String.IsNullOrEmpty(txt))
            {
                // The width is 30% of the screen width, converted from device pixels to display
                // pixels.
                double w = DispUtil.DevicePixelsToDisplayPixelsText(StaticHelper.ScreenWidth * .3);

                TextBlock txtBlock = new TextBlock();
                txtBlock.LineStackingStrategy = LineStackingStrategy.BlockLineHeight;
                txtBlock.FontFamily = Application.Current.FindResource("Poppins") as FontFamily;

                txtBlock.FontSize = 24;
                txtBlock.Text = txt;
                txtBlock.LineHeight = txtBlock.FontSize * 1.5;
                txtBlock.Width = w;
                txtBlock.TextWrapping = TextWrapping.Wrap;
                // Arranging inside a w×w square lays out the text; when the desired width and
                // height come out equal, the arranged ActualHeight is used, otherwise the desired
                // height.
                txtBlock.Arrange(new Rect(0, 0, w, w));
                if (txtBlock.DesiredSize.Width == txtBlock.DesiredSize.Height)
                {
                    txtBlock.Height = (int)txtBlock.ActualHeight;
                }
                else
                {
                    txtBlock.Height = (int)txtBlock.DesiredSize.Height;
                }
                Point pos = new Point((StaticHelper.ScreenWidth - txtBlock.Width) / 2, (StaticHelper.ScreenHeight - txtBlock.Height) / 2);
                if (Dropped != null)
                {
                    Dropped(this, new DropLayerEventArgs(txtBlock) { DropPosition = pos });
                }
            }
        }

        /// <summary>
        /// ToDesktopRequested is raised with null args for any selected item, but only absolute
        /// http or https addresses are passed to the system's default handler.
        /// </summary>
        private void CALRAROTextResults_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedWeb = (CloudImageInfo)CALRAROTextResults.SelectedItem;
            if (selectedWeb != null)
            {
                Console.WriteLine("Navigating to {0}", selectedWeb.Url);
                if (ToDesktopRequested != null) ToDesktopRequested(this, null);
                Uri navigateUri;
                if (Uri.TryCreate(selectedWeb.Url, UriKind.Absolute, out navigateUri)
                    && (navigateUri.Scheme == Uri.UriSchemeHttp || navigateUri.Scheme == Uri.UriSchemeHttps))
                {
                    Process.Start(navigateUri.AbsoluteUri);
                }
            }
        }
    }
}
