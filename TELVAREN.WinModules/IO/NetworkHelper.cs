/*
 * Network checks: whether the internet can be reached over TCP, and a MAC address used as a
 * fallback machine id.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace TELVAREN.Utils.IO
{
    public static class NetworkHelper
    {
        // "host:port" reached to tell whether the internet is available (appSettings key "InternetProbeHost").
        public static string ProbeHost = ConfigurationManager.AppSettings["InternetProbeHost"] ?? "www.msftconnecttest.com:80";

        public static bool GetIsInternetAccessAvailable()
        {
            // Fails fast when no network interface is up, skipping the TCP probe.
            if (!NetworkInterface.GetIsNetworkAvailable())
                return false;
            try
            {
                string[] parts = ProbeHost.Split(':');
                using (var client = new TcpClient())
                {
                    // "host:port" is split at ':'; with no port given, 80 is used. A bad port
                    // number or a failed lookup ends in the catch and returns false.
                    var connect = client.ConnectAsync(parts[0], parts.Length > 1 ? int.Parse(parts[1]) : 80);
                    // The connection gets at most 2 seconds; the client is disposed either way,
                    // closing the probe connection.
                    return connect.Wait(2000) && client.Connected;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static string GetMacAddress()
        {
            // The first interface in enumeration order that is up, not loopback and has a hardware
            // address.
            var nic = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n =>
                n.OperationalStatus == OperationalStatus.Up &&
                n.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                n.GetPhysicalAddress().GetAddressBytes().Length > 0);
            // "" when no interface qualifies; otherwise hex digits with no separators, twelve for
            // a six-byte address.
            return nic == null ? "" : nic.GetPhysicalAddress().ToString();
        }
    }
}
