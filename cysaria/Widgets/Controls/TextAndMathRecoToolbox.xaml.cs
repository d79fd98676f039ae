/*
 * Provides an ink pad, hosted in an EmptyDialog, that turns handwritten math into an equation
 * image and can place that image on the whiteboard. Pen-down sets IsWriting and starts a 2-second
 * timer, and pen-up clears IsWriting. Each tick while not writing checks the math feature license,
 * then sends every collected stroke as integer point lists to the cloud recognizer and shows the
 * returned image. RecognizeMath stops the timer, so one request goes out per writing pause, and
 * IsRecognizing blocks overlapping requests. The import button saves the image as a temporary PNG,
 * raises Dropped with a wrapper, animates it to the screen centre and closes the dialog.
 */
using TELVAREN.QUATELOR.ScratchPad.ViewModels;
using TELVAREN.Web.Flow.ApiModels;
using TELVAREN.Web.Flow.ViewModels;
using TELVAREN.WPF.Controls;
using TELVAREN.WPF.Controls.Buttons;
using TELVAREN.WPF.Controls.Dialogs;
using TELVAREN.WPF.Controls.DropLayer;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Images;
using TELVAREN.WPF.Controls.Interfaces;
using log4net;
using Refit;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Controls
{
    /// <summary>
    /// Interaction logic for TextAndMathRecoToolbox.xaml
    /// </summary>
    public partial class TextAndMathRecoToolbox : UserControl, TELVAREN.WPF.Controls.Interfaces.ICanIgnoreTransform
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(TextAndMathRecoToolbox));

        /// <summary>
        /// Accumulates every stroke collected since construction; nothing shown clears it, so each
        /// request resends all strokes.
        /// </summary>
        private List<Stroke> strokeColl = new List<Stroke>();
        /// <summary>
        /// Rebuilt from strokeColl at the start of each recognition request.
        /// </summary>
        private List<RStrokeGroup> listStrokegroups = new List<RStrokeGroup>();

        private EmptyDialog ParentDialogHolder = null;
        private DispatcherTimer dispatcherTimer;

        private bool IsRecognizing = false;
        private bool IsWriting = false;

        public event EventHandler Closed;
        public event EventHandler Done;
        public event EventHandler<string> FeatureLimitEvt;
        public event DropLayerEventHandler Dropped;

        public bool IsTransformAllowed
        {
            // Always reports false; the setter ignores assignments.
            get { return false; }
            set { }
        }

        public TextAndMathRecoToolbox(IEmptyDialog parent, Window root)
        {
            InitializeComponent();

            // The parent must be an EmptyDialog, or this cast throws InvalidCastException.
            ParentDialogHolder = (EmptyDialog)parent;
            ParentDialogHolder.DialogWidth = 1120;
            ParentDialogHolder.DialogHeight = 210;
            ParentDialogHolder.ShowCloseControl = false;

            MathRecoCanvas.DefaultDrawingAttributes.Color = Color.FromArgb(255, 52, 73, 94);
            MathRecoCanvas.DefaultDrawingAttributes.Width = 3;
            MathRecoCanvas.DefaultDrawingAttributes.Height = 3;
            MathRecoCanvas.DefaultDrawingAttributes.StylusTip = StylusTip.Ellipse;

            MathRecoCanvas.StrokeCollected += new InkCanvasStrokeCollectedEventHandler((MathRecoCanvas_StrokeCollected));

            dispatcherTimer = new DispatcherTimer();
            // A new DispatcherTimer has a zero Interval, so adding two seconds gives an interval
            // of exactly 2 s.
            dispatcherTimer.Interval += new TimeSpan(0, 0, 2);
            dispatcherTimer.Tick += new EventHandler(recoStrokeTimer_Tick);
        }

        private void recoStrokeTimer_Tick(object sender, EventArgs e)
        {
            // The timer keeps ticking while the pen is down, but a request is sent only on a tick
            // after pen-up.
            if (!IsWriting)
            {
                SendRecoRequest();
            }
        }

        /// <summary>
        /// Check if user has valid or expired license
        /// </summary>
        private async void SendRecoRequest()
        {
            // With no strokes, nothing is checked or sent.
            if (strokeColl.Count > 0)
            {
                try
                {
                    // The license is checked before every recognition attempt, not once per
                    // session.
                    var isFeatureLicenseValid = await FeatureLicenseHelper.IsUserFeatureLicenseValid(FeatureType.Math);

                    if (isFeatureLicenseValid)
                    {
                        RecognizeMath();
                    }
                    else
                    {
                        // Without a valid license, the timer is stopped, FeatureLimitEvt is raised
                        // with the feature name, and the dialog closes.
                        if (dispatcherTimer.IsEnabled)
                            dispatcherTimer.Stop();

                        FeatureLimitEvt?.Invoke(this, "Math recognition");
                        ParentDialogHolder.Close();
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    Console.WriteLine(ex.StackTrace);
                }
            }
        }

        private async void RecognizeText()
        {
            // Builds the same one-stroke-per-group payload as RecognizeMath but with request type
            // Text, and the response is not used.
            if (IsRecognizing || strokeColl.Count <= 0) return;
            listStrokegroups.Clear();

            IsRecognizing = true;

            foreach (var item in strokeColl)
            {
                // Each stroke becomes its own group with id 0, holding a single RStroke.
                RStrokeGroup g = new RStrokeGroup(0, GetStrokeGroup(item));
                listStrokegroups.Add(g);
            }

            if (dispatcherTimer.IsEnabled)
                dispatcherTimer.Stop();

            await CloudRecoViewModel.getTextRecoData(new CloudRecoRequestModel("Text", "DIGITAL_EDIT", listStrokegroups, 96, 96));

            IsRecognizing = false;
        }

        private async void RecognizeMath()
        {
            // Returns at once if a request is already in flight, so ticks arriving during a slow
            // response do not start a second one.
            if (IsRecognizing || strokeColl.Count <= 0) return;
            listStrokegroups.Clear();

            IsRecognizing = true;

            foreach (var item in strokeColl)
            {
                RStrokeGroup g = new RStrokeGroup(0, GetStrokeGroup(item));
                listStrokegroups.Add(g);
            }

            // Stopping the timer before awaiting the response means no further ticks occur until
            // the next pen-down restarts it.
            if (dispatcherTimer.IsEnabled)
                dispatcherTimer.Stop();

            loadingScreen.Start();

            try
            {
            var msg = await CloudRecoViewModel.getMathRecoData(new CloudRecoRequestModel("Math", "DIGITAL_EDIT", listStrokegroups, 96, 96));
            if (msg.IsSuccessStatusCode)
            {
                if (msg.Content != null)
                {
                    // Blocks on the stream read through .Result rather than awaiting it.
                    Task<Stream> img = msg.Content.ReadAsStreamAsync();
                    BitmapImage img1 = SetImageBtn(img.Result);
                    MathEqImg.Source = img1;
                    MathEqImg.Visibility = Visibility.Visible;
                    // License usage is counted only after a successful response with content has
                    // been shown.
                    await FeatureLicenseHelper.IncrementFeatureLicense(FeatureType.Math);
                }
            }


            }
            catch (Exception ex)
            {
                log.Debug("TextAndMathRecoToolbox::RecognizeMath: Error while recognizing math");
                log.Debug(ex.Message);
                log.Debug(ex.StackTrace);
            }
            finally
            {
            // Runs on success and on failure, so the spinner always stops and later ticks can
            // retry.
            loadingScreen.Stop();
            IsRecognizing = false;
            }


        }

        private BitmapImage SetImageBtn(Stream s)
        {
            BitmapImage img1 = new BitmapImage();
            img1.BeginInit();
            img1.StreamSource = s;
            img1.EndInit();
            return img1;
        }

        /// <summary>
        /// Converts one stroke into a single RStroke of parallel integer X and Y lists. A point is
        /// skipped when its raw coordinates equal those of the previously kept point. The starting
        /// sentinel of (-1, -1) lets the first real point through. Example: points (10.4, 5),
        /// (10.4, 5), (12.6, 7) give X [10, 13] and Y [5, 7]. A stroke with no points yields an
        /// empty list.
        /// </summary>
        private List<RStroke> GetStrokeGroup(Stroke s)
        {
            List<RStroke> rstrokeGroupArr = new List<RStroke>();
            if (s.StylusPoints.Count > 0)
            {
                List<int> IJX = new List<int>();
                List<int> IJY = new List<int>();

                StylusPoint lastPoint = new StylusPoint(-1, -1);
                for (int i = 0; i < s.StylusPoints.Count; i++)
                {
                    if (s.StylusPoints[i].X != lastPoint.X || s.StylusPoints[i].Y != lastPoint.Y)
                    {
                        Point p = new Point(s.StylusPoints[i].X, s.StylusPoints[i].Y);
                        // Convert.ToInt32 rounds to the nearest integer, and halves go to the even
                        // neighbour: 10.5 becomes 10, 11.5 becomes 12.
                        IJX.Add(Convert.ToInt32(p.X));
                        IJY.Add(Convert.ToInt32(p.Y));
                        lastPoint = s.StylusPoints[i];
                    }
                }
                RStroke rs = new RStroke(IJX, IJY);
                rstrokeGroupArr.Add(rs);
            }
            return rstrokeGroupArr;
        }

        private void MathRecoCanvas_StrokeCollected(object sender, InkCanvasStrokeCollectedEventArgs e)
        {
            strokeColl.Add(e.Stroke);
        }

        #region Widget UI interface methods

        void HandleFocus()
        {
            MathRecoCanvas.Focus();            
        }

        public void Close()
        {
            Console.WriteLine("Closing text tool box");
            // After the fade, the control removes itself from its parent if that parent is a
            // Panel, then raises Closed with null sender and args.
            AnimationHelper.DisappearSmoothly(this, (c, d) =>
            {
                if (this.Parent != null)
                {
                    if (this.Parent is Panel)
                    {
                        (this.Parent as Panel).Children.Remove(this);
                    }
                }

                if (Closed != null)
                {
                    Closed(null, null);
                }
            });
        }

        #endregion

        #region Pen input handling: mouse and touch

        // Close button handlers
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void CloseBtn_TouchUp(object sender, TouchEventArgs e)
        {
            Close();
        }

        // Mouse handlers
        private void MathRecoCanvas_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            HandleDown();
        }

        private void MathRecoCanvas_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            HandleUp();
        }

        // Touch handlers
        private void MathRecoCanvas_TouchDown(object sender, TouchEventArgs e)
        {
            HandleDown();
        }

        private void MathRecoCanvas_TouchUp(object sender, TouchEventArgs e)
        {
            HandleUp();
        }

        void HandleDown()
        {
            // Focus goes to the ink canvas first so it receives the pen input.
            HandleFocus();
            IsWriting = true;

            if (!dispatcherTimer.IsEnabled)
            {
                dispatcherTimer.Start();
            }

            // Hides the placeholder and preview text once writing begins.
            BgTextblock.Visibility = Visibility.Collapsed;
            PreviewText.Visibility = Visibility.Collapsed;
        }

        void HandleUp()
        {
            HandleFocus();
            IsWriting = false;
        }

        #endregion

        #region Math import to Whiteboard
        private void MathImportBtn_Click(object sender, RoutedEventArgs e)
        {
            // Import happens only when an equation image is showing and Dropped has a subscriber;
            // otherwise the method just stops the timer and closes.
            if (MathEqImg.Visibility == Visibility.Visible && Dropped != null)
            {
                NRectImage wrapper = new NRectImage(MathEqImg.Source as BitmapSource);
                try
                {
                    // Uses the current tick count to give each export its own file name in the
                    // temp folder.
                    string tempPngFilename = ResLibHelper.TempDocPath + @"\" + DateTime.Now.Ticks.ToString() + ".png";

                    using (FileStream stream = new FileStream(tempPngFilename, FileMode.Create))
                    {
                        PngBitmapEncoder encoder = new PngBitmapEncoder();
                        encoder.Frames.Add(BitmapFrame.Create(wrapper.ImageSource as BitmapSource));
                        encoder.Save(stream);
                    }

                    // SrcPath is set only when the PNG was written; if saving fails, the wrapper
                    // is still dropped without a source path.
                    wrapper.SrcPath = tempPngFilename;
                }
                catch (Exception ex)
                {
                    log.Debug("TextAndMathRecoToolbox::MathImportBtn_Click: Error while creating png");
                    log.Debug(ex.Message);
                    log.Debug(ex.StackTrace);
                }

                Dropped.Invoke(this, new DropLayerEventArgs(wrapper));

                // Animation to transform to center of screen
                TransformHelper.TransformToCenter(wrapper, new Size(StaticHelper.ScreenWidth, StaticHelper.ScreenHeight));
            }

            // The timer is stopped and the dialog closed whether or not anything was imported.
            if (dispatcherTimer.IsEnabled)
                dispatcherTimer.Stop();
            ParentDialogHolder.Close();
        }

        #endregion
    }
}
