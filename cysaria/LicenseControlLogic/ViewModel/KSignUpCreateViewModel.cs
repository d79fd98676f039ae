/*
 * Holds the address shown by the sign-up web view and raises BackEvt when the user asks to leave
 * it.
 */
using System;
using System.Configuration;
using log4net;
using System.Windows.Input;
using System.Windows;
using TELVAREN.WPF.Controls.Composition;

namespace TELVAREN.QUATELOR.ScratchPad.LicenseControlLogic.ViewModel
{
    public class KSignUpCreateViewModel : ViewModelBase
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(KSignUpCreateViewModel));
        public event EventHandler BackEvt;
        private string signUpUrl = "https://portal.example";
        public string SignUpUrl
        {
            get { return signUpUrl; }
            set
            {
                signUpUrl = value;
                OnPropertyChanged("SignUpUrl");
            }
        }

        public KSignUpCreateViewModel(string url)
        {
            string urlType = ConfigurationManager.AppSettings.Get("UrlType");
            // Every occurrence of "signup" in the given address becomes "signup-webview", matched
            // case-sensitively. A null url throws here.
            url = url.Replace("signup", "signup-webview");
            SignUpUrl = url; 
        }

        public ICommand BackCommand
        {
            // A new RelayCommand is built on every read.
            get { return new RelayCommand(OnBackCmd); }
        }
        
        private void OnBackCmd(object obj)
        {
            
            // BackEvt is raised with null event args.
            Console.WriteLine("On Back command KSignUpCreate");
            BackEvt?.Invoke(this, null);
        }
        

    }
}
