namespace TELVAREN.WPF.Controls.Dialogs
{
    using TELVAREN.Utils.IO;
    using TELVAREN.WPF.Controls;
    using log4net;
    using System;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for KSelectDocImportType.xaml
    /// </summary>
    public partial class KSelectDocImportType : UserControl
    {
        /// <summary>
        /// specific logger for debugging
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(typeof(KSelectDocImportType));
        /// <summary>
        /// Raised on either choice button. The dialog stays open afterwards, so a handler closes it
        /// through Close().
        /// </summary>
        public event EventHandler<DocImportType> DocImportTypeEvent;

        EmptyDialog ParentDialogHolder;

        /// <summary>
        /// initialize ui
        /// </summary>
        /// <param name="parent"></param>
        public KSelectDocImportType(IEmptyDialog parent)
        {
            InitializeComponent();

            // The parent must be an EmptyDialog, or the cast yields null and the size lines throw.
            ParentDialogHolder = parent as EmptyDialog;
            ParentDialogHolder.DialogWidth = 668d;
            ParentDialogHolder.DialogHeight = 375d;

            this.DataContext = this;
        }

        /// <summary>
        /// raises the plain import choice
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void JustImportBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // With no subscriber, a click does nothing and the dialog stays open.
            if (DocImportTypeEvent != null)
                DocImportTypeEvent.Invoke(this,DocImportType.Normal);
        }

        /// <summary>
        /// raises the import and expand choice
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImportnExpandbtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (DocImportTypeEvent != null)
                DocImportTypeEvent.Invoke(this, DocImportType.ImportnExpand);
        }

        /// <summary>
        /// The only way this control shuts its host; the choice buttons never close it themselves.
        /// </summary>
        public void Close()
        {
            ParentDialogHolder.Close();
        }
    }
}
