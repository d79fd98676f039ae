/*
 * Hosts the login flow by holding one child view model at a time in CurrViewModel. It starts with
 * a LoginViewModel and replaces it when the child asks for the activation, sign-up or login
 * screen. SubcribeToEvents wires the handlers that fit the child's type, and those handlers
 * re-raise the children's waiting, whiteboard, sign-up and QR events from this object, so the view
 * only listens here. Switching away from a LoginViewModel disposes it first.
 */
using TELVAREN.Web.Flow;
using TELVAREN.Web.Flow.ApiModels;
using TELVAREN.Web.Flow.ViewModels;
using TELVAREN.WPF.Controls.Composition;
using System;

namespace TELVAREN.QUATELOR.ScratchPad.LicenseControlLogic.ViewModel
{
    public class KCloudLoginViewModel : ViewModelBase, IDisposable
    {
        private ViewModelBase _currViewModel;
        public ViewModelBase CurrViewModel
        {
            get { return _currViewModel; }
            set
            {
                _currViewModel = value;
                OnPropertyChanged("CurrViewModel");
            }
        }

        public event EventHandler<bool> LoadingEvt;
        public event EventHandler QrLoginUIEvent;
        public event EventHandler<WelvitorLoginRespModel> WhiteBoardEvt;
        public event EventHandler<WelvitorSignUpRespModel> WebSignUpUIEvent;
        public event EventHandler<string> GenerateQRCodeEvt;

        public KCloudLoginViewModel()
        {
            Init();
        }

        private void Init()
        {
            CurrViewModel = new LoginViewModel();
            SubcribeToEvents(CurrViewModel);
        }

        private void SubcribeToEvents(ViewModelBase viewModel)
        {
            // Type tests pick which events to wire. For an ActivationViewModel the license check
            // runs only after its events are subscribed, because an already activated product
            // raises WhiteBoardEvent synchronously inside PerformLicenseCheck and would otherwise
            // go unheard. Callers always pass CurrViewModel, so the casts on the field act on the
            // same object.
            if (viewModel is LoginViewModel)
            {
                (_currViewModel as LoginViewModel).WaitingEvent += KCloudLoginViewModel_WaitingEvent;
                (_currViewModel as LoginViewModel).WhiteBoardEvent += KCloudLoginViewModel_WhiteBoardEvent;
                (_currViewModel as LoginViewModel).GenerateQRCodeEvt += KCloudLoginViewModel_GenerateQRCodeEvt;
                (_currViewModel as LoginViewModel).ActivaterUIEvent += KCloudLoginViewModel_ActivaterUIEvent;
                (_currViewModel as LoginViewModel).SignUpUIEvent += KCloudLoginViewModel_SignUpUIEvent;
                (_currViewModel as LoginViewModel).QrLoginUIEvent += KCloudLoginViewModel_QrLoginUIEvent;
            }
            else if (viewModel is ActivationViewModel)
            {
                (CurrViewModel as ActivationViewModel).LogInUIEvent += KCloudLoginViewModel_LogInUIEvent;
                (_currViewModel as ActivationViewModel).WhiteBoardEvent += KCloudLoginViewModel_WhiteBoardEvent;
                (_currViewModel as ActivationViewModel).WaitingEvent += KCloudLoginViewModel_WaitingEvent;
                (_currViewModel as ActivationViewModel).PerformLicenseCheck();
            }
            else if (viewModel is SignUpViewModel)
            {
                (CurrViewModel as SignUpViewModel).LogInUIEvent += KCloudLoginViewModel_LogInUIEvent;
                (CurrViewModel as SignUpViewModel).WebSignUpUIEvent += KCloudLoginViewModel_WebSignUpUIEvent;
                (_currViewModel as SignUpViewModel).WaitingEvent += KCloudLoginViewModel_WaitingEvent;
            }
        }

        private void KCloudLoginViewModel_GenerateQRCodeEvt(object sender, string e)
        {
            Console.WriteLine("KCloudLoginViewModel_GenerateQRCodeEvt");
            GenerateQRCodeEvt?.Invoke(this, e);
        }

        private void KCloudLoginViewModel_QrLoginUIEvent(object sender, EventArgs e)
        {
            Console.WriteLine("KCloudLoginViewModel_QrLoginUIEvent");
            QrLoginUIEvent?.Invoke(this, null);
        }

        /// <summary>
        /// Returning to login from activation or sign-up builds a fresh LoginViewModel, which
        /// starts a new QR code generation.
        /// </summary>
        private void KCloudLoginViewModel_LogInUIEvent(object sender, EventArgs e)
        {
            Init();
        }

        private void KCloudLoginViewModel_WebSignUpUIEvent(object sender, WelvitorSignUpRespModel e)
        {
            // The sign-up model may be null, since SignUpViewModel raises this event with null
            // when sign-up fails.
            WebSignUpUIEvent?.Invoke(this, e);
        }

        private void KCloudLoginViewModel_ActivaterUIEvent(object sender, EventArgs e)
        {
            (CurrViewModel as LoginViewModel).Dispose();
            // The login view model is disposed just above, which releases its QR handler before
            // the activation view model takes over.
            CurrViewModel = new ActivationViewModel();
            SubcribeToEvents(CurrViewModel);
        }

        private void KCloudLoginViewModel_SignUpUIEvent(object sender, EventArgs e)
        {
            (CurrViewModel as LoginViewModel).Dispose();
            CurrViewModel = new SignUpViewModel();
            SubcribeToEvents(CurrViewModel);
        }

        /// <summary>
        /// Both sign-in and activation end here. The model is the login response from
        /// LoginViewModel, or null from ActivationViewModel.
        /// </summary>
        private void KCloudLoginViewModel_WhiteBoardEvent(object sender, WelvitorLoginRespModel e)
        {
            WhiteBoardEvt?.Invoke(this, e);
        }

        private void KCloudLoginViewModel_WaitingEvent(object sender, bool e)
        {
            LoadingEvt.Invoke(this, e);
        }

        public void Dispose()
        {
            // Only a current LoginViewModel is disposed; any other child is left alone.
            if(_currViewModel is LoginViewModel)
            {
                (_currViewModel as LoginViewModel).Dispose();
            }
        }
    }
}
