/*
 * Starts or joins a conference session and reports either case through one ConferenceStarted
 * event. When starting, the first IPv4 address of the local host becomes the session ID and is
 * shown on screen. When joining, the ID is taken from a text box. Both paths give the user a
 * random five-digit UserID.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace TELVAREN.WPF.Controls.Dialogs
{
    public partial class ConferenceDialog : UserControl
    {
        public ConferenceDialog()
        {
            InitializeComponent();
        }

        public string SessionID;
        public int UserID;

        private void StartBtn_Click(object sender, RoutedEventArgs e)
        {
            Random r = new Random();
            // This local variable hides the SessionID field; the field is set only after the null
            // check below.
            string SessionID =
                Dns.GetHostEntry(Dns.GetHostName()).AddressList.Where(addr => addr.AddressFamily.ToString() == "InterNetwork").Select(addr => addr.ToString()).FirstOrDefault();
            if (SessionID == null)
            {
                // A host with no IPv4 address aborts the start silently, and the event is not
                // raised.
                return;
            }

            this.SessionID = SessionID;
            // Next has an exclusive upper bound, so IDs range from 10000 to 99998.
            this.UserID = r.Next(10000, 99999);

            this.SessionLabel.Text = SessionID.ToString();

            if (ConferenceStarted != null)
            {
                ConferenceStarted(this, EventArgs.Empty);
            }
        }

        public event EventHandler ConferenceStarted;

        private void JoinBtn_Click(object sender, RoutedEventArgs e)
        {
            Random r = new Random();
            UserID = r.Next(10000, 99999);

            // The typed text is used unchecked; an empty box still raises ConferenceStarted.
            SessionID = SessionIDBox.Text;

            if (ConferenceStarted != null)
            {
                ConferenceStarted(this, EventArgs.Empty);
            }
        }
    }
}
