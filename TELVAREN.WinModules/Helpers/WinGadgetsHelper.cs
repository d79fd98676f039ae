/*
 * Controls Windows pen and touch tools. It starts and stops the Math Input Panel, starts or closes
 * the touch keyboard, and edits current-user registry settings for DPI compatibility, keyboard
 * docking and a codec's status text. Most settings are read first and written only when they
 * differ from the wanted value. StartOnScreenKeyboard runs these steps in order: desktop
 * auto-invoke on Windows 10, undocking, picking an executable, closing any open keyboard window,
 * then launching. EnvironmentEx derives the Windows version from the registry product name and
 * caches it.
 */
using log4net;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using TELVAREN.Utils.WinAPI;

namespace TELVAREN.Utils.Helpers
{
    public class WinGadgetsHelper
    {

        protected static readonly ILog log = LogManager.GetLogger(typeof(WinGadgetsHelper));
        private const string MathInputPanelExecPath = @"C:\Program Files\Common Files\microsoft shared\ink\mip.exe";
        private const string MathInputPanelRegistryKeyName = @"HKEY_CURRENT_USER\Software\Microsoft\MathInputPanel\1.0";

        private const string TabTipExecPath = @"C:\Program Files\Common Files\microsoft shared\ink\TabTip.exe";
        private const string TabTipRegistryKeyName = @"HKEY_CURRENT_USER\Software\Microsoft\TabletTip\1.7";

        /// <summary>
        /// Adds a HIGHDPIAWARE layer entry to the AppCompatFlags Layers key, using the full
        /// executable path as the value name. An existing entry is left as it is, so flags set
        /// elsewhere are kept. A missing file is only logged, and a missing Layers key returns
        /// without writing.
        /// </summary>
        public static void OverrideApplicationHighDpiCompatibility(string exepath)
        {
            //Required for https://support.microsoft.com/en-in/kb/2600888 fix
            if (File.Exists(exepath))
            {
                log.Debug("overriding hidpi file exists:" + exepath);
                FileInfo fInfo = new FileInfo(exepath);
                var layerkey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\AppCompatFlags\\Layers");
                if (layerkey == null)
                {
                    Console.WriteLine("dpiaware key absent");
                    return;
                }
                string CompatKey = @"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows NT\CurrentVersion\AppCompatFlags\Layers";
                // GetValue gives null when the key path is absent and the default "" when the
                // value is absent, so both end as an empty string.
                var dpiawarevalue = Registry.GetValue(CompatKey, exepath, "") ?? "";
                if (string.IsNullOrEmpty((string)dpiawarevalue))
                {
                    Registry.SetValue(CompatKey, exepath, "~ HIGHDPIAWARE");
                }
            }
            else
            {
                log.Debug("overriding hidpi file doesnot exists:" + exepath);
            }

        }

        public static void StartMathInputPanel()
        {
            //Kill if already started as max instance allowed is 1
            StopMathInputPanel();
           
            string exepath = MathInputPanelExecPath;
            Process mipproc = new Process();
            if (File.Exists(exepath))
            {
                mipproc.StartInfo.FileName = exepath;
                mipproc.Start();
                
            }

        }
        public static void StopMathInputPanel()
        {
            // Processes are matched by name without extension, so every running mip.exe is ended;
            // if none is running, the loop does nothing.
            Process[] runningTIs = Process.GetProcessesByName("mip");
            foreach (Process pi in runningTIs)
            {
                pi.Kill();
            }
        }
        static void EnableDesktopModeWin10()
        {
            //Enable tab tip on desktop mode
            int val = (int)(Registry.GetValue(TabTipRegistryKeyName, "EnableDesktopModeAutoInvoke", -1) ?? -1);
            // A missing key or value reads as -1, so the value is written whenever it is not
            // already 1.
            if (val != 1)
            { Registry.SetValue(TabTipRegistryKeyName, "EnableDesktopModeAutoInvoke", 1); }
        }
        public static void DisableXvidDisplayStatus()
        {
            //Disable xvid display codeec's status text
            var xvid_status_val = (int)(Registry.GetValue(@"HKEY_CURRENT_USER\Software\GNU\XviD", "display_status", -1) ?? -1);
            // The same pattern with a target of 0: a missing key or value reads as -1 and also
            // triggers the write.
            if (xvid_status_val != 0)
            { 
                Registry.SetValue(@"HKEY_CURRENT_USER\Software\GNU\XviD", "display_status", 0); 
            }
        }

        public static void OpenUndocked()
        {
            // A missing value defaults to 1, so an absent setting counts as docked and is switched
            // to 0.
            int val = (int)(Registry.GetValue(TabTipRegistryKeyName, "EdgeTargetDockedState", 1) ?? 1);
            if (val == 1)
            {
                Registry.SetValue(TabTipRegistryKeyName, "EdgeTargetDockedState", 0);
                // TabTip processes are ended only when the setting was changed, so the keyboard
                // launched afterwards starts with the undocked value.
                Process[] runningTIs = Process.GetProcessesByName("TabTip");
                foreach (Process pi in runningTIs)
                {
                    pi.Kill();
                }
            }

            
        }
        public static void StartOnScreenKeyboard()
        {
            if (EnvironmentEx.GetOSVersion() == OSVersion.Win10)
            {
                EnableDesktopModeWin10();
            }

            OpenUndocked();

            string exepath = TabTipExecPath;

            // The relative path is checked against the current directory. When the file is there,
            // running copies are asked to close their main window and exepath switches to that
            // file instead of TabTip.
            if (File.Exists("CNXOSK.exe"))
            {
                bool isAlreadyRunning = false;
                foreach (Process clsProcess in Process.GetProcesses())
                {
                    if (clsProcess.ProcessName == "CNXOSK")
                    {
                        //already running, see if we can tell it to close
                        clsProcess.CloseMainWindow();
                    }
                }

                if (isAlreadyRunning == false)
                {
                    exepath = "CNXOSK.exe";
                }
                else
                {
                    return;
                }
            }

            Process kbproc = new Process();
            // Any open touch keyboard window is closed before the launch; if the chosen file is
            // missing, the system osk command starts instead.
            if (File.Exists(exepath))
            {
                //Hide CT kb if it was visible
                WinGadgetsHelper.HideOnScreenKeyboard();

                kbproc.StartInfo.FileName = exepath;
                kbproc.Start();
                
            }
            else
            {
                //If tabtip doesnt exist, then use win 7 explorer version
                kbproc.StartInfo.FileName = "osk";
                kbproc.Start();
            }
        }

        public static void HideOnScreenKeyboard()
        {
            // These are standard Win32 values: posting WM_SYSCOMMAND with SC_CLOSE asks the window
            // to close as its close command would.
            const uint WM_SYSCOMMAND = 0x0112;
            const uint SC_CLOSE = 0xF060;

            var deviceIntPtr = WindowHelper.FindWindow("IPTip_Main_Window", null);
            WindowHelper.PostMessage(deviceIntPtr, WM_SYSCOMMAND, (UIntPtr)SC_CLOSE, IntPtr.Zero);
        }

        internal enum OSVersion
        {
            Undefined,
            Win7,
            Win8Or81,
            Win10
        }

        internal static class EnvironmentEx
        {
            /// <summary>
            /// Undefined means not resolved yet, so a product name that matches no check is read
            /// again on every call.
            /// </summary>
            static OSVersion OSVersion = OSVersion.Undefined;

            internal static OSVersion GetOSVersion()
            {
                if(OSVersion != OSVersion.Undefined)
                {
                    return OSVersion;
                }

                string osname = GetOSName();
                // The checks run in the order 7, 8, 10: "Windows 7 Professional" gives Win7,
                // "Windows 8.1 Pro" gives Win8Or81, and "Windows 10 Pro" reaches the last test and
                // gives Win10.
                if (osname.Contains("7"))
                {
                    OSVersion = OSVersion.Win7;
                }
                else if (osname.Contains("8"))
                {
                    OSVersion = OSVersion.Win8Or81;
                }
                else if (osname.Contains("10"))
                {
                    OSVersion = OSVersion.Win10;
                }

                return OSVersion;

            }

            static string GetOSName()
            {
                //Can also use Environment.OSVersion
                RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion");
                // An absent CurrentVersion key gives an empty name, which matches no check and
                // leaves the version Undefined.
                if (rk == null) return "";
                return (string)rk.GetValue("ProductName");
            }
        }
    }
}
