using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using jp.epics.googleplay;
using jp.epics.networkstatus;
using jp.epics.unityplatformutil;
using UnityEngine;
using Xunit;

// The platform, network, store, share and notification objects as the game calls them, over the stand-ins of
// their Android plugins, frames running.
public class AndroidPluginTests
{
	readonly List<string> logs = new List<string>();

	/// <summary>
	/// xUnit builds a new instance for each test, so this reset runs before every test and clears
	/// the engine's static state left by the previous one.
	/// </summary>
	public AndroidPluginTests()
	{
		Engine.Reset();
	}

	/// <summary>
	/// The callback's arguments are Unity's condition, stack trace and log type, so an entry reads
	/// like "Warning:MemoryPurge: …". The handler is removed in finally, so a failing assertion
	/// inside run leaves no listener behind. The list returned is the logs field itself, so
	/// assertions made after Capture still see the entries.
	/// </summary>
	List<string> Capture(Action run)
	{
		logs.Clear();
		Application.LogCallback cb = (c, s, t) => logs.Add(t + ":" + c);
		Application.logMessageReceived += cb;
		try { run(); } finally { Application.logMessageReceived -= cb; }
		return logs;
	}

	static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Frame(); }

	/// <summary>
	/// Init is called at once, because the facts read below depend on it. A second name lets a test
	/// create a second, independent object.
	/// </summary>
	static PlatformUtilObject Platform(string name = "Platform")
	{
		PlatformUtilObject p = new GameObject(name).AddComponent<PlatformUtilObject>();
		p.Init();
		return p;
	}

	[Fact]
	public void PlatformFactsDialogFadeBatteryClipboard()
	{
		// The launch URL comes from this variable. The finally below clears it so that no other
		// test sees it.
		Environment.SetEnvironmentVariable("ANDROID_LAUNCH_URL", "noah://compe?id=7");
		try {
			Capture(() => {
				PlatformUtilObject p = Platform();
				string id = p.GetUniqID();
				Assert.Matches("^[0-9a-f]{32}$", id);
				Assert.Equal(id, Platform("Platform2").GetUniqID());          // made once, kept in local storage
				string mac = p.GetMacAddress();
				Assert.True(mac == null || System.Text.RegularExpressions.Regex.IsMatch(mac, "^([0-9a-f]{2}:){5}[0-9a-f]{2}$"), mac);
				Assert.Equal(Application.persistentDataPath + "/", p.GetLocalStragePath());
				Assert.True(Directory.Exists(p.GetLocalTemporaryPath()));
				// The available storage must be positive and no larger than the drive that holds
				// persistentDataPath.
				Assert.InRange(p.GetAvailableStorage(), 1, new DriveInfo(Application.persistentDataPath).TotalSize);
				Assert.NotEqual("", p.GetAppVersion());

				var dialog = new List<PLATFORM_DIALOG_STATUS>();
				p.OpenDialog(s => dialog.Add(s), "Title", "Message", "OK", "Cancel");
				Frames(1);
				Assert.True(PlatformUtilPlugin.PressButton(1));
				Frames(1);
				Assert.Equal(new[] { PLATFORM_DIALOG_STATUS.OPEN, PLATFORM_DIALOG_STATUS.BUTTON1 }, dialog);

				var alpha = new List<float>();
				// The fade lasts 0.5 s. At 14 frames, about 0.47 s, it is not yet finished; after
				// 4 more frames, about 0.6 s, the callback has fired exactly once, with the final
				// alpha of 1.
				p.FadeOn(Color.black, 0f, 1f, 0.5f, a => alpha.Add(a));
				Frames(14);
				Assert.Empty(alpha);                                // still fading at 0.47 s
				Frames(4);
				Assert.Equal(new[] { 1f }, alpha);

				p.GetBatteryStatusStart();
				Frames(1);
				Assert.InRange(p.GetBatteryLevel(), 0.001f, 1f);
				Assert.Contains(p.GetBatteryPlug(), new[] { 0, 1, 2, 4 });
				p.GetBatteryStatusStop();

				p.SetClipboard("HOLE 7");
				Assert.Equal("HOLE 7", p.GetClipboard());
				Assert.Equal("noah://compe?id=7", p.GetLaunchURL());
				p.ClearLaunchURL();
				Assert.Null(p.GetLaunchURL());
				p.OpenBrowser("http://localhost/news");
				p.MemoryPurge();
			});
		} finally { Environment.SetEnvironmentVariable("ANDROID_LAUNCH_URL", null); }
		// These checks run after Capture returns and use the logs it kept.
		Assert.Contains("Log:PlatformUtilPlugin OpenBrowser: http://localhost/news", logs);
		Assert.Equal(2, logs.Count(l => l.StartsWith("Warning:MemoryPurge:")));
	}

	[Fact]
	public void BackButtonAndMenuOpenTheQuitDialog()
	{
		PlatformUtilObject p = Platform();
		int back = 0;
		p.SetBackButtonCallback = () => back++;
		// The escape key-up stands for Android's back button. After two frames the callback has
		// run once and the quit dialog is open, so Cancel can be pressed.
		Input.SetKeyUp("escape");
		Frames(2);
		Assert.Equal(1, back);
		Assert.True(PlatformUtilPlugin.PressButton(2));      // Cancel closes the dialog
		Frames(2);
		Assert.False(Engine.quitRequested);
		Assert.False(PlatformUtilPlugin.PressButton(1));     // no dialog left

		// With the back button disabled, escape neither opens a dialog nor calls the callback.
		p.IsEnableBackButton = false;
		Input.SetKeyUp("escape");
		Frames(2);
		Assert.False(PlatformUtilPlugin.PressButton(1));
		Assert.Equal(1, back);

		p.OpenMenu();
		Assert.True(PlatformUtilPlugin.ChooseMenu("quit"));
		Frames(2);
		Assert.True(PlatformUtilPlugin.PressButton(1));      // Quit
		Frames(1);
		Assert.True(Engine.quitRequested);
	}

	[Fact]
	public void ProgressWaitsForAllSourcesAndTheNativeAnswer()
	{
		Capture(() => {
			PlatformUtilObject p = Platform();
			p.ShowProgress(PLATFORM_PROGRESS_INDEX.NATIVE);
			p.ShowProgress(PLATFORM_PROGRESS_INDEX.WEBVIEW);
			Frames(1);
			Assert.False(p.IsProgress());                        // shown once the native side answers
			Frames(1);
			Assert.True(p.IsProgress());
			p.HideProgress(PLATFORM_PROGRESS_INDEX.NATIVE);      // WEBVIEW still shows it
			Frames(45);
			Assert.True(p.IsProgress());
			p.HideProgress(PLATFORM_PROGRESS_INDEX.WEBVIEW);     // clears every source; hides after a second
			Frames(5);
			p.ShowProgress(PLATFORM_PROGRESS_INDEX.NATIVE);      // a show during that second drops the hide
			Frames(45);
			Assert.True(p.IsProgress());
			Assert.DoesNotContain("Log:PlatformUtilPlugin HideProgress", logs);
			p.HideProgress(PLATFORM_PROGRESS_INDEX.WEBVIEW);
			Frames(25);
			Assert.True(p.IsProgress());
			Frames(10);
			Assert.False(p.IsProgress());
		});
		// Across the whole sequence the plugin is shown and hidden exactly once. Repeated shows
		// while the indicator is up and the dropped hide never reach it.
		Assert.Equal(1, logs.Count(l => l == "Log:PlatformUtilPlugin ShowProgress"));
		Assert.Equal(1, logs.Count(l => l == "Log:PlatformUtilPlugin HideProgress"));
	}

	[Fact]
	public void NetworkReachabilityAndErrorAfterTenSecondsOffline()
	{
		NetworkStatusObject n = new GameObject("Network").AddComponent<NetworkStatusObject>();
		// Before Init, the object reports NotReachable and a signal strength of -1.
		Assert.Equal(ReachabilityStatus.NotReachable, n.GetReachability());
		Assert.Equal(-1, n.GetSignalStrength());
		n.Init();
		// After Init, reachability follows the real network state of this machine.
		Assert.Equal(NetworkInterface.GetIsNetworkAvailable(), n.GetReachability() != ReachabilityStatus.NotReachable);
		Assert.InRange(n.GetSignalStrength(), 0, 100);
		int errors = 0;
		NetworkStatusPlugin.SetAirplaneMode(true);
		try {
			Assert.Equal(ReachabilityStatus.NotReachable, n.GetReachability());
			Assert.Equal(0, n.GetSignalStrength());
			// The callback counts error reports. With airplane mode on, the first report comes on
			// the 20th offline poll, as the checks below show.
			n.GetReachabilityStatusStart(() => errors++);
			Frames(280);                                         // 9.3 s offline
			Assert.Equal(0, errors);
			Frames(20);                                          // the 20th offline poll, at 9.5 s
			Assert.Equal(1, errors);
			Assert.Equal(ReachabilityStatus.NotReachable, n.currentReachabilityStatus);
			n.GetReachabilityStatusStop();
			Frames(60);
			Assert.Equal(1, errors);                             // polling ended
			n.GetReachabilityStatusStop();                       // a Stop with no poll running
			n.GetReachabilityStatusStart(() => errors++);
			Frames(10);
			n.GetReachabilityStatusStop();
			n.GetReachabilityStatusStart(() => errors++);        // again while the old poll still waits
			Frames(280);
			Assert.Equal(1, errors);                             // one poller, started afresh
			Frames(20);
			Assert.Equal(2, errors);
		} finally { NetworkStatusPlugin.SetAirplaneMode(false); }
	}

	[Fact]
	public void StoreAnswersUnpaidUnlessTheUserPaid()
	{
		ShopObject s = new GameObject("Shop").AddComponent<ShopObject>();
		Assert.False(s.isVerifyPurchase());                     // no plugin: not verified
		s.Init("[{\"item_code\":\"coin100\",\"num\":100,\"name\":\"100 coins\"},{\"item_code\":\"coin500\",\"num\":500,\"name\":\"500 coins\"}]");
		s.SetBaseUrl("http://localhost/shop", "jp.epics.");
		s.SetMessage("Thanks", "Canceled", "Error", "Shop");
		s.SetActive(1);
		Assert.Equal(1, s.GetActive());
		Frames(1);
		// Buy returns 0 for an item that was not paid for. After MarkPurchase it returns 1, and
		// only then does VerifyPurchase leave the purchase verified.
		Assert.Equal(0, s.Buy("coin100", "session1"));
		s.VerifyPurchase("session1");
		Assert.False(s.isVerifyPurchase());
		ShopPlugin.MarkPurchase("coin500");
		Assert.Equal(1, s.Buy("coin500", "session2"));
		s.VerifyPurchase("session2");
		Assert.True(s.isVerifyPurchase());
		// The currency code follows the region of the machine that runs the test.
		Assert.Equal(RegionInfo.CurrentRegion.ISOCurrencySymbol, s.getCurrencyCode());
	}

	[Fact]
	public void EmptyItemListIsLoggedAndLeavesTheStoreOff()
	{
		ShopObject s = new GameObject("Shop").AddComponent<ShopObject>();
		// An empty item list gives exactly one error log. Buy and GetActive then return -1, and
		// the currency code stays null.
		Capture(() => s.Init("[]"));
		Assert.Single(logs, l => l.StartsWith("Error:"));
		Assert.Equal(-1, s.Buy("coin100", "session"));
		Assert.Equal(-1, s.GetActive());
		Assert.False(s.isVerifyPurchase());
		Assert.Null(s.getCurrencyCode());
	}

	[Fact]
	public void ShareWithAndWithoutAnImage()
	{
		string img = Path.Combine(Application.temporaryCachePath, "share.png");
		// A few bytes are enough here: only the file's existence matters to Share.
		File.WriteAllBytes(img, new byte[] { 0x89, 0x50, 0x4e, 0x47 });
		SnsObject sns = new GameObject("Sns").AddComponent<SnsObject>();
		sns.Init();
		Capture(() => {
			sns.Share(new Dictionary<string, string> { { "text", "Birdie!" }, { "img", img } });
			sns.Share(new Dictionary<string, string> { { "text", "Par" }, { "img", img + ".missing" } });
			Frames(1);
		});
		string[] shared = logs.Where(l => l.StartsWith("Log:SnsPlugin Share: ")).ToArray();
		Assert.Equal(2, shared.Length);
		// The first share carries the full path of the existing image and the facebook flag. The
		// second, whose file is missing, sends the image as null.
		Assert.Contains("\"img\":\"" + Path.GetFullPath(img) + "\"", shared[0]);
		Assert.Contains("\"facebook\":\"1\"", shared[0]);
		Assert.Contains("\"img\":null", shared[1]);
	}

	[Fact]
	public void NotificationsPostWhenDueAndSoundsLog()
	{
		LocalNotify n = new GameObject("Notify").AddComponent<LocalNotify>();
		// The epoch is taken in local time, like the DateTime.Now values below, so an hour later
		// gives 3600 in any time zone.
		DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).ToLocalTime();
		Assert.Equal(3600, n.getUnixTime(epoch.AddHours(1)));
		n.Init();
		Capture(() => {
			// The push due two hours ago is posted as #1 within the frames. The future one, #2, is
			// never posted, and the cancel clears only it.
			n.addLocalPush(DateTime.Now.AddHours(-2), "se_ok.wav", "Daily bonus", "Come back!");
			n.addLocalPush(DateTime.Now.AddHours(2), "", "Tournament", "Starts soon");
			Frames(2);
			n.cancelALlLocalPush();
			n.play("bgm_title.ogg");
			n.stop();
			n.addLocalPush(DateTime.Now.AddHours(3), "", "Gift", "Waiting");
			n.play("se_ok.wav");
			// The third push is cleared even though a sound was played after it was added.
			n.cancelALlLocalPush();                              // a sound played in between
		});
		Assert.Contains("Log:LocalNotificationPlugin posted #1: Daily bonus / Come back! (sound se_ok.wav)", logs);
		Assert.DoesNotContain(logs, l => l.Contains("posted #2"));
		Assert.Contains("Log:LocalNotificationPlugin cleared #2", logs);
		Assert.DoesNotContain("Log:LocalNotificationPlugin cleared #1", logs);
		Assert.Contains("Log:LocalNotificationPlugin play bgm_title.ogg", logs);
		Assert.Contains("Log:LocalNotificationPlugin stop bgm_title.ogg", logs);
		Assert.Contains("Log:LocalNotificationPlugin cleared #3", logs);
	}
}
