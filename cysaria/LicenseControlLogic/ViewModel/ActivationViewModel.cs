/*
 * Backs the license activation screen. The organisation name and activation code typed by the user
 * decide whether the Activate button is enabled, and the Activate command runs the activation on a
 * background worker. PerformLicenseCheck is called by the hosting view model after it has
 * subscribed; it either reports an already activated product through WhiteBoardEvent at once, or
 * works out the trial status and whether the Skip button is offered. WaitingEvent brackets the
 * background activation with true and false, and WhiteBoardEvent, always raised with a null model
 * here, signals that the user may go on.
 */
using System;
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Input;
using TELVAREN.License.Activater.Activation;
using TELVAREN.QUATELOR.ScratchPad.Language;
using Microsoft.Win32;
using log4net;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.Web.Flow.ApiModels;

namespace TELVAREN.QUATELOR.ScratchPad.LicenseControlLogic.ViewModel
{
    public class ActivationViewModel : ViewModelBase
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(ActivationViewModel));
        private string _organisationName;
        private string _activationCode;
        private bool _isActivateEnabled;
        private bool _isSkipEnabled;
        private string _daysLeft;
        private string _activationInfo;
        private bool _isActivated;
        private object _regex;
        private bool _isBackButton;

        public ActivationViewModel()
        {
            IsActivateEnabled = false;
        }

        public bool IsBackButton
        {
            get { return _isBackButton; }
            set
            {
                _isBackButton = value;
                OnPropertyChanged("IsBackButton");
            }
        }

        public string OrganisationName
        {
            get { return _organisationName; }
            set
            {
                _organisationName = value;
                EnableActivateBtn();
                OnPropertyChanged("OrganisationName");
            }
        }

        public string ActivationCode
        {
            get { return _activationCode; }
            set
            {
                // The code is stored upper-cased, so a code typed in lower case is shown and sent
                // in upper case.
                _activationCode = value.ToString().ToUpper();
                EnableActivateBtn();
                OnPropertyChanged("ActivationCode");
            }
        }

        public bool IsActivateEnabled
        {
            get { return _isActivateEnabled; }
            set
            {
                _isActivateEnabled = value;
                OnPropertyChanged("IsActivateEnabled");
            }
        }

        public bool IsSkipEnabled
        {
            get { return _isSkipEnabled; }
            set
            {
                _isSkipEnabled = value;
                OnPropertyChanged("IsSkipEnabled");
            }
        }

        public string DaysLeft
        {
            get { return _daysLeft; }
            set
            {
                _daysLeft = value;
                OnPropertyChanged("DaysLeft");
            }
        }

        public string ActivationInfo
        {
            get { return _activationInfo; }
            set
            {
                _activationInfo = value;
                OnPropertyChanged("ActivationInfo");
            }
        }

        public bool IsActivated
        {
            get { return _isActivated; }
            set
            {
                _isActivated = value;
                OnPropertyChanged("IsActivated");
            }
        }

        #region Commands

        /// <summary>
        /// Each command getter builds a new RelayCommand; the bound control keeps whichever
        /// instance it read.
        /// </summary>
        public ICommand ActivaterUICommand
        {
            get { return new RelayCommand(SwitchToLogInUI); }
        }

        public ICommand ActivationCommand
        {
            get { return new RelayCommand(InitActivation); }
        }

        public ICommand SkipCommand
        {
            get { return new RelayCommand(SkipToCysaRia); }
        }

        public event EventHandler<WelvitorLoginRespModel> WhiteBoardEvent;
        public event EventHandler<bool> WaitingEvent;
        public event EventHandler LogInUIEvent;

        #endregion

        private void SkipToCysaRia(object obj)
        {
            WhiteBoardEvent?.Invoke(this, null);

        }

        private void InitActivation(object obj)
        {
            PerformActivation();
        }


        private void SwitchToLogInUI(object obj)
        {
            LogInUIEvent?.Invoke(this, null);
        }

        private void EnableActivateBtn()
        {
            ActivationInfo = string.Empty;
            // Clears any earlier result message, then enables Activate only for a name of at least
            // 4 characters and a code of at least 19. For example, a 19-character code with the
            // name "ACM" stays disabled until a fourth letter is typed.
            IsActivateEnabled = (!string.IsNullOrEmpty(OrganisationName) && OrganisationName.Length > 3) && (!string.IsNullOrEmpty(ActivationCode) && ActivationCode.Length > 18) ? true : false;
        }

        #region Activation

        public void PerformLicenseCheck()
        {
            // The trial length is fixed at 30 days and passed to Trial.IsExpired, which reports
            // the days left through daysRemaining.
            int TRIALDAYS = 30;
            int daysRemaining = TRIALDAYS;

            if (!Activation.IsProductActivated)
            {
                try
                {
                    if (Trial.IsTrial())
                    {
                        bool isExpired = Trial.IsExpired(TRIALDAYS, out daysRemaining);
                        Console.WriteLine(daysRemaining);
                        DaysLeft = "Try for free" + " ( " + daysRemaining + " days )";
                        // Skip is offered only while at least one trial day remains. With 0 days
                        // the text is still shown, but the user must activate.
                        IsSkipEnabled = daysRemaining > 0;

                        log.Info("License:" + DaysLeft);
                    }
                    else
                    {
                        daysRemaining = 0;
                        IsSkipEnabled = false;
                        log.Info("License:Trial expired");
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while reading trial state disables Skip, so the user must
                    // activate before going on.
                    daysRemaining = 0;
                    IsSkipEnabled = false;
                    log.Error("License:System clock corrupt");
                    log.Error(ex.Message);
                    log.Error(ex.StackTrace);
                }
            }
            else
            {
                WhiteBoardEvent?.Invoke(this, null);
                log.Info("License:Activation has been done");
            }
        }

        private void PerformActivation()
        {
           
                 // The organisation name fills both the organisation and the user name of the
                 // contact sent with the code.
                 Contact contact = new Contact();
                 contact.Orga = OrganisationName;
                 contact.Username = OrganisationName;
                 // This check is looser than the button rule in EnableActivateBtn. When it fails
                 // nothing happens: no waiting state and no result message are raised.
                 if (OrganisationName.Length > 3 && ActivationCode.Length > 3)
                 {
                        BackgroundWorker bw = new BackgroundWorker();
                        bw.DoWork += delegate (object sender, DoWorkEventArgs e) 
                        {
                            
                            try
                            {
                                // Runs on a worker thread after a short pause. A false result is
                                // reported as a wrong code, while any exception, not only a
                                // network one, is reported as missing internet.
                                System.Threading.Thread.Sleep(300);
                                if (Activation.Activate(ActivationCode, contact, "undefined", null))
                                {
                                    ActivationInfo = "Activation successful!!!";
                                    IsActivated = true;
                                    log.Info("License:Activation successful!!!");
                                }
                                else
                                {
                                    ActivationInfo = LangSource.Get("CodeError");
                                    log.Info("License:" + ActivationInfo);
                                }
                            }
                            catch
                            {
                                ActivationInfo = LangSource.Get("NoInternet");
                                log.Info("License:" + ActivationInfo);
                            }
                        };

                        // When the worker was started from the UI thread, this handler runs back
                        // on that thread after DoWork has finished. Hiding the waiting state and
                        // raising WhiteBoardEvent therefore happen on the UI thread.
                        bw.RunWorkerCompleted += delegate (object c, RunWorkerCompletedEventArgs d)
                        {
                            WaitingEvent?.Invoke(this, false);

                            if (IsActivated)
                            {
                                WhiteBoardEvent?.Invoke(this, null);
                            }
                        };

                        bw.RunWorkerAsync();
                        // Raised after the worker starts. When started on the UI thread, the
                        // completion handler cannot run before this line, so listeners see true
                        // before false.
                        WaitingEvent?.Invoke(this, true);
                    }
          
        }

        #endregion
    }
}
