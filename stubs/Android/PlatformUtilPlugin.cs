// Stand-in for the native side of jp.epics.unityplatformutil.PlatformUtilPlugin, the Android plugin behind
// PlatformUtilObject. Device facts come from this machine (network interfaces, local storage, disk, power supply);
// the dialog, menu, progress spinner and fade answer the GameObject named by Init through UnitySendMessage; the
// user's taps come from PressButton and ChooseMenu, called by the host or a test. Browser, clipboard and launch URL
// are kept here (the launch URL from the setting ANDROID_LAUNCH_URL).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using com.unity3d.player;
using UnityEngine;

namespace jp.epics.unityplatformutil
{
    public class PlatformUtilPlugin
    {
        // The ints that _CallbackDialog and GetDialogStatus carry: INIT, OPEN, BUTTON1, BUTTON2.
        const int DIALOG_INIT = 0, DIALOG_OPEN = 1, DIALOG_BUTTON1 = 2, DIALOG_BUTTON2 = 3;
        static readonly string[] suPaths = { "/system/app/Superuser.apk", "/sbin/su", "/system/bin/su", "/system/xbin/su", "/data/local/xbin/su", "/data/local/bin/su", "/system/sd/xbin/su" };
        static readonly List<PlatformUtilPlugin> live = new List<PlatformUtilPlugin>();

        string target;
        int dialogStatus = DIALOG_INIT;
        string[] dialog;
        string menuTarget;
        string clipboard;
        string launchUrl;
        readonly List<string> opened = new List<string>();
        float fadeEnd;
        int fadeAlpha;
        bool fading;

        public void Init(string gameObjectName)
        {
            Debug.Log("PlatformUtilPlugin Init: " + gameObjectName);
            target = gameObjectName;
            launchUrl = Environment.GetEnvironmentVariable("ANDROID_LAUNCH_URL");
            if (launchUrl == "") launchUrl = null;
            live.Add(this);
        }

        public void Destroy()
        {
            live.Remove(this);
            if (fading) Engine.onFrame -= FadeStep;
            fading = false;
        }

        /// <summary>The hardware address of the first interface that is up, Wi-Fi first, as aa:bb:cc:dd:ee:ff.</summary>
        public string GetMacAddress()
        {
            NetworkInterface n = NetworkInterface.GetAllNetworkInterfaces()
                .Where(i => i.OperationalStatus == OperationalStatus.Up && i.NetworkInterfaceType != NetworkInterfaceType.Loopback && i.GetPhysicalAddress().GetAddressBytes().Length == 6)
                .OrderBy(i => i.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ? 0 : 1).FirstOrDefault();
            if (n == null) return null;
            return string.Join(":", n.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("x2")));
        }

        public string GetLocalStragePath()
        {
            return Application.persistentDataPath;
        }

        public string GetLocalTemporaryPath()
        {
            return Path.Combine(Application.persistentDataPath, "cache");
        }

        /// <summary>Made once and kept in local storage, as the app's own id.</summary>
        public string GetUniqID()
        {
            string file = Path.Combine(Application.persistentDataPath, ".uniq_id");
            string id = File.Exists(file) ? File.ReadAllText(file).Trim() : "";
            if (id == "")
            {
                id = Guid.NewGuid().ToString();
                File.WriteAllText(file, id);
            }
            return id;
        }

        /// <summary>The version of the game's assembly, as the package's versionName.</summary>
        public string GetAppVersion()
        {
            Assembly game = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "Assembly-CSharp") ?? Assembly.GetEntryAssembly();
            if (game == null) return "";
            AssemblyInformationalVersionAttribute info = game.GetCustomAttribute<AssemblyInformationalVersionAttribute>();
            if (info != null) return info.InformationalVersion.Split('+')[0];
            return game.GetName().Version.ToString();
        }

        public void OpenBrowser(string url)
        {
            opened.Add(url);
            Debug.Log("PlatformUtilPlugin OpenBrowser: " + url);
        }

        public int GetDialogStatus()
        {
            return dialogStatus;
        }

        public void OpenDialog(string title, string msg, string button1, string button2)
        {
            dialog = new[] { title, msg, button1, button2 ?? "" };
            dialogStatus = DIALOG_OPEN;
            Debug.Log("PlatformUtilPlugin OpenDialog: " + title + " / " + msg + " [" + button1 + "]" + (string.IsNullOrEmpty(button2) ? "" : " [" + button2 + "]"));
            UnityPlayer.UnitySendMessage(target, "_CallbackDialog", DIALOG_OPEN.ToString());
        }

        public void CloseDialog()
        {
            if (dialog != null) Debug.Log("PlatformUtilPlugin CloseDialog: " + dialog[0]);
            dialog = null;
            dialogStatus = DIALOG_INIT;
        }

        /// <summary>The user taps button 1 or 2 of the open dialog. False when no dialog shows that button.</summary>
        public static bool PressButton(int button)
        {
            PlatformUtilPlugin p = live.LastOrDefault(i => i.dialog != null);
            if (p == null || button < 1 || button > 2 || p.dialog[button + 1] == "") return false;
            Debug.Log("PlatformUtilPlugin button " + button + ": " + p.dialog[button + 1]);
            p.dialog = null;
            p.dialogStatus = button == 1 ? DIALOG_BUTTON1 : DIALOG_BUTTON2;
            UnityPlayer.UnitySendMessage(p.target, "_CallbackDialog", p.dialogStatus.ToString());
            return true;
        }

        public void OpenMenu(string gameObjectName)
        {
            menuTarget = gameObjectName;
            Debug.Log("PlatformUtilPlugin OpenMenu");
        }

        /// <summary>The user picks an item of the open menu, e.g. "quit". False when no menu is open.</summary>
        public static bool ChooseMenu(string item)
        {
            PlatformUtilPlugin p = live.LastOrDefault(i => i.menuTarget != null);
            if (p == null) return false;
            string to = p.menuTarget;
            p.menuTarget = null;
            Debug.Log("PlatformUtilPlugin menu: " + item);
            UnityPlayer.UnitySendMessage(to, "CallFromAndroidMenu", item);
            return true;
        }

        /// <summary>The files that an Android root check looks for, looked for on this machine.</summary>
        public bool IsRooted()
        {
            return suPaths.Any(File.Exists);
        }

        public void ShowProgress()
        {
            Debug.Log("PlatformUtilPlugin ShowProgress");
            UnityPlayer.UnitySendMessage(target, "_ProgressFinished", "show");
        }

        public void HideProgress()
        {
            Debug.Log("PlatformUtilPlugin HideProgress");
            UnityPlayer.UnitySendMessage(target, "_ProgressFinished", "hide");
        }

        /// <summary>Fades an overlay of colour r,g,b from alpha fA to tA (0..255) over dur ms of game time, then
        /// answers _FadeCallback with the alpha reached.</summary>
        public void FadeOn(int r, int g, int b, int fA, int tA, int dur)
        {
            Debug.Log("PlatformUtilPlugin FadeOn: rgb(" + r + "," + g + "," + b + ") " + fA + " -> " + tA + " in " + dur + " ms");
            fadeAlpha = tA;
            fadeEnd = Time.time + dur / 1000f;
            if (!fading) Engine.onFrame += FadeStep;
            fading = true;
        }

        void FadeStep()
        {
            if (Time.time < fadeEnd - 1e-4f) return;
            Engine.onFrame -= FadeStep;
            fading = false;
            UnityPlayer.UnitySendMessage(target, "_FadeCallback", fadeAlpha.ToString());
        }

        public void FadeOff()
        {
            Debug.Log("PlatformUtilPlugin FadeOff");
            if (fading) Engine.onFrame -= FadeStep;
            fading = false;
        }

        public string GetLaunchURL()
        {
            return launchUrl;
        }

        public void ClearLaunchURL()
        {
            launchUrl = null;
        }

        public void ClipboardSet(string str)
        {
            clipboard = str;
        }

        public string ClipboardGet()
        {
            return clipboard;
        }

        /// <summary>Free bytes on the disk that holds path (or its nearest existing parent).</summary>
        public long GetAvailableStorage(string path)
        {
            string dir = Path.GetFullPath(path);
            while (!Directory.Exists(dir)) dir = Path.GetDirectoryName(dir);
            return new DriveInfo(dir).AvailableFreeSpace;
        }

        /// <summary>The hypervisor's vendor when this machine is a virtual one, else "Android".</summary>
        public string GetEmulator()
        {
            bool virtualMachine = File.Exists("/proc/cpuinfo") && File.ReadLines("/proc/cpuinfo").Any(l => l.StartsWith("flags") && l.Split(' ').Contains("hypervisor"))
                || File.Exists("/sys/hypervisor/type") || (ReadLine("/proc/device-tree/compatible") ?? "").Contains("dummy-virt");
            if (!virtualMachine) return "Android";
            string vendor = ReadLine("/sys/class/dmi/id/sys_vendor");
            return string.IsNullOrEmpty(vendor) ? "Emulator" : vendor;
        }

        /// <summary>0..1 from the battery's capacity; a machine without a battery runs on mains and counts as full.</summary>
        public float GetBatteryLevel()
        {
            foreach (string d in PowerSupplies())
                if (ReadLine(Path.Combine(d, "type")) == "Battery")
                {
                    int cap;
                    if (int.TryParse(ReadLine(Path.Combine(d, "capacity")), out cap)) return cap / 100f;
                }
            return 1f;
        }

        /// <summary>As Android's BatteryManager: 0 on battery, 1 mains (AC), 2 USB, 4 wireless. Mains when the
        /// machine has no battery.</summary>
        public int GetBatteryPlug()
        {
            bool battery = false;
            foreach (string d in PowerSupplies())
            {
                string type = ReadLine(Path.Combine(d, "type"));
                if (type == "Battery") { battery = true; continue; }
                if (ReadLine(Path.Combine(d, "online")) != "1") continue;
                if (type == "Mains") return 1;
                if (type != null && type.StartsWith("USB")) return 2;
                if (type == "Wireless") return 4;
            }
            return battery ? 0 : 1;
        }

        static IEnumerable<string> PowerSupplies()
        {
            const string root = "/sys/class/power_supply";
            return Directory.Exists(root) ? Directory.GetDirectories(root) : new string[0];
        }

        static string ReadLine(string file)
        {
            try { return File.Exists(file) ? File.ReadAllText(file).Trim() : null; }
            catch (IOException) { return null; }
        }
    }
}
