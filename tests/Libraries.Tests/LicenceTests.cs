/*
 * Tests trial and activation logic that stores its state in the current user's registry, with an
 * IsolatedRegistry fixture shared by the class. The trial keeps a start date "ds" and a last-use
 * date "dc" under one key; IsExpired counts days left from the start and throws when the last use
 * lies in the future or no trial exists. Activation posts an encoded request to the licence server
 * through a local LoopbackServer that records each path and body, and writes the "SET" value only
 * when the server accepts.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using TELVAREN.License.Activater.Activation;
using TELVAREN.License.Activater.Utils;
using TestSupport;
using Xunit;

namespace Libraries.Tests
{
    public class LicenceTests : IClassFixture<IsolatedRegistry>
    {
        /// <summary>
        /// Registry paths read and written directly by the tests to set up or inspect the library's
        /// state.
        /// </summary>
        const string TrialKey = "Software\\ENB\\PR\\GR\\Ex";
        const string RegKey = "Software\\ENB\\Prefs\\Reg\\yk";
        readonly Contact contact = new Contact { Username = "Northside School", Orga = "Northside School" };

        /// <summary>
        /// Clears the trial, the activation key and the activation flag, so each test starts with
        /// no trial dates and no activation.
        /// </summary>
        public LicenceTests(IsolatedRegistry registry)
        {
            Trial.RemoveExpire();
            Activation.Deactivate();
            Activation.IsProductActivated = false;
        }

        static void SetTrialDates(DateTime start, DateTime lastUse)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(TrialKey))
            {
                key.SetValue("ds", start);
                key.SetValue("dc", lastUse);
            }
        }

        [Fact]
        public void Trial_FreshInstallStartsThirtyDays()
        {
            // IsTrial on a clean state leaves a trial with all 30 days left.
            Assert.True(Trial.IsTrial());
            int left;
            Assert.False(Trial.IsExpired(30, out left));
            Assert.Equal(30, left);
        }

        [Fact]
        public void Trial_CountsDaysFromTheStartAndExpiresAfterTheLastDay()
        {
            int left;
            // Started 10 days ago with last use yesterday: 30 - 10 = 20 days left.
            SetTrialDates(DateTime.Now.AddDays(-10), DateTime.Now.AddDays(-1));
            Assert.False(Trial.IsExpired(30, out left));
            Assert.Equal(20, left);

            // Started 31 days ago: expired, and the days left are reported as 0 rather than -1.
            SetTrialDates(DateTime.Now.AddDays(-31), DateTime.Now.AddDays(-1));
            Assert.True(Trial.IsExpired(30, out left));
            Assert.Equal(0, left);
        }

        [Fact]
        public void Trial_ClockMovedBackThrows()
        {
            // A last-use date two days ahead of now is treated as the clock being set back.
            SetTrialDates(DateTime.Now.AddDays(-5), DateTime.Now.AddDays(2));
            int left;
            Assert.Equal("Clock Corrupt", Assert.Throws<ApplicationException>(() => Trial.IsExpired(30, out left)).Message);
        }

        [Fact]
        public void Trial_NotStartedThrows()
        {
            int left;
            Assert.Equal("Trial not started", Assert.Throws<ApplicationException>(() => Trial.IsExpired(30, out left)).Message);
        }

        [Fact]
        public void IsRegistered_FalseOnAMachineNeverActivated()
        {
            Assert.False(Activation.IsRegistered());
            Assert.False(Activation.IsProductActivated);
        }

        [Fact]
        public void Activate_RefusedByTheLicenceServerWritesNothing()
        {
            using (var server = new LoopbackServer((path, body) => Tuple.Create(200, "0;refused")))
            {
                Globals.ENB.AuthUrlSetting = server.Url + "reg.php";

                // The server answers "0;refused", so activation returns false and no "SET" value
                // is written.
                Assert.False(Activation.Activate("ABCD-EFGH-IJKL-MNOP-QRST", contact, "undefined", null));

                Assert.False(Activation.IsProductActivated);
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegKey))
                    Assert.Null(key.GetValue("SET"));
                string sent = Assert.Single(server.Requests).Item2;
                Assert.StartsWith("v=", sent);
                // The body is "v=" plus a payload encoded with Activation.KEY; after decoding and
                // splitting on DELIMITER, fields two to five are the code, the edition argument,
                // the user name and the organisation.
                string[] fields = CEncryption.Decode(sent.Substring(2), Activation.KEY).Split(new[] { Activation.DELIMITER }, StringSplitOptions.None);
                Assert.Equal(new[] { "ABCD-EFGH-IJKL-MNOP-QRST", "undefined", "Northside School", "Northside School" }, fields.Skip(2).Take(4));
            }
        }

        [Fact]
        public void RegisterOnline_RefusesShortCodesWithoutAskingAndFailsWithoutServer()
        {
            using (var server = new LoopbackServer((path, body) => Tuple.Create(200, "0;refused")))
            {
                Globals.ENB.AuthUrlSetting = server.Url;
                // Null and too-short codes are rejected before any request is sent.
                Assert.False(Activation.RegisterOnline(null, contact, "1", null));
                Assert.False(Activation.RegisterOnline("AB", contact, "1", null));
                Assert.Empty(server.Requests);
            }
            // FreePort yields a port with nothing listening, so the failed connection must come
            // back as false rather than an exception.
            Globals.ENB.AuthUrlSetting = "http://127.0.0.1:" + LoopbackServer.FreePort() + "/reg.php";
            Assert.False(Activation.RegisterOnline("ABCD-EFGH-IJKL-MNOP-QRST", contact, "1", null));
        }

        [Fact]
        public void Deactivate_RemovesTheActivationKey()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegKey))
                key.SetValue("SET", "1,2,3");

            Activation.Deactivate();

            // Deactivate removes the whole key, not only the "SET" value.
            Assert.Null(Registry.CurrentUser.OpenSubKey(RegKey));
        }
    }
}
