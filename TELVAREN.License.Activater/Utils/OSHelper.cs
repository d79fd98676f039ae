/*
 * Classifies the running operating system from Environment.OSVersion.Platform. Platforms whose
 * name contains "Unix" are further split by calling libc uname: sysname "Darwin" means macOS,
 * anything else means Linux. ValidationBackup and InformationHelper branch on this result.
 */
using System;
using System.Runtime.InteropServices;

namespace TELVAREN.License.Activater.Utils
{
    enum OS
    {
        Windows,
        Linux,
        OSX,
        Unknown
    }

    class OSHelper
    {
        /// <summary>
        /// Reached only on Unix platforms, because the Windows check returns first.
        /// </summary>
        [DllImport("libc")]
        private static extern Int32 uname(IntPtr buf);

        public static OS GetCurrentOS()
        {
            OperatingSystem os = Environment.OSVersion;
            string platform = os.Platform.ToString();
            
            // PlatformID names such as "Win32NT" contain "Win"; names with neither "Win" nor
            // "Unix", such as "MacOSX", give Unknown.
            if (platform.Contains("Win"))
            {
                return OS.Windows;
            }
            else if (platform.Contains("Unix"))
            {
                if (IsRunningOnMac())
                {
                    return OS.OSX;
                }
                else 
                {
                    return OS.Linux;
                }
            }
            else 
            {
                return OS.Unknown;
            }
        }

        public static bool IsRunningOnMac()
        {
            IntPtr buf = IntPtr.Zero;
            try
            {
                // The buffer is larger than the uname structure needs; sysname is its first field,
                // so PtrToStringAnsi reads up to its terminating null.
                buf = Marshal.AllocHGlobal(8192);
                // This is a hacktastic way of getting sysname from uname()
                if (uname(buf) == 0)
                {
                    string os = Marshal.PtrToStringAnsi(buf);
                    if (os == "Darwin")
                    {
                        return true;
                    }
                }
            }
            catch
            {
            }
            finally
            {
                // Runs on every path, including a failed P/Invoke caught above, so the buffer is
                // always released; any failure reports false.
                if (buf != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(buf);
                }
            }
            return false;
        }
    }
}
