/*
 * Lets the user pick an export format, then hands the choice to whoever subscribed to ExportEvt.
 * Each option button's Checked handler overwrites fileType, so the last option checked wins. If
 * none is checked, fileType keeps its default or any value set through the public setter. Export
 * raises ExportEvt with that type and the filename given to the constructor, then closes the
 * dialog. Cancel closes it without raising anything.
 */
using TELVAREN.Utils.IO;
using TELVAREN.WPF.Controls.Dialogs.EventArguments;
using System.Windows;
using System.Windows.Controls;

namespace TELVAREN.WPF.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for KExportPanel.xaml
    /// </summary>
    public partial class KExportPanel : UserControl
    {
        private EmptyDialog ParentDialogHolder = null;
        private string ExportFname;
        public FileTypes fileType { get; set; }

        public event FileTypeExportEventHandler ExportEvt = null;

        public KExportPanel(IEmptyDialog parent, Window root, string filename = "")
        {
            InitializeComponent();
            ParentDialogHolder = (EmptyDialog)parent;
            ParentDialogHolder.DialogWidth = 668;
            ParentDialogHolder.DialogHeight = 375;

            // The filename is passed through unchanged in the event arguments; an empty default
            // stays empty.
            ExportFname = filename;

            // With the dialog's own close control hidden, this panel's Export and Cancel buttons
            // are the ways to close it.
            ParentDialogHolder.ShowCloseControl = false;
        }

        private void PdfExportBtn_Checked(object sender, RoutedEventArgs e)
        {
            fileType = FileTypes.Pdf;
        }

        private void KwbExportBtn_Checked(object sender, RoutedEventArgs e)
        {
            fileType = FileTypes.Welvitor;
        }

        private void ExportBtn_Click(object sender, RoutedEventArgs e)
        {
            // Subscribers run before the dialog closes, so they still see it open.
            ExportEvt?.Invoke(this, new FileExportEventArgs(fileType, ExportFname));
            ParentDialogHolder.Close();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            ParentDialogHolder.Close();
        }

        private void EnbExportBtn_Checked(object sender, RoutedEventArgs e)
        {
            fileType = FileTypes.EnableEVO;
        }
    }
}
