/*
 * Confirmation window for signing out: Yes awaits the server logout with Access_Token, raises
 * UserLogOutEvent and closes, while No only closes.
 */
using System;
using System.Windows;
using TELVAREN.Web.Flow.ViewModels;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars
{
    /// <summary>
    /// Interaction logic for KUserLogOutWindow.xaml
    /// </summary>
    public partial class KUserLogOutWindow : Window
    {
        public string Access_Token { get; set; }

        public event EventHandler UserLogOutEvent;

        public KUserLogOutWindow()
        {
            InitializeComponent();
        }

        private async void YesBtn_Click(object sender, RoutedEventArgs e)
        {
            // Access_Token must be set before Yes is clicked, and UserLogOutEvent is raised only
            // after this call completes, with null event arguments.
            await WelvitorLoginViewModel.logOutCurrentUser(Access_Token);
            UserLogOutEvent?.Invoke(this, null);
            Close();
        }

        private void NoBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
