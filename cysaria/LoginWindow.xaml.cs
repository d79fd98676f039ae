/*
 * Login window over a KCloudLoginViewModel. The constructor subscribes to the view model's
 * loading, QR code, QR panel, sign-up and completion events, and each handler marshals its work
 * onto the UI thread with Dispatcher.Invoke. On completion, the session is stored in
 * WelvitorAcademyViewModel's static fields, UserLoggedinEvent is raised, and the window closes
 * with IsPassed set. The window also opens a modal product registration dialog. It copies the
 * password box text into the login view model by hand, because PasswordBox.Password is not a
 * bindable property.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using log4net;
using TELVAREN.QUATELOR.ScratchPad.LicenseControlLogic.View;
using TELVAREN.QUATELOR.ScratchPad.LicenseControlLogic.ViewModel;
using TELVAREN.QUATELOR.ScratchPad.Language;
using TELVAREN.Web.Flow.ApiModels;
using TELVAREN.Web.Flow.ViewModels;
using TELVAREN.WPF.Controls.Composition;

namespace TELVAREN.QUATELOR.ScratchPad
{
    /// <summary>
    /// Interaction logic for LoginWindow.xaml
    /// </summary>
    public partial class LoginWindow : Window, IDisposable
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(LoginWindow));
        private readonly KCloudLoginViewModel viewModel;

        public event EventHandler<WelvitorLoginRespModel> UserLoggedinEvent;

        // true once the user signed in, skipped (trial) or activated
        public bool IsPassed { get; private set; }

        public LoginWindow()
        {
            InitializeComponent();
            viewModel = new KCloudLoginViewModel();
            viewModel.LoadingEvt += ViewModel_LoadingEvt;
            viewModel.GenerateQRCodeEvt += ViewModel_GenerateQRCodeEvt;
            viewModel.QrLoginUIEvent += ViewModel_QrLoginUIEvent;
            viewModel.WebSignUpUIEvent += ViewModel_WebSignUpUIEvent;
            viewModel.WhiteBoardEvt += ViewModel_WhiteBoardEvt;
            // Set after the subscriptions so the XAML bindings pick up the fully wired view model.
            DataContext = viewModel;
        }

        private void ViewModel_WhiteBoardEvt(object sender, WelvitorLoginRespModel resp)
        {
            // Invoke blocks the raising thread until the UI work, including Close, has run.
            Dispatcher.Invoke(new Action(() =>
            {
                // IsPassed is set even for a null response, which still closes the window but
                // stores no session and raises no UserLoggedinEvent.
                IsPassed = true;
                if (resp != null)
                {
                    FillSession(resp);
                    UserLoggedinEvent?.Invoke(this, resp);
                }
                Close();
            }));
        }

        // the QR login hands over only the response: store the session as the password login does
        private void FillSession(WelvitorLoginRespModel resp)
        {
            WelvitorAcademyViewModel.AccessToken = resp.accessToken;
            WelvitorAcademyViewModel.NotificationToken = resp.notificationToken;
            // Each indexed field is written at slot 0, so these arrays must already exist with at
            // least one element.
            WelvitorAcademyViewModel.InstitutionWelvitorID[0] = resp.instituteWelvitorId;
            WelvitorAcademyViewModel.UserWelvitorID[0] = resp.welvitor_id;
            WelvitorAcademyViewModel.UserName[0] = resp.first_name;
            WelvitorAcademyViewModel.UserPID[0] = resp.userId;
            WelvitorAcademyViewModel.InstitutePID[0] = resp.instituteId;
            // Roles are joined with commas, so ["teacher","admin"] becomes "teacher,admin"; null
            // roles give an empty string, which UserWelvitorType then copies.
            WelvitorAcademyViewModel.UserRoles[0] = resp.userRoles != null ? string.Join(",", resp.userRoles) : string.Empty;
            WelvitorAcademyViewModel.UserWelvitorType = WelvitorAcademyViewModel.UserRoles[0];
            WelvitorAcademyViewModel.CBMSToken = resp.cbmsToken;
        }

        private void ViewModel_LoadingEvt(object sender, bool isLoading)
        {
            Dispatcher.Invoke(new Action(() => LoadingPanel.Visibility = isLoading ? Visibility.Visible : Visibility.Collapsed));
        }

        private void ViewModel_GenerateQRCodeEvt(object sender, string url)
        {
            // The QR code is generated on the raising thread; only building the bitmap and
            // assigning it runs on the UI thread.
            QRCoder.QRCodeGenerator generator = new QRCoder.QRCodeGenerator();
            QRCoder.QRCodeData data = generator.CreateQrCode(url, QRCoder.QRCodeGenerator.ECCLevel.Q);
            // GetGraphic(8) draws each QR module as an 8-pixel square.
            byte[] png = new QRCoder.PngByteQRCode(data).GetGraphic(8);
            Dispatcher.Invoke(new Action(() =>
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                // OnLoad decodes the PNG during EndInit, so the image no longer depends on the
                // stream afterwards.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = new MemoryStream(png);
                image.EndInit();
                QrImage.Source = image;
            }));
        }

        private void ViewModel_QrLoginUIEvent(object sender, EventArgs e)
        {
            Dispatcher.Invoke(new Action(() => QrLoginPanel.Visibility = Visibility.Visible));
        }

        private void QrBackBtn_Click(object sender, RoutedEventArgs e)
        {
            QrLoginPanel.Visibility = Visibility.Collapsed;
        }

        private void ViewModel_WebSignUpUIEvent(object sender, WelvitorSignUpRespModel resp)
        {
            // A null sign-up response is ignored, and the current view stays as it is.
            if (resp == null)
            {
                return;
            }
            Dispatcher.Invoke(new Action(() =>
            {
                // The current view is captured so that the create page's back event can restore
                // it.
                ViewModelBase signUpView = viewModel.CurrViewModel;
                KSignUpCreateViewModel createViewModel = new KSignUpCreateViewModel(resp.registerLink);
                createViewModel.BackEvt += (s, a) => viewModel.CurrViewModel = signUpView;
                viewModel.CurrViewModel = createViewModel;
            }));
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // The handler acts only when the box's data context is a LoginViewModel; any other
            // context is ignored.
            LoginViewModel loginViewModel = (sender as PasswordBox).DataContext as LoginViewModel;
            if (loginViewModel != null)
            {
                loginViewModel.UserPwd = (sender as PasswordBox).Password;
            }
        }

        private void RegisterProduct_Click(object sender, RoutedEventArgs e)
        {
            ProductRegisterViewModel registerViewModel = new ProductRegisterViewModel();
            Window registerWindow = new Window()
            {
                Title = "Register product",
                Owner = this,
                Width = 420,
                SizeToContent = SizeToContent.Height,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Content = new ProductRegisterUI() { DataContext = registerViewModel }
            };
            // The wait cursor follows the registration view model's loading state, and null
            // restores the default cursor.
            registerViewModel.WaitingEvent += (s, isLoading) => Dispatcher.Invoke(new Action(() =>
                registerWindow.Cursor = isLoading ? System.Windows.Input.Cursors.Wait : null));
            registerViewModel.ProductRegisteredEvent += (s, result) => Dispatcher.Invoke(new Action(() =>
            {
                // A successful registration closes the dialog. A failure shows the localized web
                // error only when the result asks for it; otherwise the dialog stays open with no
                // message.
                if (result.isRegistered)
                {
                    registerWindow.Close();
                }
                else if (result.showMessageOnFail)
                {
                    MessageBox.Show(LangSource.Get("WebError"), LangSource.Get("ErrorCaption"), MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }));
            // Disposing on Closed covers every way the dialog ends, not only a successful
            // registration.
            registerWindow.Closed += (s, a) => registerViewModel.Dispose();
            // ShowDialog blocks until the registration window closes.
            registerWindow.ShowDialog();
        }

        public void Dispose()
        {
            // Only the view model is disposed here; the window itself still closes through Close.
            viewModel.Dispose();
        }
    }
}
