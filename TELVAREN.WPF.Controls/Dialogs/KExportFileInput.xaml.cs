/*
 * Dialog that collects a lesson plan file name and hands it to subscribers. Export and Share both
 * log a tracking event, reject an empty name with a message box and pass the name in
 * ExportFilenameEventArgs. Export leaves the dialog open, while Share raises ShareFileEvt and then
 * closes the host.
 */
namespace TELVAREN.WPF.Controls.Dialogs
{
    using System.Windows;
    using System.Windows.Controls;
    using TELVAREN.WPF.Controls.Dialogs.EventArguments;

    /// <summary>
    /// Interaction logic for KExportFileInput.xaml
    /// </summary>
    public partial class KExportFileInput : UserControl
    {
        private EmptyDialog ParentDialogHolder;

        public event ExportFilenameEventHandler ExportFilenameEvt;

        /// <summary>
        /// This will share the exported file
        /// </summary>
        public event ExportFilenameEventHandler ShareFileEvt;

        /// <summary>
        /// Reads and writes the text box directly with no backing field, so a caller can prefill a
        /// name and always reads what the user typed.
        /// </summary>
        public string ExportFilename
        {
            set
            {
                ExportLessonFileNameText.Text = value;
            }
            get
            {
                return ExportLessonFileNameText.Text;
            }
        }

        public KExportFileInput(IEmptyDialog parent, Window root)
        {
            InitializeComponent();
            ParentDialogHolder = (EmptyDialog)parent;
            ParentDialogHolder.DialogWidth = 668;
            ParentDialogHolder.DialogHeight = 375;
        }

        private void ExportBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            MixPanelTracking.Track("Export Lesson Plan Clicked");
            // Tracking runs before this check, so a rejected click is still counted; only null or
            // empty is rejected, and a name of spaces passes.
            if (string.IsNullOrEmpty(ExportLessonFileNameText.Text))
            {
                MessageBox.Show("Please input valid Lesson Plan name", "Save lesson Plan", MessageBoxButton.OK);
                return;
            }

            if (ExportFilenameEvt != null)
            {
                ExportFilenameEvt(this, new ExportFilenameEventArgs(ExportLessonFileNameText.Text));
            }
        }

        private void ShareBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            MixPanelTracking.Track("Share Lesson Plan Clicked");
            if (string.IsNullOrEmpty(ExportLessonFileNameText.Text))
            {
                MessageBox.Show("Please input valid Lesson Plan name", "Save lesson Plan", MessageBoxButton.OK);
                return;
            }

            if (ShareFileEvt != null)
            {
                ShareFileEvt(this, new ExportFilenameEventArgs(ExportLessonFileNameText.Text));
            }

            // Closing here, and not in ExportBtn_Click, is the only difference in how the two
            // buttons end.
            ParentDialogHolder.Close();
        }
    }
}
