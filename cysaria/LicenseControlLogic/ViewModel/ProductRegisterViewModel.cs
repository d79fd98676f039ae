/*
 * View model for product registration. Each setter on the seven user fields recomputes whether the
 * register button is enabled and clears the warning. There are two asynchronous server paths:
 * ValidateProductSerialNo checks whether a serial is already registered for this machine's
 * hardware id, and PerformProductRegister submits the full form. Both stop with a localized
 * warning when offline. Both bracket the server call with WaitingEvent true and false, save the
 * serial and user name to the registry on success, and report the outcome through
 * ProductRegisteredEvent. The view calls ValidateProductSerialNo directly, while the register
 * button reaches PerformProductRegister through ProductRegisterCommand.
 */
using TELVAREN.WPF.Controls.Composition;
using System;
using System.Windows.Input;
using TELVAREN.Web.Flow.ViewModels;
using TELVAREN.Web.Flow.ApiModels;
using TELVAREN.Utils.Helpers;
using TELVAREN.QUATELOR.ScratchPad.Language;
using TELVAREN.Utils.IO;
using TELVAREN.Utils;
using System.Text.RegularExpressions;

namespace TELVAREN.QUATELOR.ScratchPad.LicenseControlLogic.ViewModel
{
    public enum WINDOW_TYPE
    {
        /// <summary>
        /// PRODUCT_REGISTER is pinned to 0, so PRODUCT_LICENSE is 1.
        /// </summary>
        PRODUCT_REGISTER=0,
        PRODUCT_LICENSE,
    }


    /// <summary>
    /// Payload of ProductRegisteredEvent. showMessageOnFail is true only when a full registration
    /// request gets a non-success status; a failed serial check sends false.
    /// </summary>
    public class SerialRespModel
    {
        public bool isRegistered { get; set; }
        public bool showMessageOnFail { get; set; }
    }

    public class ProductRegisterViewModel : ViewModelBase, IDisposable
    {
        #region Fields

        string _productSerialNo;
        string _userName;
        string _userEmail;
        string _userPhoneNo;
        string _userCity;
        string _userState;
        string _userCountry;

        /// <summary>
        /// Recomputed by EnableProductRegisterBtn each time any of the seven input fields is set.
        /// </summary>
        bool _isProductRegisterEnabled;
        /// <summary>
        /// Written by ValidateProductSerialNo as the inverse of the server's "is registered"
        /// answer.
        /// </summary>
        bool _isProductSerialValidated;

        /// <summary>
        /// Cleared at the start of every field edit, validation and registration. It is filled with
        /// the localized "NoInternet" text when no connection is found.
        /// </summary>
        string _warningMsg;

        #endregion

        #region Property

        public string ProductSerialNo
        {
            get
            {
                return _productSerialNo;
            }
            set
            {
                _productSerialNo = value;
                // Every field setter follows the same order: re-evaluate the button, which also
                // clears WarningMsg, then raise the change for the field itself.
                EnableProductRegisterBtn();
                OnPropertyChanged("ProductSerialNo");
            }
        }

        public string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                _userName = value;
                EnableProductRegisterBtn();
                OnPropertyChanged("UserName");
            }
        }

        public string UserEmail
        {
            get
            {
                return _userEmail;
            }
            set
            {
                _userEmail = value;
                EnableProductRegisterBtn();
                OnPropertyChanged("UserEmail");
            }
        }

        public string UserPhoneNo
        {
            get
            {
                return _userPhoneNo;
            }
            set
            {
                _userPhoneNo = value;
                EnableProductRegisterBtn();
                OnPropertyChanged("UserPhoneNo");
            }
        }

        public string UserCity
        {
            get
            {
                return _userCity;
            }
            set
            {
                _userCity = value;
                EnableProductRegisterBtn();
                OnPropertyChanged("UserCity");
            }
        }

        public string UserState
        {
            get
            {
                return _userState;
            }
            set
            {
                _userState = value;
                EnableProductRegisterBtn();
                OnPropertyChanged("UserState");
            }
        }

        public string UserCountry
        {
            get
            {
                return _userCountry;
            }
            set
            {
                _userCountry = value;
                EnableProductRegisterBtn();
                OnPropertyChanged("UserCountry");
            }
        }

        public bool IsProductRegisterBtnEnabled
        {
            get
            {
                return _isProductRegisterEnabled;
            }
            set
            {
                _isProductRegisterEnabled = value;
                OnPropertyChanged("IsProductRegisterBtnEnabled");
            }
        }

        public bool IsProductSerialValidated
        {
            get
            {
                return _isProductSerialValidated;
            }
            set
            {
                _isProductSerialValidated = value;
                OnPropertyChanged("IsProductSerialValidated");
            }
        }

        public string WarningMsg
        {
            get
            {
                return _warningMsg;
            }
            set
            {
                _warningMsg = value;
                OnPropertyChanged("WarningMsg");
            }
        }

        public ICommand ProductRegisterCommand
        {
            get
            {
                // A new RelayCommand wrapping PerformProductRegister is built on every read of
                // this property.
                return new RelayCommand(PerformProductRegister);
            }
        }
        #endregion
               

        #region Events

        /// <summary>
        /// Raised with true just before a server call and with false after it finishes. It is not
        /// raised when the offline check returns early.
        /// </summary>
        public event EventHandler<bool> WaitingEvent;
        /// <summary>
        /// Raised at most once per validation or registration attempt; subscribers read the outcome
        /// from SerialRespModel.
        /// </summary>
        public event EventHandler<SerialRespModel> ProductRegisteredEvent;

        #endregion

        #region Constructor

        public ProductRegisterViewModel() : base()
        {
            // The button starts disabled because every field starts null and the email check
            // rejects null.
            this.IsProductRegisterBtnEnabled = false;
        }
        #endregion

        #region Methods
        

        /// <summary>
        /// Declared async void, so the view cannot await it; results reach the UI only through the
        /// events and properties set below.
        /// </summary>
        internal async void ValidateProductSerialNo()
        {
            Console.WriteLine("ValidateProductSerialNo");

            WarningMsg = string.Empty;

            // When offline, the method returns before WaitingEvent is raised, so no busy indicator
            // is shown for this case.
            if (NetworkHelper.GetIsInternetAccessAvailable() == false)
            {
                WarningMsg = LangSource.Get("NoInternet");
                return;
            }

            WaitingEvent?.Invoke(this, true);

            // The machine's hardware id is sent with the serial so the server judges registration
            // for this particular device.
            string hardwareId = UUIDHelper.GetUniqueId();

            // The serial is captured before the await, so the request carries the value present
            // when validation started.
            string pSerialNo = ProductSerialNo;
            bool result = await new TutorPlusRegisterViewModel().IsProductRegistered(new IsProductRegisteredReqBody() { productSerial = pSerialNo, hardwareId = hardwareId });
            if (result)
            {
                // The serial and user name are persisted before subscribers are notified, so a
                // handler reacting to success can read them back from the registry.
                RegistryHelper.SaveProductSerialNo(ProductSerialNo);
                RegistryHelper.SaveOrgName(UserName);
                ProductRegisteredEvent?.Invoke(this, new SerialRespModel() { isRegistered = true, showMessageOnFail = false });
            }
            else
            {
                ProductRegisteredEvent?.Invoke(this, new SerialRespModel() { isRegistered = false, showMessageOnFail = false});
            }

            // Example: the server answers false (not registered), which sets
            // IsProductSerialValidated to true; an answer of true sets it to false.
            IsProductSerialValidated = !result;

            WaitingEvent?.Invoke(this, false);
        }

        void EnableProductRegisterBtn()
        {
            WarningMsg = string.Empty;
            if (IsValidEmail(UserEmail) &&
                !string.IsNullOrEmpty(ProductSerialNo) &&
                !string.IsNullOrEmpty(UserName) &&
                !string.IsNullOrEmpty(UserPhoneNo) &&
                !string.IsNullOrEmpty(UserCity) &&
                !string.IsNullOrEmpty(UserState) &&
                !string.IsNullOrEmpty(UserCountry))
            {
                IsProductRegisterBtnEnabled = true;
            }
            else
            {
                IsProductRegisterBtnEnabled = false;
            }
        }

        bool IsValidEmail(string email)
        {
            try
            {
                var re = new Regex(@"^[a-zA-Z0-9][-a-zA-Z0-9._]+@([-a-z0-9]+.)+[a-z]{2,5}$", RegexOptions.Compiled | RegexOptions.CultureInvariant);
                return re.IsMatch(email);
            }
            catch
            {
                // IsMatch throws on a null string, so this catch turns an unset email into false
                // rather than an exception.
                return false;
            }
        }

        /// <summary>
        /// The command parameter is ignored; every value in the request comes from the bound
        /// properties.
        /// </summary>
        async void PerformProductRegister(object obj)
        {
            WarningMsg = string.Empty;
            if (NetworkHelper.GetIsInternetAccessAvailable() == false)
            {
                WarningMsg = LangSource.Get("NoInternet");
                return;
            }

            WaitingEvent?.Invoke(this, true);
            string hardwareId = UUIDHelper.GetUniqueId();

            // Company is always sent as an empty string; the other fields come straight from the
            // form.
            ProductRegisterRequestBody data = new ProductRegisterRequestBody()
            {
                productSerial = ProductSerialNo,
                hardwareId = hardwareId,
                name = UserName,
                company = "",
                emailId = UserEmail,
                phoneNumber = UserPhoneNo,
                city = UserCity,
                state = UserState,
                country = UserCountry
            };

            var licenseProvider = new TutorPlusRegisterViewModel();
            var res = await licenseProvider.registerProduct(data);
            // A non-success status raises the failure event with showMessageOnFail set to true, so
            // subscribers can tell the user.
            if (res.IsSuccessStatusCode)
            {
                // A success status counts only when the content is a TPProductRegisterRespModel.
                // Otherwise nothing is saved and no ProductRegisteredEvent is raised, though
                // WaitingEvent(false) still follows.
                if (res.Content is TPProductRegisterRespModel)
                {
                    RegistryHelper.SaveProductSerialNo(ProductSerialNo);
                    RegistryHelper.SaveOrgName(UserName);
                    ProductRegisteredEvent?.Invoke(this, new SerialRespModel() { isRegistered = true, showMessageOnFail = false });
                }
            }
            else
            {
                ProductRegisteredEvent?.Invoke(this, new SerialRespModel() { isRegistered = false, showMessageOnFail = true});
            }
            WaitingEvent?.Invoke(this, false);
        }
        
      
        #endregion

        #region IDisposable

        /// <summary>
        /// Nothing is released here, and event subscribers are not detached.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion
    }
}
