/*
 * Shows a fixed-size confirmation dialog for the end of a live session, hosted in an EmptyDialog
 * that its only button closes.
 */
namespace TELVAREN.WPF.Controls.Dialogs
{
    using TELVAREN.Web.Flow.ApiModels;
    using TELVAREN.WPF.Controls;
    using log4net;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for KLiveSessionEndDlg.xaml
    /// </summary>
    public partial class KLiveSessionEndDlg : UserControl
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(KLiveSessionEndDlg));

        EmptyDialog ParentDialogHolder;

        /// <summary>
        /// initialize ui
        /// </summary>
        /// <param name="parent"></param>
        public KLiveSessionEndDlg(IEmptyDialog parent)
        {
            InitializeComponent();

            // parent must be an EmptyDialog: the cast result is used at once for sizing and later
            // by Confirmbtn_Click to close the host.
            ParentDialogHolder = parent as EmptyDialog;
            ParentDialogHolder.DialogWidth = 668d;
            ParentDialogHolder.DialogHeight = 375d;

            // Binds the XAML to this control's own members.
            this.DataContext = this;
        }

        /// <summary>
        /// closes the dialog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Confirmbtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ParentDialogHolder.Close();
        }
    }
}
