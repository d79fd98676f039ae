/*
 * Starts the application in a fixed order: logging and the embedded browser engine are
 * initialized, the splash screen is shown, the licence state is checked and the login dialog
 * decides whether the main window opens. Closing the dialog without passing shuts the application
 * down.
 */
using System.Windows;
using CefSharp;
using log4net;
using log4net.Config;
using TELVAREN.License.Activater.Activation;
using TELVAREN.Web.Flow.ApiModels;

namespace TELVAREN.QUATELOR.ScratchPad
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(App));

        public static string[] Arguments;
        public static ISplashScreen splashScreen;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            XmlConfigurator.Configure();
            // The browser engine is initialized once, before any browser control is created.
            Cef.Initialize(new CefSettings());

            // board files to open (the MainWindow ctor imports them)
            Arguments = e.Args;

            SplashWindow splash = new SplashWindow();
            splashScreen = splash;
            splash.Show();
            splashScreen.StartLoading("Loading...");

            // IsProductActivated is read only after IsRegistered has run.
            Activation.IsRegistered();
            log.Info("License: activated = " + Activation.IsProductActivated);

            // sign in, or go on with the trial / activation
            WelvitorLoginRespModel loginResp = null;
            LoginWindow loginWindow = new LoginWindow();
            // loginResp stays null when the dialog passes through a trial or licence without a
            // sign-in.
            loginWindow.UserLoggedinEvent += (s, resp) => loginResp = resp;
            loginWindow.ShowDialog();
            loginWindow.Dispose();
            if (!loginWindow.IsPassed)
            {
                log.Info("Login window closed without sign-in or licence");
                Shutdown();
                return;
            }

            MainWindow w = new MainWindow();
            MainWindow = w;
            w.Show();
            // The first argument tells the main window whether a user signed in; the response is
            // null otherwise.
            w.UserStartupLoggedIn(loginResp != null, loginResp);
        }
    }
}
