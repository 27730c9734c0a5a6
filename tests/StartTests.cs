/*
 * One test starts the example the way its first scene does: a camera tagged MainCamera and a
 * "Singleton" object, with avatar assets registered first. It then runs Engine.Run for one second.
 * Afterwards it checks the init log lines, the frame rate, the storage folders and the
 * 32-character unique ID. It also checks avatar loading, the shop's gating on the item list, and
 * that Noah's connect answer maps to Success.
 */
using System.Collections.Generic;
using System.IO;
using NoahUnity;
using UnityEngine;
using Xunit;

// The start as the example runs it: the first scene's camera and "Singleton", frames running.
public class StartTests
{
	[Fact]
	public void TheStartSetsEveryPartGoing()
	{
		Engine.Reset();
		AvatarAssets.Register();
		System.Collections.Hashtable connected = null;
		// The connect answer is kept in a local variable so the last assertion can read its result
		// once the frames have run.
		Noah.Instance.connectCallback = table => connected = table;
		var logs = new List<string>();
		Application.LogCallback cb = (c, s, t) => logs.Add(c);
		// The handler is removed in finally so that later tests do not keep adding to this list.
		Application.logMessageReceived += cb;
		try
		{
			var camera = new GameObject("Main Camera");
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();
			var singleton = new GameObject("Singleton").AddComponent<Singleton>();
			Engine.Run(1f);

			// Subset allows other log lines as well; each of these lines only has to appear at
			// least once.
			Assert.Subset(new HashSet<string>(logs), new HashSet<string> { "PlatformUtilPlugin Init: PlatformUtilObject", "NetworkStatusPlugin Init: NetworkStatusObject",
				"SNS Plugin", "LocalNotificationPlugin Init: LocalNotify", "LibPeltaTec Build ver 2016/0107" });
			Assert.Equal(30, Application.targetFrameRate);
			var platform = singleton.GetComponentInChildren<PlatformUtilObject>();
			string storage = platform.GetLocalStragePath();
			Assert.True(Directory.Exists(storage + "maps") && Directory.Exists(storage + "gears"));
			Assert.Equal(32, platform.GetUniqID().Length);

			Assert.NotNull(Common.gEngine.shot_test(0, 0, 0, 0, 0, 0, 0, 0));
			Assert.True(Object.FindObjectOfType<Avatar>().isLoaded);
			Assert.Equal("m01", Object.FindObjectOfType<Avatar>().GetCharacter());

			Assert.True(singleton.GetComponentInChildren<NetworkStatusObject>().GetSignalStrength() >= 0);
			var shop = singleton.GetComponentInChildren<ShopObject>();
			Assert.Equal(-1, shop.Buy("coin100", "s"));          // off until the server's item list comes
			shop.Init("[{\"item_code\":\"coin100\",\"num\":100,\"name\":\"100 coins\"}]");
			Assert.Equal(0, shop.Buy("coin100", "s"));           // unpaid
			Assert.False(shop.isVerifyPurchase());
			singleton.GetComponentInChildren<SnsObject>().Share(new Dictionary<string, string> { { "text", "hole in one" } });
			singleton.GetComponentInChildren<LocalNotify>().addLocalPush(System.DateTime.Now.AddHours(1), "se.ogg", "Golf", "Come back");
			// The table value is passed through Convert.ToInt32 because its stored type is not
			// fixed by the Hashtable.
			Assert.Equal(Noah.ResultState.Success, Noah.ConvertResultState(System.Convert.ToInt32(connected["result"])));
		}
		finally { Application.logMessageReceived -= cb; }
	}
}
