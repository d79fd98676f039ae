/*
 * Displays a page thumbnail. Each instance takes its page number from a static counter shared by
 * all instances, and selection is shown through border styling. Clicks on the page menu and the
 * add button are relayed as this control's own delete, copy and add events, each raised with null
 * arguments. DoUpdate renders the assigned panel to a PNG in memory and decodes it into the
 * snapshot image; StopUpdater triggers one such render.
 */
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.IO;
using log4net;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Controls
{
    /// <summary>
    /// Interaction logic for PanelThumb.xaml
    /// </summary>
    public partial class PanelThumb : UserControl
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(PanelThumb));

        public event EventHandler DeleteThumbEvent;
        public event EventHandler CopyThumbEvent;
        public event EventHandler AddPageEvent;

        /// <summary>
        /// Shared by every PanelThumb. It starts at 1 and increases on each construction. Count
        /// reports the next number to be handed out, not how many thumbs exist: after three thumbs
        /// are built, Count is 4.
        /// </summary>
        private static short _Count = 1;
        private bool _IsSelected;
        private Panel _Canvas;

        public short Count
        {
            get { return _Count; }
        }

        public short Number
        {
            get
            {
                // Reads the number back from the label content, which the setter stores as a boxed
                // short.
                return (short)Convert.ToInt32(NumberLabel.Content);
            }
            set
            {
                // Font size by digit count: 1000 and above gets 12, 100 to 999 gets 17, and below
                // 100 the current size is left as it is.
                if (value >= 1000) NumberLabel.FontSize = 12;
                else if (value >= 100) NumberLabel.FontSize = 17;

                NumberLabel.Content = value;
                CurrPageText.Text = Convert.ToString(value);
                // Number also overwrites the total-page text. Set TotalPage after Number if the
                // total should differ.
                TotalPageText.Text = Convert.ToString(value);
            }
        }

        public string TotalPage
        {
            get
            {
                return TotalPageText.Text;
            }
            set
            {
                TotalPageText.Text = value;
            }
        }

        public PanelThumb(Panel canvas)
        {
            InitializeComponent();
            Canvas = canvas;
            IsSelected = false;

            // Post-increment: the first thumb gets 1 and the counter moves to 2.
            Number = _Count++;

            PageItemMenu.DuplicateItemClicked += PageItemMenu_DupilcateItemClicked;
            PageItemMenu.DeleteItemClicked += PageItemMenu_DeleteItemClicked;
        }

        private void PageItemMenu_DeleteItemClicked(object sender, EventArgs e)
        {
            Console.WriteLine("Delete Current Page");
            // Subscribers receive null EventArgs, so they must not read from the args.
            this.DeleteThumbEvent?.Invoke(this, null);
        }

        private void PageItemMenu_DupilcateItemClicked(object sender, EventArgs e)
        {
            Console.WriteLine("Duplicate Current Page");
            this.CopyThumbEvent?.Invoke(this, null);
        }

        // Visualisation whether the thumb is 
        // selected or not
        public bool IsSelected
        {
            get
            {
                return _IsSelected;
            }
            set
            {
                _IsSelected = value;

                if (_IsSelected)
                {
                    // Selected uses a 3 px border with an 8 px margin, and unselected uses 1 px
                    // with 10 px. Both add up to 11, so the thumbnail content keeps the same size
                    // when selection toggles.
                    ThumbBorder.BorderBrush =
                        new SolidColorBrush(Color.FromArgb(192, 28, 189, 157));
                    ThumbBorder.BorderThickness = new Thickness(3);
                    ThumbBorder.Margin = new Thickness(8);
                }

                else
                {
                    ThumbBorder.BorderBrush = Brushes.Gray;
                    ThumbBorder.BorderThickness = new Thickness(1);
                    ThumbBorder.Margin = new Thickness(10);
                }

            }
        }

        public Panel Canvas
        {
            get { return _Canvas; }
            set { _Canvas = value; }
        }

        public void StartUpdater()
        {
        }

        public void StopUpdater()
        {
            // Renders one final snapshot of the panel.
            DoUpdate();
        }

        DispatcherTimer Timer;
        bool Stop = false;
        // Handle tick event from canvas update timer
        void Timer_Tick(object sender, EventArgs e)
        {
            try
            {
                // A rendering exception is caught here, so the tick handler does not propagate it.
                // When Stop is set, the timer is stopped and released, and the flag is reset.
                DoUpdate();
                // Stop timer if requsted
                if (Stop && Timer != null)
                {
                    Timer.Stop();
                    Timer = null;
                    Stop = false;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Render path: the panel is captured as a BitmapSource, encoded as PNG into memory, and
        /// decoded back into a BitmapImage at 236×100. Because both decode dimensions are set, the
        /// image is scaled to exactly that size whatever its aspect ratio.
        /// </summary>
        public void DoUpdate()
        {
            // Do the update
            if (Canvas != null)
            {
                try
                {
                    PngBitmapEncoder encoder = new PngBitmapEncoder();
                    BitmapSource bmp = UIConverter.ConvertToBitmapSource(Canvas);
                    // If the capture yields nothing, the method returns and the previous snapshot
                    // stays shown.
                    if (bmp != null)
                        encoder.Frames.Add(BitmapFrame.Create(bmp));
                    else
                        return;

                    MemoryStream ms = new MemoryStream();
                    encoder.Save(ms);
                    // Rewinds the stream so the decoder reads the PNG from the start rather than
                    // from the end where Save left it.
                    ms.Position = 0;
                   
                    BitmapImage bmpImg = new BitmapImage();
                    bmpImg.BeginInit();
                    bmpImg.DecodePixelWidth = 236;
                    bmpImg.DecodePixelHeight = 100;
                    bmpImg.StreamSource = ms;
                    bmpImg.EndInit();
                    CanvasSnapshot.Source = bmpImg;
                }
                catch (Exception ex)
                {
                    // Failures are only logged at debug level; the old snapshot remains.
                    log.Debug(ex.Message);
                    log.Debug(ex.StackTrace);
                }
                
            }
        }

        private void AddPageBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.AddPageEvent?.Invoke(this, null);
        }
    }
}
