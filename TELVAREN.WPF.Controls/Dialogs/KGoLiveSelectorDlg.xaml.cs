/*
 * Dialog for choosing between virtual and audio tutoring before going live. The two toggle buttons
 * act as a pair: checking either one unchecks the other and enables Confirm. Confirm raises
 * LiveSelectedEvt with the chosen KGoLiveType and Cancel raises LiveCancelledEvt, each only when
 * subscribed, and both then close the host.
 */
namespace TELVAREN.WPF.Controls.Dialogs
{
    using log4net;
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for KGoLiveSelectorDlg.xaml
    /// </summary>
    public partial class KGoLiveSelectorDlg : UserControl
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(KGoLiveSelectorDlg));

        private EmptyDialog ParentDialogHolder;

        public event EventHandler<KGoLiveType> LiveSelectedEvt;
        public event EventHandler LiveCancelledEvt;

        public KGoLiveSelectorDlg(IEmptyDialog parent)
        {
            InitializeComponent();
            ParentDialogHolder = (EmptyDialog)parent;
            ParentDialogHolder.DialogWidth = 668;
            ParentDialogHolder.DialogHeight = 398;

            this.DataContext = this;
        }

        private void CancelBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (LiveCancelledEvt != null)
            {
                // Passes null as the EventArgs, so handlers must not rely on e.
                LiveCancelledEvt(this, null);
            }

            ParentDialogHolder.Close();
        }

        private void Confirmbtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Console.WriteLine("Confirmbtn_Click");
            if (LiveSelectedEvt != null)
            {
                // Anything other than the virtual button being checked maps to audio tutoring.
                LiveSelectedEvt(
                    this,
                    VirtualTutoringBtn.IsChecked.Value == true
                    ? KGoLiveType.GO_LIVE_VIRTUAL_TUTORING
                    : KGoLiveType.GO_LIVE_AUDIO_TUTORING);
            }

            ParentDialogHolder.Close();
        }

        private void VirtualTutoringBtn_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            Console.WriteLine("VirtualTutoringBtn_Checked");
            // Clearing the other button raises its Unchecked event, not Checked, so these two
            // handlers don't trigger each other.
            AudioTutoringBtn.IsChecked = false;
            ConfirmBtn.IsEnabled = true;
        }

        private void AudioTutoringBtn_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            Console.WriteLine("AudioTutoringBtn_Checked");
            VirtualTutoringBtn.IsChecked = false;
            ConfirmBtn.IsEnabled = true;
        }
    }
}
