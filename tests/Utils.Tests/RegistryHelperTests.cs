/*
 * Round-trips a product serial through RegistryHelper using the class-shared IsolatedRegistry
 * fixture, and checks that the raw registry value is not the plain serial.
 */
using Microsoft.Win32;
using TELVAREN.Utils.Helpers;
using TestSupport;
using Xunit;

namespace Utils.Tests
{
    public class RegistryHelperTests : IClassFixture<IsolatedRegistry>
    {
        const string KeyPath = "Software\\WelvitorTeach\\TutorPlus\\Ex";

        [Fact]
        public void SerialIsStoredEncryptedAndReadBack()
        {
            // Passing false avoids an exception when the key is absent, so the test starts empty
            // and an unset serial reads as an empty string.
            Registry.CurrentUser.DeleteSubKeyTree(KeyPath, false);
            Assert.Equal("", RegistryHelper.GetProductSerialNo());

            RegistryHelper.SaveProductSerialNo("TP-2041-XK7Q");

            using (var key = Registry.CurrentUser.OpenSubKey(KeyPath))
            {
                string stored = (string)key.GetValue("psn");
                Assert.False(string.IsNullOrEmpty(stored));
                Assert.DoesNotContain("TP-2041-XK7Q", stored);
            }
            Assert.Equal("TP-2041-XK7Q", RegistryHelper.GetProductSerialNo());
        }
    }
}
