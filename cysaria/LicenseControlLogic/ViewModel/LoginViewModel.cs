/*
 * Backs the sign-in screen and offers two ways in: email and password sign-in, and QR code sign-in
 * run by a QrLoginHandler created in the constructor. Typing in either field re-checks whether
 * Sign In is enabled. PerformSignIn calls the login service, stores the returned tokens and ids in
 * WelvitorAcademyViewModel and raises WhiteBoardEvent, the same event a QR login response raises.
 * The other commands only raise events so the hosting view model can switch screens, except
 * ForgotPwdCommand, which opens a link and ends the process. Dispose releases the QR handler.
 */
using log4net;
using TELVAREN.Utils.IO;
using TELVAREN.Web.Flow;
using TELVAREN.Web.Flow.ApiUtils;
using TELVAREN.Web.Flow.ViewModels;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.QUATELOR.ScratchPad.EventManager;
using TELVAREN.QUATELOR.ScratchPad.Language;
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using TELVAREN.Web.Flow.ApiModels;

namespace TELVAREN.QUATELOR.ScratchPad.LicenseControlLogic.ViewModel
{
    public class LoginViewModel : ViewModelBase, IDisposable
    {
        private string _userName;
        private string _userPwd;
        private bool _isSigninEnabled;
        private string _warningMsg;
        private QrLoginHandler qrLoginHandler;
        
        public LoginViewModel()
        {
            IsSigninEnabled = false;
            qrLoginHandler = new QrLoginHandler();
            qrLoginHandler.GenerateQRCodeEvt += QrLoginHandler_GenerateQRCodeEvt; 
            qrLoginHandler.WelvitorLoginResponseEvt += QrLoginHandler_WelvitorLoginResponseEvt;

            // Selects the HTTP client with false before QR generation starts; PerformSignIn makes
            // the same call before each request.
            WelvitorLoginViewModel.changeHttpClient(false);

            // QR generation starts half a second later on a thread-pool continuation, not on the
            // UI thread, so the constructor returns at once.
            Task.Delay(500).ContinueWith(t => qrLoginHandler.StartQrCodeGeneration());         
        }

        private void QrLoginHandler_WelvitorLoginResponseEvt(object sender, WelvitorLoginRespModel loginResponse)
        {
            WhiteBoardEvent?.Invoke(this, loginResponse);
        }

        private void QrLoginHandler_GenerateQRCodeEvt(object sender, string e)
        {
            GenerateQRCodeEvt?.Invoke(this, e);
        }

        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                EnableSignInBtn();
                OnPropertyChanged("UserName");
            }
        }

        public string UserPwd
        {
            get { return _userPwd; }
            set
            {
                _userPwd = value;
                EnableSignInBtn();
                OnPropertyChanged("UserPwd");
            }
        }

        public bool IsSigninEnabled
        {
            get { return _isSigninEnabled; }
            set
            {
                _isSigninEnabled = value;
                OnPropertyChanged("IsSigninEnabled");
            }
        }

        public string WarningMsg
        {
            get { return _warningMsg; }
            set
            {
                _warningMsg = value;
                OnPropertyChanged("WarningMsg");
            }
        }

        #region Commands

        public ICommand SignInCommand
        {
            get { return new RelayCommand(PerformSignIn); }
        }

        public ICommand ForgotPwdCommand
        {
            get { return new RelayCommand(OpenLinkAndExit); }
        }

        public ICommand SignUpCommand
        {
            get { return new RelayCommand(SwitchToSignUpUI); }
        }

        public ICommand ActivaterUICommand
        {
            get { return new RelayCommand(SwitchToActivaterUI); }
        }

        public ICommand QrLoginCommand
        {
            get { return new RelayCommand(StartQrLoginUI); }
        }

        public event EventHandler<bool> WaitingEvent;
        public event EventHandler<WelvitorLoginRespModel> WhiteBoardEvent;
        public event EventHandler<string> GenerateQRCodeEvt;
        public event EventHandler ActivaterUIEvent;
        public event EventHandler SignUpUIEvent;
        public event EventHandler QrLoginUIEvent;

        #endregion

        private void EnableSignInBtn()
        {
            WarningMsg = string.Empty;
            // Clears any warning, then enables Sign In only for an email that passes IsValidEmail
            // and a non-empty password.
            IsSigninEnabled = (IsValidEmail(UserName) && UserPwd != null && UserPwd.Length > 0) ? true : false;
        }

        private bool IsValidEmail(string email)
        {
            try
            {
                var regex = new Regex(@"^[a-zA-Z0-9][-a-zA-Z0-9._]+@([-a-z0-9]+.)+[a-z]{2,5}$", RegexOptions.Compiled | RegexOptions.CultureInvariant);
                return regex.IsMatch(email);
            }
            catch
            {
                return false;
            }
        }

        private async void PerformSignIn(object obj)
        {
            WarningMsg = string.Empty;
            // Without internet only the warning is shown; no waiting state is raised.
            if (!NetworkHelper.GetIsInternetAccessAvailable())
            {
                WarningMsg = LangSource.Get("NoInternet");
                return;
            }

            WaitingEvent?.Invoke(this, true);

            //switch to auth
            WelvitorLoginViewModel.changeHttpClient(false);           

            //submit request to login
            ExtendedAPIResponse respBody = await WelvitorLoginViewModel.validateUserLogin(UserName, UserPwd, "instructor");

            // On success the content is cast to WelvitorLoginResponse, and its publics model
            // supplies the tokens. The role "instructor" is sent with every sign-in.
            if (respBody != null && respBody.IsSuccessStatusCode)
            {
                WelvitorLoginRespModel loginResponse = 
                    (respBody.Content as WelvitorLoginResponse).publics;

                WelvitorAcademyViewModel.AccessToken = loginResponse.accessToken;
                WelvitorAcademyViewModel.NotificationToken = loginResponse.notificationToken;

                // The ids and the first name go into slot 0 of the static arrays on
                // WelvitorAcademyViewModel, overwriting any earlier sign-in.
                WelvitorAcademyViewModel.InstitutionWelvitorID[0] = loginResponse.instituteWelvitorId;
                WelvitorAcademyViewModel.UserWelvitorID[0] = loginResponse.welvitor_id;
                WelvitorAcademyViewModel.UserName[0] = loginResponse.first_name;

                WhiteBoardEvent?.Invoke(this, loginResponse);
         
            }
            else
            {
                WarningMsg = LangSource.Get("UserError");
                WaitingEvent?.Invoke(this, false);
                
            }
            // Clears the waiting state on both paths once the request has finished.
            WaitingEvent?.Invoke(this, false);
        }

        /// <summary>
        /// The command parameter is taken as the address to open. The application then exits with
        /// code 0, so nothing after this call runs.
        /// </summary>
        private void OpenLinkAndExit(object url)
        {
            Process.Start(url.ToString());
            Environment.Exit(0);
        }

        private void SwitchToActivaterUI(object obj)
        {
            ActivaterUIEvent?.Invoke(this, null);
        }

        private void SwitchToSignUpUI(object obj)
        {
            SignUpUIEvent?.Invoke(this, null);
        }

        private void StartQrLoginUI(object obj)
        {
            QrLoginUIEvent?.Invoke(this, null);
        }

        /// <summary>
        /// Nulls the handler after disposing it, so a second call does nothing.
        /// </summary>
        public void Dispose()
        {
            if(qrLoginHandler != null)
            {
                qrLoginHandler.Dispose();
                qrLoginHandler = null;
            }
        }
    }
}
