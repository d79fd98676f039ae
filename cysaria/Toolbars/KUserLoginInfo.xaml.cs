/*
 * Shows the signed-in user's name and photo from a login response and offers profile, log-out,
 * log-out-and-exit and help actions. UpdateUserDetails must run first, because the profile and
 * both log-out paths read LoginModel and its access token. Both log-out paths clear the shared
 * session values in the academy and flow view models, raise CloseUserInfoEvent with a flag telling
 * the host whether to exit, and set the login flag to false.
 */
using TELVAREN.QUATELOR.ScratchPad.ViewModels;
using TELVAREN.Web.Flow.ApiModels;
using TELVAREN.Web.Flow.ViewModels;
using TELVAREN.Utils;
using TELVAREN.Utils.IO;
using TELVAREN.WPF.Controls.Interfaces;
using log4net;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Net.Http;
using System.Windows.Media.Imaging;
using TELVAREN.QUATELOR.ScratchPad.Language;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars
{
    public partial class KUserLoginInfo : UserControl, ICanIgnoreTransform
    {
        /// <summary>
        /// Login flag, set by UpdateUserDetails and cleared by the log-out paths.
        /// </summary>
        bool _isLoggedIn;
        protected static readonly ILog log = LogManager.GetLogger(typeof(KUserLoginInfo));
        public event EventHandler<LogOutModel> CloseUserInfoEvent;
        public event EventHandler<LoadingModel> ShowOrHideLoadingEvent;
        public event EventHandler DesktopMode;

        public WelvitorLoginRespModel LoginModel { get; set; }

        public KUserLoginInfo()
        {
            InitializeComponent();
        }

        public Boolean IsLoggedIn
        {
            get { return _isLoggedIn; }
            set { _isLoggedIn = value;  }
        }

        public Boolean IsTransformAllowed
        {
            get { return false; }
            set { }
        }

        /// <summary>
        /// Logged in only when message equals "success" exactly, with case counting. The photo
        /// string is used as a relative or absolute URI; when it is empty the image is collapsed
        /// instead.
        /// </summary>
        public void UpdateUserDetails(WelvitorLoginRespModel loginRespModel)
        {
            LoginModel = loginRespModel;
            _isLoggedIn = LoginModel.message.Equals("success");
            userLastName.Text = loginRespModel.last_name;
            userFirstName.Text = loginRespModel.first_name;
            if (!string.IsNullOrEmpty(loginRespModel.user_photo))
            {
                userPic.Source = new BitmapImage(new Uri(loginRespModel.user_photo,UriKind.RelativeOrAbsolute));
                userPic.Visibility = Visibility.Visible;
            }
            else
            {
                userPic.Visibility = Visibility.Collapsed;
            }
        }

        void ShowKUserProfile(object sender, RoutedEventArgs e)
        {
            KUserProfileWindow kUserProfileWindow = new KUserProfileWindow();
            kUserProfileWindow.UpdateValues(LoginModel);
            kUserProfileWindow.ShowDialog();
        }

        /// <summary>
        /// The log-out window gets the access token; this control clears its own state only when
        /// that window raises UserLogOutEvent.
        /// </summary>
        void ShowLogOut(object sender, RoutedEventArgs e)
        {
            KUserLogOutWindow kUserLogOutWindow = new KUserLogOutWindow()
            {
                Access_Token = LoginModel.accessToken
            };
            kUserLogOutWindow.UserLogOutEvent += KUserLogOut_UserLogOutEvent;
            kUserLogOutWindow.ShowDialog();
        }

        /// <summary>
        /// Session values are cleared before the host is told, and IsLogoutAndExit false separates
        /// this from the exit path; sender is the log-out window.
        /// </summary>
        private void KUserLogOut_UserLogOutEvent(object sender, EventArgs e)
        {
            ClearSession();
            CloseUserInfoEvent(sender, new LogOutModel { IsLogoutAndExit = false });
            _isLoggedIn = false;
        }

        // the session values a log out leaves empty
        private static void ClearSession()
        {
            // Only element zero of each array is blanked.
            WelvitorAcademyViewModel.InstitutionWelvitorID[0] = string.Empty;
            WelvitorAcademyViewModel.UserWelvitorID[0] = string.Empty;
            WelvitorAcademyViewModel.ClassID[0] = string.Empty;
            WelvitorFlowViewModel.IsBoardOpened = false;
        }

        /// <summary>
        /// When offline it marks the user as logged out and returns before any loading overlay
        /// appears. Otherwise it shows loading, awaits the server log-out with the stored token,
        /// and clears the session only on a success status; on failure the user stays logged in.
        /// The overlay is hidden after either status outcome.
        /// </summary>
        private async void LogOutAndExitWelvitorTeach(object sender, RoutedEventArgs e)
        {
            if (!NetworkHelper.GetIsInternetAccessAvailable())
            {
                _isLoggedIn = false;
                MessageBox.Show(LangSource.Get("NoInternet"), LangSource.Get("NoInternetCaption"),
                    MessageBoxButton.OK);
                return;
            }
            ShowOrHideLoadingEvent(this,new LoadingModel { IsLoading = true });
            var response = await WelvitorLoginViewModel.logOutCurrentUser(LoginModel.accessToken);
            if (response.IsSuccessStatusCode)
            {
                ClearSession();
                CloseUserInfoEvent(sender, new LogOutModel { IsLogoutAndExit = true });
                _isLoggedIn = false;
            }
            else
            {
                MessageBox.Show(LangSource.Get("WebError"), LangSource.Get("ErrorCaption"),
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
            ShowOrHideLoadingEvent(this, new LoadingModel { IsLoading = false });
        }

        /// <summary>
        /// DesktopMode is raised before the help page opens in the system's default handler.
        /// </summary>
        private void HelpBtnClick(object sender, RoutedEventArgs e)
        {
            DesktopMode(this,null);
            Process.Start("https://desk.example/portal/helpdesk/kb/welvitor");
        }
    }
}
