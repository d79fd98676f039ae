using Microsoft.Win32;
using TELVAREN.Utils.IO;

namespace TELVAREN.Utils.Helpers
{
    public static class UUIDHelper
    {
        // The Windows installation id; the first network adapter's MAC where there is none.
        public static string GetUniqueId()
        {
            var id = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Cryptography", "MachineGuid", null) as string;
            // A missing or non-string value falls back to the MAC, which can itself be empty.
            return string.IsNullOrEmpty(id) ? NetworkHelper.GetMacAddress() : id;
        }
    }
}
