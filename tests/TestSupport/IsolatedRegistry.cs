using System;
using System.IO;
using System.Reflection;

namespace TestSupport
{
    // Mono keeps HKCU in files under $HOME/.mono/registry: point its store at a temp folder.
    public sealed class IsolatedRegistry : IDisposable
    {
        private readonly string store = Path.Combine(Path.GetTempPath(), "reg-" + Guid.NewGuid().ToString("N"));

        public IsolatedRegistry()
        {
            typeof(object).Assembly.GetType("Microsoft.Win32.KeyHandler", true)
                .GetField("user_store", BindingFlags.Static | BindingFlags.NonPublic)
                .SetValue(null, store);
        }

        public void Dispose()
        {
            if (Directory.Exists(store))
                Directory.Delete(store, true);
        }
    }
}
