/*
 * Wraps an inner drag thumb named DragThumb and re-raises its start, delta and completion events
 * with this control as the sender, so hosts subscribe to the wrapper rather than the inner
 * primitive. The Icon setter picks which of four images to show.
 */
using System.Windows;
using System.Windows.Controls;
using TELVAREN.WPF.Controls.Helpers;
using System.Windows.Controls.Primitives;

namespace TELVAREN.WPF.Controls.Buttons
{
    /// <summary>
    /// Interaction logic for NThumb.xaml
    /// </summary>
    public partial class NThumb : UserControl
    {
        #region Events
        public event DragDeltaEventHandler DragDelta;
        public event DragCompletedEventHandler DragCompleted;
        public event DragStartedEventHandler DragStarted;
        #endregion

        /// <summary>
        /// Write-only. Setting it only makes the matching image visible and collapses none, so an
        /// image shown earlier stays visible. Values outside the four listed cases change nothing.
        /// </summary>
        public ThumbIcon Icon
        {
            set
            {
                switch (value)
                {
                    case ThumbIcon.Pen:
                        PenImg.Visibility = Visibility.Visible;
                        break;
                    case ThumbIcon.Rotate:
                        RotateImg.Visibility = Visibility.Visible;
                        break;
                    case ThumbIcon.Scale:
                        ScaleImg.Visibility = Visibility.Visible;
                        break;
                    case ThumbIcon.ScaleDiagonal:
                        ScaleDiaImg.Visibility = Visibility.Visible;
                        break;
                }
            }
        }

        public NThumb()
        {
            // The handlers are attached after InitializeComponent because DragThumb only exists
            // once the XAML has loaded.
            InitializeComponent();

            DragThumb.DragDelta += DragThumb_DragDelta;
            DragThumb.DragCompleted += DragThumb_DragCompleted;
            DragThumb.DragStarted += DragThumb_DragStarted;
        }

        void DragThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            // The inner thumb's event args are passed on unchanged; only the sender is replaced
            // with this wrapper.
            DragStarted?.Invoke(this, e);
        }

        void DragThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            DragCompleted?.Invoke(this, e);
        }

        void DragThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            DragDelta?.Invoke(this, e);
        }
    }

}
