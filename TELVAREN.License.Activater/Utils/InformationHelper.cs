/*
 * Gathers machine identifiers and system details. The value licensing depends on comes from
 * GetFirstMAC. On Linux or macOS it runs a bash ifconfig pipeline; on Windows it takes the first
 * result of GetMACs, which queries WMI for adapters with a PCI PnP id and falls back to
 * GetActiveNetworkInterface. The CPU and volume serial helpers also use WMI, and the rest are thin
 * wrappers over Environment.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;

namespace TELVAREN.License.Activater.Utils
{
    class InformationHelper
    {

        public static string GetFirstCPUID()
        {
            string[] cpuIds = GetCPUIDs();
            // Returns "" when no processor reported an id.
            return cpuIds.Length > 0 ? cpuIds[0] : "";
        }

        public static string[] GetCPUIDs()
        {
            List<string> list = new List<string>();

            ManagementClass mc = new ManagementClass("win32_processor");

            foreach (ManagementObject mo in mc.GetInstances())
            {
                try
                {
                    // A processor whose processorID is missing throws here, and the empty catch
                    // skips it.
                    list.Add(mo.Properties["processorID"].Value.ToString());
                }
                catch { }
            }

            return list.ToArray();
        }

        public static string GetHDDID(string drive)
        {
            // Accepts a bare letter or a root such as "C:\\", which is cut to "C"; the query then
            // uses deviceid "C:".
            if (drive.EndsWith(":\\"))
            {
                drive = drive.Substring(0, drive.Length - 2);
            }
            ManagementObject disk = new ManagementObject("win32_logicaldisk.deviceid=\"" + drive + ":\"");
            disk.Get();
            return disk["VolumeSerialNumber"].ToString();
        }


        public static string GetSystemHDDID()
        {
            String systemDir = GetSystemDir();
            // Takes the text before the first colon, so "C:\\Windows" becomes "C"; a path with no
            // colon makes Substring throw.
            int idx = systemDir.IndexOf(":");
            return GetHDDID(systemDir.Substring(0, idx));
        }


        public static string GetFirstMAC()
        {
            //get first mac address from Linux or macOS
            if (OSHelper.GetCurrentOS() == OS.OSX || OSHelper.GetCurrentOS() == OS.Linux)
            {
                var processInfo = new ProcessStartInfo();
                processInfo.FileName = "/bin/bash";
                // Keeps the first output line containing "ether" and strips the word "ether" and
                // all whitespace; with no match the result is "".
                processInfo.Arguments = "-c \"ifconfig | grep ether | head -n 1 | sed 's/ether//g' | sed 's/[[:space:]]//g'\"";
                processInfo.UseShellExecute = false;
                processInfo.RedirectStandardOutput = true;
                processInfo.CreateNoWindow = true;
                
                var proc = new Process();
                proc.StartInfo = processInfo;
                proc.Start();

                string interfaceUuid;
                using (StreamReader outputReader = proc.StandardOutput) 
                {
                    // Output is read to its end before returning, and the trimmed text is returned
                    // even if it is empty.
                    interfaceUuid = outputReader.ReadToEnd().Trim();
                }
                return interfaceUuid;
            }
            //get first mac address from Windows
            else 
            {
                // GetMACs never returns an empty array, since its fallback always returns one
                // entry, but that entry can be "".
                string[] macs = GetMACs();
                Console.WriteLine("Get First Mac:");
                if (macs.Length > 0)
                {
                    Console.WriteLine("First Mac:" + macs[0]);
                    return macs[0];
                }
                Console.WriteLine("No Mac");
                return "";
            }
            
        }

        public static string[] GetMACs()
        {
            try
            {
                //Local Area Connection MAC Adress
                List<string> list = new List<string>();

                // Only adapters reporting both a MAC and a PnP id are considered; the first in
                // WMI's result order becomes the machine id.
                ManagementObjectSearcher query = new ManagementObjectSearcher("Select MACAddress, PNPDeviceID FROM Win32_NetworkAdapter WHERE MACAddress IS NOT NULL AND PNPDEVICEID IS NOT NULL");
                ManagementObjectCollection queryCollection = query.Get();

                foreach (ManagementObject mo in queryCollection)
                {
                    if (mo["PNPDeviceID"].ToString().Contains(@"PCI\"))
                    {
                        string mac = mo["MACAddress"].ToString();
                        //all physical network interfaces have a PCI device id "PNPDeviceID"
                        list.Add(mac);
                    }
                }
                // An empty PCI list and any WMI exception both lead to the same fallback.
                return list.Count > 0 ? list.ToArray() : GetActiveNetworkInterface();
            }
            catch (Exception e)
            {
                Console.WriteLine("exception:" + e.Message);
                Console.WriteLine(e.StackTrace);
                return GetActiveNetworkInterface();
            }
        }

        public static string[] GetActiveNetworkInterface()
        {
            // Always one element; it stays "" when no interface passes the filter.
            string[] networkInterfaceUuid = new string[1];
            string uuid = "";
            //get mac address from network interface condition:
            //not loopback
            //not tunnel
            //status is up
            //name does not start with vEthernet -> MS Client Hyper-v
            //Description does not contain Hyper-v
            foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Description.Contains is an ordinal, case-sensitive check.
                if (
                        networkInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                        networkInterface.NetworkInterfaceType != NetworkInterfaceType.Tunnel &&

                        networkInterface.OperationalStatus == OperationalStatus.Up &&
                        !networkInterface.Name.StartsWith("vEthernet") &&
                        !networkInterface.Description.Contains("Hyper-v")
                    )
                {
                    // Bytes become two-digit uppercase hex joined by colons, so {0x00, 0x1A, 0x2B}
                    // gives "00:1A:2B".
                    byte[] bytes = networkInterface.GetPhysicalAddress().GetAddressBytes();
                    for (int i = 0; i < bytes.Length; i++)
                    {
                        // Display the physical address in hexadecimal.
                        String value = string.Format("{0}", bytes[i].ToString("X2"));
                        uuid += value;
                        // Insert a colon after each byte, except the last one.
                        if (i != bytes.Length - 1)
                        {
                            uuid += ":";
                        }
                    }
                    // Only the first qualifying interface in enumeration order is used.
                    break;
                }
            }

            networkInterfaceUuid[0] = uuid;
            return networkInterfaceUuid;
        }

        /// <summary>
        /// Prints every interface and its hyphen-separated physical address to the console for
        /// diagnostics; it returns nothing.
        /// </summary>
        public static void ShowNetworkInterfaces()
        {
            IPGlobalProperties computerProperties = IPGlobalProperties.GetIPGlobalProperties();
            NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
            NetworkInterface.GetIsNetworkAvailable();
            Console.WriteLine("Interface information for {0}.{1}     ", computerProperties.HostName, computerProperties.DomainName);
            bool hasNetworkInterface = true;
            if (nics == null || nics.Length < 1)
            {
                Console.WriteLine("  No network interfaces found.");
                hasNetworkInterface = false;
            }
            if (hasNetworkInterface)
            {
                Console.WriteLine("  Number of interfaces .................... : {0}", nics.Length);
                foreach (NetworkInterface adapter in nics)
                {
                    IPInterfaceProperties properties = adapter.GetIPProperties();
                    Console.WriteLine();
                    Console.WriteLine(adapter.Description);
                    Console.WriteLine(String.Empty.PadLeft(adapter.Description.Length, '='));
                    Console.WriteLine("  Interface type .......................... : {0}", adapter.NetworkInterfaceType);
                    Console.Write("  Physical address ........................ : ");
                    byte[] bytes = adapter.GetPhysicalAddress().GetAddressBytes();
                    for (int i = 0; i < bytes.Length; i++)
                    {
                        // Display the physical address in hexadecimal.
                        Console.Write("{0}", bytes[i].ToString("X2"));
                        // Insert a hyphen after each byte, except the last one.
                        if (i != bytes.Length - 1)
                        {
                            Console.Write("-");
                        }
                    }
                    Console.WriteLine();
                }
            }
        }

        public static String GetMachineName()
        {
            return Environment.MachineName.ToString();
        }

        public static String GetUserName()
        {
            return Environment.UserName.ToString();
        }

        public static String GetSystemDir()
        {
            return Environment.SystemDirectory.ToString();
        }

        public static String GetOSVersion()
        {
            return Environment.OSVersion.ToString();
        }

        public static String GetUserDomain()
        {
            return Environment.UserDomainName.ToString();
        }

        
        /// <summary>
        /// Gives the culture of the installed operating system's UI, not the current thread's
        /// culture, for example "de-DE".
        /// </summary>
        public static String GetLocale()
        {
            return System.Globalization.CultureInfo.InstalledUICulture.Name;
        }
    }
}
