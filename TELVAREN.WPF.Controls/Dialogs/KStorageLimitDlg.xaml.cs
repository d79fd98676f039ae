/*
 * Notice dialog that sizes its host EmptyDialog, binds to itself and offers one button, which
 * closes the host. It raises no events, so callers get no result from it.
 */
namespace TELVAREN.WPF.Controls.Dialogs
{
    using log4net;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for KStorageLimitDlg.xaml
    /// </summary>
    public partial class KStorageLimitDlg : UserControl
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(KStorageLimitDlg));

        private EmptyDialog ParentDialogHolder;

        public KStorageLimitDlg(IEmptyDialog parent)
        {
            InitializeComponent();
            ParentDialogHolder = (EmptyDialog)parent;
            ParentDialogHolder.DialogWidth = 668;
            ParentDialogHolder.DialogHeight = 375;
            this.DataContext = this;
        }

        private void Confirmbtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ParentDialogHolder.Close();
        }
    }
}
