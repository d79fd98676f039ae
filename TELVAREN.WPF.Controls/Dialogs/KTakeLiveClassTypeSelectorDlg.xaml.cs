namespace TELVAREN.WPF.Controls.Dialogs
{
    using TELVAREN.WPF.Controls;
    using log4net;
    using System;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for KTakeLiveClassTypeSelectorDlg.xaml
    /// </summary>
    public partial class KTakeLiveClassTypeSelectorDlg : UserControl
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(KTakeLiveClassTypeSelectorDlg));
        public event EventHandler<KTakeLiveType> LiveSelectedEvt;
        public event EventHandler LiveCancelledEvt;

        EmptyDialog ParentDialogHolder;

        private bool _IsLiveOnline;

        public bool IsLiveOnline { get => _IsLiveOnline; set => _IsLiveOnline = value; }

        /// <summary>
        /// Take Live
        /// </summary>
        public KTakeLiveType TakeLiveType
        {
            get
            {
                // IsChecked is a nullable bool, so Value throws if a button is left indeterminate.
                // The checks run in order, and anything not matched, including no button checked,
                // maps to LIVEBROADCAST_CONFERENCE.
                if (WelvitorLiveBtn.IsChecked.Value == true)
                    return KTakeLiveType.WELVITOR_CONFERENCE;
                else if (OtherVCBtn.IsChecked.Value == true)
                    return KTakeLiveType.OTHERVC_CONFERENCE;
                else return KTakeLiveType.LIVEBROADCAST_CONFERENCE;
            }
        }

        /// <summary>
        /// initialize ui
        /// </summary>
        /// <param name="parent"></param>
        public KTakeLiveClassTypeSelectorDlg(IEmptyDialog parent, bool _isLiveOnline)
        {
            // Set first because the default radio choice below depends on it.
            IsLiveOnline = _isLiveOnline;

            InitializeComponent();

            // The parent must be an EmptyDialog, or the cast yields null and the size lines throw.
            ParentDialogHolder = parent as EmptyDialog;
            ParentDialogHolder.DialogWidth = 668d;
            ParentDialogHolder.DialogHeight = 488d;

            // Online preselects the Welvitor option, otherwise live broadcast. OtherVC is never
            // preselected.
            if (IsLiveOnline)
                WelvitorLiveBtn.IsChecked = true;
            else LiveBroadcastBtn.IsChecked = true;

            this.DataContext = this;
        }
               
        /// <summary>
        /// cancles to live onlne window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The event args are null, so handlers must not read them. Listeners are told before
            // the dialog closes.
            if (LiveCancelledEvt != null)
                LiveCancelledEvt(this, null);

            ParentDialogHolder.Close();
        }
        /// <summary>
        /// raises the selected live type and closes the dialog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Confirmbtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Console.WriteLine("Confirmbtn_Click");

            // Raised while the dialog is still open, so handlers get the type read from the
            // current radio buttons. The dialog closes after every handler returns.
            if (LiveSelectedEvt != null)
                LiveSelectedEvt(this, this.TakeLiveType);
            ParentDialogHolder.Close();
        }
        /// <summary>
        /// checks live as
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WelvitorLiveBtn_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            Console.WriteLine("WelvitorLiveBtn_Checked");
        }
        /// <summary>
        /// checks live as
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OtherVCBtn_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            Console.WriteLine("OtherVCBtn_Checked");
        }
        /// <summary>
        /// checks live as
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LiveBroadcastBtn_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            Console.WriteLine("LiveBroadcastBtn_Checked");
        }
    }

}
