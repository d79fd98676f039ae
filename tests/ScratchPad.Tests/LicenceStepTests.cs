/*
 * Drives the activation view model's licence check against trial dates kept under the current
 * user's registry and against the licence address of the loopback server. Each test starts and
 * ends with Trial.RemoveExpire and writes the dates itself where it needs a used trial. It reads
 * the outcome from DaysLeft and IsSkipEnabled, and from whether WhiteBoardEvent was raised.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Win32;
using TELVAREN.License.Activater.Activation;
using TELVAREN.QUATELOR.ScratchPad.LicenseControlLogic.ViewModel;
using Xunit;

namespace ScratchPad.Tests
{
    // The licence step of the start: App asks Activation.IsRegistered(), the activation view checks the 30-day trial.
    public class LicenceStepTests : IDisposable
    {
        private const string TrialKey = "Software\\ENB\\PR\\GR\\Ex";

        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test and Dispose
        /// runs after it. The fresh-machine test expects a full 30-day trial after this call.
        /// </summary>
        public LicenceStepTests()
        {
            Trial.RemoveExpire();
        }

        public void Dispose()
        {
            Trial.RemoveExpire();
        }

        /// <summary>
        /// Writes both dates with DateTime.ToString, so they use the current culture's format: the
        /// start goes under "ds" and the last use under "dc".
        /// </summary>
        private static void SetTrialDates(DateTime start, DateTime lastUse)
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey(TrialKey);
            key.SetValue("ds", start.ToString());
            key.SetValue("dc", lastUse.ToString());
            key.Close();
        }

        private static ActivationViewModel CheckLicence(out bool[] passed)
        {
            // This is an array rather than a bool because the event can fire after this method
            // returns, on Skip. The caller sees those later raises through the shared array.
            bool[] raised = { false };
            ActivationViewModel vm = new ActivationViewModel();
            vm.WhiteBoardEvent += (s, resp) => raised[0] = true;
            vm.PerformLicenseCheck();
            passed = raised;
            return vm;
        }

        [Fact]
        public void FreshMachine_StartsThirtyDayTrial_AndSkipGoesOn()
        {
            Assert.False(Activation.IsRegistered());

            ActivationViewModel vm = CheckLicence(out bool[] passed);

            Assert.Equal("Try for free ( 30 days )", vm.DaysLeft);
            Assert.True(vm.IsSkipEnabled);
            Assert.False(passed[0]);
            vm.SkipCommand.Execute(null);
            Assert.True(passed[0]);
        }

        [Fact]
        public void ExpiredTrial_CannotBeSkipped()
        {
            // The trial started 31 days ago, so the 30 days are used up and DaysLeft shows 0.
            SetTrialDates(DateTime.Now.AddDays(-31), DateTime.Now.AddDays(-1));

            ActivationViewModel vm = CheckLicence(out bool[] passed);

            Assert.Equal("Try for free ( 0 days )", vm.DaysLeft);
            Assert.False(vm.IsSkipEnabled);
            Assert.False(passed[0]);
        }

        [Fact]
        public void ClockMovedBack_DisablesSkip()
        {
            // The last use lies two days after now, as if the clock had been set back, and the
            // view then offers no skip.
            SetTrialDates(DateTime.Now.AddDays(-2), DateTime.Now.AddDays(2));

            ActivationViewModel vm = CheckLicence(out bool[] passed);

            Assert.False(vm.IsSkipEnabled);
            Assert.False(passed[0]);
        }

        [Fact]
        public void ActivateButton_NeedsOrganisationAndLongCode()
        {
            ActivationViewModel vm = new ActivationViewModel();
            vm.OrganisationName = "Sch";
            vm.ActivationCode = "abcdefghijklmnopqrs";
            // A three-letter organisation is refused even with a 19-character code, and the code
            // is upper-cased when it is set.
            Assert.False(vm.IsActivateEnabled);
            Assert.Equal("ABCDEFGHIJKLMNOPQRS", vm.ActivationCode);

            vm.OrganisationName = "School";
            Assert.True(vm.IsActivateEnabled);

            // With the six-letter name, a code one character shorter (18) turns the button off
            // again.
            vm.ActivationCode = "ABCDEFGHIJKLMNOPQR";
            Assert.False(vm.IsActivateEnabled);
        }

        [Fact]
        public async Task WrongActivationCode_IsRefusedByTheLicenceServer()
        {
            Loopback.Reply = (path, body) => Tuple.Create(200, "refused");
            // Empties the shared request log so that the Contains check below sees only this
            // test's requests.
            while (Loopback.Server.Requests.TryDequeue(out _)) { }
            bool passed = false;
            TaskCompletionSource<bool> done = new TaskCompletionSource<bool>();
            ActivationViewModel vm = new ActivationViewModel();
            vm.WhiteBoardEvent += (s, resp) => passed = true;
            vm.WaitingEvent += (s, waiting) => { if (!waiting) done.TrySetResult(true); };
            vm.OrganisationName = "School";
            vm.ActivationCode = "ABCDE-FGHIJ-KLMNO-PQRST";

            vm.ActivationCommand.Execute(null);
            // Waits until WaitingEvent reports false or 20 seconds pass, whichever comes first.
            await Task.WhenAny(done.Task, Task.Delay(20000));

            Assert.True(done.Task.IsCompleted);
            Assert.Equal("The activation code is not valid.", vm.ActivationInfo);
            Assert.False(vm.IsActivated);
            Assert.False(passed);
            Assert.Contains(Loopback.Server.Requests, r => r.Item1 == "/licence" && r.Item2.StartsWith("v="));
            Assert.False(Activation.IsRegistered());
        }
    }
}
