/*
 * Exercises the sign-in view models against the shared loopback server, and each test replaces its
 * Reply before building a view model. Email sign-in, the device QR address and the parsing of a
 * socket alert are checked separately. Results show up as WhiteBoardEvent or
 * WelvitorLoginResponseEvt, as the static session fields of WelvitorAcademyViewModel, and as the
 * requests the server logged.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using SocketIOClient.Arguments;
using TELVAREN.QUATELOR.ScratchPad.EventManager;
using TELVAREN.QUATELOR.ScratchPad.LicenseControlLogic.ViewModel;
using TELVAREN.Web.Flow.ApiModels;
using TELVAREN.Web.Flow.ViewModels;
using Xunit;

namespace ScratchPad.Tests
{
    // The sign-in view of the login window, against the loopback server.
    public class LoginTests
    {
        /// <summary>
        /// Completes when the view model stops waiting or shows a non-empty warning, and gives up
        /// after 20 seconds. A true result means one of the two happened in time.
        /// </summary>
        private static async Task<bool> SignIn(LoginViewModel vm)
        {
            TaskCompletionSource<bool> done = new TaskCompletionSource<bool>();
            vm.WaitingEvent += (s, waiting) => { if (!waiting) done.TrySetResult(true); };
            vm.PropertyChanged += (s, e) => { if (e.PropertyName == "WarningMsg" && !string.IsNullOrEmpty(vm.WarningMsg)) done.TrySetResult(true); };
            vm.SignInCommand.Execute(null);
            await Task.WhenAny(done.Task, Task.Delay(20000));
            return done.Task.IsCompleted;
        }

        [Fact]
        public void SignIn_IsEnabledOnlyWithEmailAndPassword()
        {
            // Every request made while the view model exists gets 404, so no request in this test
            // succeeds.
            Loopback.Reply = (path, body) => Tuple.Create(404, "{}");
            using (LoginViewModel vm = new LoginViewModel())
            {
                vm.UserName = "teacher@school.org";
                Assert.False(vm.IsSigninEnabled);
                vm.UserPwd = "secret";
                Assert.True(vm.IsSigninEnabled);
                // A name without '@' disables the button even when a password is set.
                vm.UserName = "teacher";
                Assert.False(vm.IsSigninEnabled);
                vm.UserName = "teacher@school.org";
                vm.UserPwd = "";
                Assert.False(vm.IsSigninEnabled);
            }
        }

        [Fact]
        public async Task SignIn_StoresTheSessionAndHandsOverTheUser()
        {
            // Only the login path succeeds, and its reply carries the token, ids and name that the
            // assertions below expect back.
            Loopback.Reply = (path, body) => path == "/api/v1/galileo/login"
                ? Tuple.Create(200, "{\"data\":{\"message\":\"success\",\"access_token\":\"tok-1\",\"welvitor_id\":\"w-1\",\"first_name\":\"Ann\",\"instituteWelvitorId\":\"i-1\",\"notificationToken\":\"n-1\"}}")
                : Tuple.Create(404, "{}");
            while (Loopback.Server.Requests.TryDequeue(out _)) { }
            using (LoginViewModel vm = new LoginViewModel())
            {
                WelvitorLoginRespModel user = null;
                vm.WhiteBoardEvent += (s, resp) => user = resp;
                vm.UserName = "teacher@school.org";
                vm.UserPwd = "secret";

                Assert.True(await SignIn(vm));

                Assert.Equal("", vm.WarningMsg);
                Assert.Equal("Ann", user.first_name);
                Assert.Equal("tok-1", WelvitorAcademyViewModel.AccessToken);
                Assert.Equal("n-1", WelvitorAcademyViewModel.NotificationToken);
                Assert.Equal("i-1", WelvitorAcademyViewModel.InstitutionWelvitorID[0]);
                Assert.Equal("w-1", WelvitorAcademyViewModel.UserWelvitorID[0]);
                // The logged request body must carry the email and the role 'instructor'.
                Assert.Contains(Loopback.Server.Requests, r => r.Item1 == "/api/v1/galileo/login"
                    && r.Item2.Contains("teacher@school.org") && r.Item2.Contains("instructor"));
            }
        }

        [Fact]
        public async Task FailedSignIn_ShowsTheWarning()
        {
            // Every path answers 401, so the sign-in fails. The view then shows the text that
            // LangSource gives for UserError, not the server's message.
            Loopback.Reply = (path, body) => Tuple.Create(401, "{\"message\":\"invalid credentials\"}");
            using (LoginViewModel vm = new LoginViewModel())
            {
                bool passed = false;
                vm.WhiteBoardEvent += (s, resp) => passed = true;
                vm.UserName = "teacher@school.org";
                vm.UserPwd = "wrong";

                Assert.True(await SignIn(vm));

                Assert.Equal("Sign-in failed. Check the email and password.", vm.WarningMsg);
                Assert.False(passed);
            }
        }

        [Fact]
        public async Task QrLogin_ShowsTheDeviceLoginAddress()
        {
            // Only the token path answers. The test calls nothing, so the view model fetches the
            // token by itself and raises GenerateQRCodeEvt with the address.
            Loopback.Reply = (path, body) => path == "/galileo/token"
                ? Tuple.Create(200, "{\"data\":{\"token\":\"dev-1\"}}")
                : Tuple.Create(404, "{}");
            TaskCompletionSource<string> qr = new TaskCompletionSource<string>();
            using (KCloudLoginViewModel vm = new KCloudLoginViewModel())
            {
                vm.LoadingEvt += (s, e) => { };
                vm.GenerateQRCodeEvt += (s, url) => qr.TrySetResult(url);
                await Task.WhenAny(qr.Task, Task.Delay(20000));
            }

            Assert.True(qr.Task.IsCompleted);
            // The expected address is the device-login base set by Loopback, followed by 123456.
            Assert.Equal(Loopback.Server.Url + "device/123456", await qr.Task);
        }

        [Fact]
        public void QrLoginAlert_HandsOverTheSignedInUser()
        {
            // The handler is private, so it is invoked by reflection with a ResponseArgs shaped
            // like the socket event.
            MethodInfo handleAlert = typeof(QrLoginHandler).GetMethod("HandleAlertRecvdEvt", BindingFlags.NonPublic | BindingFlags.Instance);
            QrLoginHandler handler = new QrLoginHandler();
            WelvitorLoginRespModel user = null;
            handler.WelvitorLoginResponseEvt += (s, resp) => user = resp;

            // The alert's message is itself a JSON string, and with title 'device' the handler
            // raises no user.
            handleAlert.Invoke(handler, new object[] { new ResponseArgs { Text = "{\"message\":\"{\\\"title\\\":\\\"device\\\"}\"}" } });
            Assert.Null(user);

            // With title 'login' the inner message becomes the user: access_token maps to
            // accessToken, and userRoles maps to a list.
            handleAlert.Invoke(handler, new object[] { new ResponseArgs { Text =
                "{\"message\":\"{\\\"message\\\":{\\\"access_token\\\":\\\"tok-2\\\",\\\"first_name\\\":\\\"Bea\\\",\\\"userRoles\\\":[\\\"teacher\\\"]},\\\"title\\\":\\\"login\\\"}\"}" } });
            Assert.Equal("tok-2", user.accessToken);
            Assert.Equal("Bea", user.first_name);
            Assert.Equal("teacher", user.userRoles.Single());
        }
    }
}
