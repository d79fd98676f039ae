/*
 * Two file-system probes. One reports whether a file can be opened exclusively and has content.
 * The other finds a java.exe by checking JAVA_HOME, then the registry, then the system directory,
 * and returns the first hit or null.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace TELVAREN.QUATELOR.ScratchPad.Helpers
{
    public class FileHelper
    {
        public static bool IsFileReady(String sFilename)
        {
            try
            {
                // FileShare.None makes the open fail while any other handle is open on the file.
                // True therefore means no one else holds the file and it is non-empty; any
                // exception, including a missing file, yields false.
                using (var inputStream = File.Open(sFilename, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    if (inputStream.Length > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
    
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static String GetJavaInstallationPath()
        {
            // Example: JAVA_HOME set to C:\jre gives C:\jre\bin\java.exe without touching the
            // registry.
            String environmentPath = Environment.GetEnvironmentVariable("JAVA_HOME");
            if (!String.IsNullOrEmpty(environmentPath))
            {
                return environmentPath + @"\bin\java.exe";
            }

            String javaKey = "SOFTWARE\\JavaSoft\\Java Runtime Environment\\";
            // The default registry view is tried first; if the key is absent there, the 64-bit
            // view is opened explicitly.
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(javaKey, false);
            if (rk == null) {
                rk = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(javaKey);
            }

            if (rk != null) {
                // CurrentVersion names the subkey whose JavaHome value holds the install folder.
                String currentVersion = rk.GetValue("CurrentVersion").ToString();
                using (RegistryKey key = rk.OpenSubKey(currentVersion, false))
                {
                    if (key != null)
                        return key.GetValue("JavaHome").ToString() + @"\bin\java.exe";
                }
            }

            if(rk != null) {
                rk.Dispose();
            }

            if (File.Exists(Environment.SystemDirectory + "/java.exe")) {
                return Environment.SystemDirectory + "/java.exe";
            }
            return null;
        }
    }
}
