using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using TELVAREN.Utils.Helpers;
using Xunit;

namespace Utils.Tests
{
    // Mono keeps HKCU in files under $HOME/.mono/registry: point its store at a temp folder.
    public sealed class TempRegistry : IDisposable
    {
        readonly string Store = Path.Combine(Path.GetTempPath(), "reg-" + Guid.NewGuid().ToString("N"));

        public TempRegistry()
        {
            typeof(object).Assembly.GetType("Microsoft.Win32.KeyHandler", true)
                .GetField("user_store", BindingFlags.Static | BindingFlags.NonPublic)
                .SetValue(null, Store);
        }

        public void Dispose()
        {
            if (Directory.Exists(Store))
                Directory.Delete(Store, true);
        }
    }

    public class RegistryHelperTests : IClassFixture<TempRegistry>
    {
        const string KeyPath = "Software\\WelvitorTeach\\TutorPlus\\Ex";

        [Fact]
        public void SerialIsStoredEncryptedAndReadBack()
        {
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
