using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace TELVAREN.WPF.Controls.Player
{
    /// <summary>
    /// Vertical scroll bar that scrolls a ScrollViewer and follows it
    /// </summary>
    public class ScrollViewerBoundScrollBar : ScrollBar
    {
        private ScrollViewer _BoundScrollViewer;

        public ScrollViewer BoundScrollViewer
        {
            get { return _BoundScrollViewer; }
            // The old viewer is unhooked first so that it no longer drives this bar.
            set
            {
                if (_BoundScrollViewer != null)
                {
                    _BoundScrollViewer.ScrollChanged -= BoundScrollViewer_ScrollChanged;
                }
                _BoundScrollViewer = value;
                if (_BoundScrollViewer != null)
                {
                    _BoundScrollViewer.ScrollChanged += BoundScrollViewer_ScrollChanged;
                    Update();
                }
            }
        }

        public ScrollViewerBoundScrollBar()
        {
            Orientation = Orientation.Vertical;
            ValueChanged += ScrollViewerBoundScrollBar_ValueChanged;
        }

        private void ScrollViewerBoundScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The offset check stops the loop Update -> ValueChanged -> ScrollToVerticalOffset ->
            // ScrollChanged -> Update.
            if (_BoundScrollViewer != null && _BoundScrollViewer.VerticalOffset != e.NewValue)
            {
                _BoundScrollViewer.ScrollToVerticalOffset(e.NewValue);
            }
        }

        private void BoundScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            Update();
        }

        /// <summary>
        /// Needs a bound viewer. An extent of 1000 and a viewport of 400 give Maximum 600, and the
        /// thumb takes 400/1000 of the track.
        /// </summary>
        private void Update()
        {
            Maximum = _BoundScrollViewer.ScrollableHeight;
            ViewportSize = _BoundScrollViewer.ViewportHeight;
            Value = _BoundScrollViewer.VerticalOffset;
        }
    }
}
