/*
 * Backs the sign-up screen. The Email field enables Continue when it passes the same pattern check
 * used for sign-in, and SignUpEmailCommand sends the address to the sign-up service. The outcome
 * reaches the hosting view model through WebSignUpUIEvent, carrying the response data on success
 * and null on failure, while WaitingEvent brackets the request.
 */
using TELVAREN.WPF.Controls.Composition;
using log4net;
using TELVAREN.Web.Flow;
using TELVAREN.Web.Flow.ViewModels;
using TELVAREN.Utils.IO;
using TELVAREN.QUATELOR.ScratchPad.Language;
using System;
using System.Text.RegularExpressions;
using System.Windows.Input;
using TELVAREN.Web.Flow.ApiModels;

namespace TELVAREN.QUATELOR.ScratchPad.LicenseControlLogic.ViewModel
{
    public class SignUpViewModel : ViewModelBase
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(SignUpViewModel));
        private bool _isContinueEnabled;
        private string _warningMsg;

        public SignUpViewModel()
        {

        }

        /// <summary>
        /// Starts empty, which fails the pattern, so Continue stays disabled until a valid address
        /// is typed.
        /// </summary>
        private string _email = string.Empty;
        public string Email
        {
            get { return _email; }
            set
            {
                _email = value;
               
                EnableContinueBtn();
                OnPropertyChanged("Email");
            }
        }

        public bool IsContinueEnabled
        {
            get { return _isContinueEnabled; }
            set
            {
                _isContinueEnabled = value;
                OnPropertyChanged("IsContinueEnabled");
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

        private void EnableContinueBtn()
        {
            // Unlike sign-in, editing the email does not clear an earlier warning.
            IsContinueEnabled = IsValidEmail(Email) ? true : false;
        }

        #region Commands

        public ICommand BackCommand
        {
            get { return new RelayCommand(SwitchToLogInUI); }
        }

        public ICommand SignUpEmailCommand
        {
            get { return new RelayCommand(PerformSignUp); }
        }

        public event EventHandler<bool> WaitingEvent;
        public event EventHandler LogInUIEvent;
        public event EventHandler<WelvitorSignUpRespModel> WebSignUpUIEvent;

        #endregion


        private void SwitchToLogInUI(object obj)
        {
            LogInUIEvent?.Invoke(this,null);
        }

        private bool IsValidEmail(string email)
        {
            try
            {
                // Same pattern as in LoginViewModel: at least two characters before the @, a
                // lowercase domain and a 2 to 5 letter ending. Null input ends in the catch and
                // yields false.
                var regex = new Regex(@"^[a-zA-Z0-9][-a-zA-Z0-9._]+@([-a-z0-9]+.)+[a-z]{2,5}$", RegexOptions.Compiled | RegexOptions.CultureInvariant);
                return regex.IsMatch(email);
            }
            catch
            {
                return false;
            }
        }

        private async void PerformSignUp(object obj)
        {
            // Without internet only the warning is set; no waiting state or sign-up event is
            // raised.
            if (!NetworkHelper.GetIsInternetAccessAvailable())
            {
                WarningMsg = LangSource.Get("NoInternet");
                return;
            }
            
            WaitingEvent?.Invoke(this, true);

            //switch to Auth
            WelvitorLoginViewModel.changeHttpClient(false);

            //signup
            var respBody = await WelvitorLoginViewModel.doUserSignUp(Email);
            if(respBody != null && respBody.IsSuccessStatusCode)
            {
 
                // The content is cast to WelvitorSignUpResponse, and its data model is passed on.
                WelvitorSignUpRespModel signupResponse =
                (respBody.Content as WelvitorSignUpResponse).data;

                WebSignUpUIEvent?.Invoke(this, signupResponse);
            }
            else
            {
                WarningMsg = LangSource.Get("UserError");
                // Listeners receive null here and can tell a failure from a response by that.
                WebSignUpUIEvent?.Invoke(this, null);
                WaitingEvent?.Invoke(this, false);
                
            }
            // Clears the waiting state after either outcome.
            WaitingEvent?.Invoke(this, false);
        }
    }
}
