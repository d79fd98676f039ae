/*
 * Asks for an external video-conference meeting link and password inside a host EmptyDialog sized
 * 668 by 375. The confirm button is enabled only while the link text is a well-formed absolute
 * URI. Confirm raises MeetingConfirmEvent with an OtherVCMeetingDetails holding both texts, and
 * cancel raises MeetingCancelledEvt. Each then closes the host and hides the on-screen keyboard.
 */
using log4net;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using TELVAREN.Utils.Helpers;

namespace TELVAREN.WPF.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for KOtherVCDlg.xaml
    /// </summary>
    public partial class KOtherVCDlg : UserControl
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(KOtherVCDlg));
        private EmptyDialog ParentDialogHolder;

        public event EventHandler<OtherVCMeetingDetails> MeetingConfirmEvent;
        public event EventHandler MeetingCancelledEvt;

        public KOtherVCDlg(IEmptyDialog parent)
        {
            InitializeComponent();
            ParentDialogHolder = (EmptyDialog)parent;
            ParentDialogHolder.DialogWidth = 668;
            ParentDialogHolder.DialogHeight = 375;
            DataContext = this;
        }

        private void meetingLinkText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Re-checked on every edit: a full address with a scheme enables confirm, while an
            // empty box or relative text such as meet/123 disables it.
            if(IsValidUrl(meetingLinkText.Text))
            {
                ConfirmBtn.IsEnabled = true;
            }else
            {
                ConfirmBtn.IsEnabled = false;
            }
        }

        private void meetingPasswdText_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        bool IsValidUrl(string url)
        {
            try
            {
                // Any exception from the check counts as an invalid link rather than escaping the
                // text-changed handler.
                return Uri.IsWellFormedUriString(url, UriKind.Absolute);
            }
            catch
            {
                return false;
            }
        }

        private void NormalButton_Click(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("Other VC dialog cancel clicked");            
            MeetingCancelledEvt?.Invoke(this, EventArgs.Empty);
            ParentDialogHolder.Close();
            TELVAREN.Utils.Helpers.WinGadgetsHelper.HideOnScreenKeyboard();
        }

        private void ConfirmBtn_Click(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("Other VC dialog confirm clicked");
            MeetingConfirmEvent?.Invoke(this, new OtherVCMeetingDetails
            {
                MeetingLink = meetingLinkText.Text,
                MeetingPasswd = meetingPasswdText.Text
            });
            ParentDialogHolder.Close();
            WinGadgetsHelper.HideOnScreenKeyboard();
        }
    }

    /// <summary>
    /// Carries the confirmed link and password as the MeetingConfirmEvent payload; the password may
    /// be empty because only the link is validated.
    /// </summary>
    [Serializable]
    public class OtherVCMeetingDetails
    {       
        public string MeetingLink { get; set; }
        public string MeetingPasswd { get; set; }
    }

}
