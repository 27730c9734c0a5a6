// Stand-in for the native side of jp.epics.networkstatus.NetworkStatusPlugin, the Android plugin behind
// NetworkStatusObject. Reachability and signal come from this machine's network interfaces; SetAirplaneMode is the
// device's airplane-mode switch, turned by the host or a test as a user would.
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using UnityEngine;

namespace jp.epics.networkstatus
{
    public class NetworkStatusPlugin
    {
        // The ints that GetReachability answers, as ReachabilityStatus: not reachable, via Wi-Fi (a local network),
        // via the mobile network.
        const int NOT_REACHABLE = 0, VIA_WIFI = 1, VIA_WWAN = 3;
        static bool airplaneMode;

        /// <summary>The device's airplane mode: while on, no interface reaches the network.</summary>
        public static void SetAirplaneMode(bool on)
        {
            airplaneMode = on;
            Debug.Log("NetworkStatusPlugin airplane mode " + (on ? "on" : "off"));
        }

        /// <summary>The plugin sends nothing back, so the GameObject's name is not kept.</summary>
        public void Init(string gameObjectName)
        {
            Debug.Log("NetworkStatusPlugin Init: " + gameObjectName);
        }

        public void Destroy()
        {
        }

        /// <summary>Via Wi-Fi when an interface other than the mobile ones (Wi-Fi, wired) is up with an address
        /// beyond its own link, else via WWAN when a mobile (PPP, WWAN) one is, else not reachable.</summary>
        public int GetReachability()
        {
            NetworkInterface[] up = Connected();
            if (up.Any(i => !Mobile(i))) return VIA_WIFI;
            if (up.Length > 0) return VIA_WWAN;
            return NOT_REACHABLE;
        }

        /// <summary>0..100: a Wi-Fi link's quality from /proc/net/wireless, full for a wired or mobile link that
        /// reports none, 0 when not reachable.</summary>
        public int GetSignalStrength()
        {
            NetworkInterface[] up = Connected();
            if (up.Length == 0) return 0;
            NetworkInterface n = up.OrderBy(i => Mobile(i) ? 1 : 0).First();
            if (n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 && File.Exists("/proc/net/wireless"))
            {
                foreach (string line in File.ReadLines("/proc/net/wireless"))
                {
                    string[] f = line.Split(new[] { ' ', ':' }, System.StringSplitOptions.RemoveEmptyEntries);
                    float quality;
                    if (f.Length > 2 && f[0] == n.Name && float.TryParse(f[2].TrimEnd('.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out quality))
                        return (int)System.Math.Min(100f, quality * 100f / 70f);
                }
            }
            return 100;
        }

        static NetworkInterface[] Connected()
        {
            if (airplaneMode) return new NetworkInterface[0];
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(i => i.OperationalStatus == OperationalStatus.Up && i.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Where(i => i.GetIPProperties().UnicastAddresses.Any(a => a.Address.AddressFamily == AddressFamily.InterNetwork
                    || (a.Address.AddressFamily == AddressFamily.InterNetworkV6 && !a.Address.IsIPv6LinkLocal)))
                .ToArray();
        }

        static bool Mobile(NetworkInterface i)
        {
            return i.NetworkInterfaceType == NetworkInterfaceType.Ppp || i.NetworkInterfaceType == NetworkInterfaceType.Wwanpp || i.NetworkInterfaceType == NetworkInterfaceType.Wwanpp2;
        }
    }
}
