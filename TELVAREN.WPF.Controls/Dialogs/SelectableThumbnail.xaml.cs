using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TELVAREN.WPF.Controls.EinsHandler;

namespace TELVAREN.WPF.Controls.Dialogs
{
    /// <summary>
    /// Result tile of the Eins chat with a check box
    /// </summary>
    public partial class SelectableThumbnail : UserControl
    {
        public event EventHandler Selected;

        public EinsResultInfo.IResultInfo SelectedInfo { get; private set; }

        public ImageSource ThumbnailSource
        {
            get
            {
                return ThumbImage.Source;
            }
        }

        /// <summary>
        /// info must not be null; it is dereferenced at once.
        /// </summary>
        public SelectableThumbnail(EinsResultInfo.IResultInfo info)
        {
            InitializeComponent();

            SelectedInfo = info;
            // Without a thumbnail URL the image stays empty. A malformed URL throws from the Uri
            // constructor.
            if (!String.IsNullOrEmpty(info.ThumbnailUrl))
            {
                ThumbImage.Source = new BitmapImage(new Uri(info.ThumbnailUrl, UriKind.RelativeOrAbsolute));
            }
        }

        private void ThumbImage_Selected(object sender, RoutedEventArgs e)
        {
            ThumbCheck.IsChecked = !ThumbCheck.IsChecked.Value;
            // Raised after the toggle, so handlers see the new check state.
            Selected?.Invoke(this, EventArgs.Empty);
        }
    }
}
