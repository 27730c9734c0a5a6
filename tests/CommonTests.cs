/*
 * Checks Common's static helpers and the ClassDef and ConstData types by setting their public
 * fields and reading results. Each test starts from Engine.Reset. Capture records Unity log
 * messages as "type:text" while an action runs. Gear builds a gear record from a kind, a distance
 * in yards and the lie statuses it lists. The tests cover club choice by lie and distance, hole
 * and flag placement with wind, text and JSON helpers, copies of shot records, a LoadCache
 * download from a local HttpListener, and logging.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using UnityEngine;
using Xunit;

// Common, ClassDef, ConstData, LoadCache, SocialPlatformPlugin and LitThrowLog.
public class CommonTests
{
	/// <summary>
	/// The handler is removed in finally, so a throwing action never leaves it attached. Unity
	/// passes condition, stack trace and type, in that order, so entries read like
	/// "Warning:thrown".
	/// </summary>
	static List<string> Capture(Action run)
	{
		var logs = new List<string>();
		Application.LogCallback cb = (c, s, t) => logs.Add(t + ":" + c);
		Application.logMessageReceived += cb;
		try { run(); } finally { Application.logMessageReceived -= cb; }
		return logs;
	}

	/// <summary>
	/// Each listed stat becomes an ImpactGauge; the club-choice test reads these as the lie
	/// statuses a gear is listed for.
	/// </summary>
	static ClassDef.GearInfomation Gear(int kind, float yards, params int[] stats)
	{
		var g = new ClassDef.GearInfomation { gearKind = kind, gearPerformance = yards };
		g.StatImpactMatrix = Array.ConvertAll(stats, s => new ClassDef.ImpactGauge { stat = s });
		return g;
	}

	public CommonTests() { Engine.Reset(); }

	[Fact]
	public void ClubChoiceAndShotSetUp()
	{
		// Five gears of 250, 160, 140, 90 and 30 yd. Lie 5 is listed by the first three, and lie 9
		// by gears 1, 2 and 3.
		Common.gearData = new[] { Gear(0, 250, 5, 6), Gear(13, 160, 5, 9), Gear(14, 140, 5, 9), Gear(18, 90, 9), Gear(24, 30, 3) };
		Common.vec3_cupPosition = new Vector3(0, 1, 0);
		// Positions are in metres: 150 / 1.0936133 is 150 yd, taken from the cup's xz origin.
		Common.ball_LastPos = new Vector3(0, 0, 150 / 1.0936133f);
		Common.ball_Lastst = 5;
		// At 150 yd the choices are 250, 160 and 140; 160 goes past least, so index 1.
		Assert.Equal(1, Common.GetAppropriateGear());            // 160 yd overshoots least at 150 yd
		Common.ball_LastPos = new Vector3(0, 0, 300 / 1.0936133f);
		Assert.Equal(0, Common.GetAppropriateGear());            // all short: the longest
		Common.ball_Lastst = 9;
		Common.ball_LastPos = new Vector3(0, 0, 120 / 1.0936133f);
		Assert.Equal(3, Common.GetAppropriateGear());            // bunker: the sand wedge's priority beats a closer fit
		Common.ball_Lastst = 7;
		Assert.Equal(3, Common.GetAppropriateGear());            // no club lists the rough: second to last
		Common.ball_Lastst = 3;
		Assert.True(Common.isBallOnGreen());
		Assert.Equal(4, Common.GetAppropriateGear());            // on the green: the putter

		Common.ball_LastPos = new Vector3(3, 0.5f, 4);
		// Only x and z count: from the cup at (0, 1, 0) to (3, 0.5, 4), √(9 + 16) = 5.
		Assert.Equal(5f, Common.cupToBallPlaneDistance(), 4);
		// Cup height minus ball height plus 0.1545: 1 - 0.5 + 0.1545 = 0.6545.
		Assert.Equal(1f - 0.5f + 0.1545f, Common.cupBallElevation(), 4);
		Common.ball = new GameObject("ball").transform;
		Common.ball.localPosition = new Vector3(0, 1, 2);
		// This distance uses the ball transform's local position (0, 1, 2), not ball_LastPos,
		// giving 2 from the cup.
		Assert.Equal(2f, Common.cupToBallDistance(), 4);
		Common.ball_Firstst = 5;
		Assert.False(Common.isBallNowGreen());

		Common.shot_info = new ClassDef.ShotInfo();
		Common.Gear = 2; Common.shotPower = 80; Common.shotLeftRight = -1; Common.shotDownUp = 2; Common.ballulerAngles = new Vector3(0, 30, 0);
		// With false, gear, power, left/right, down/up and the ball's y angle are copied into
		// shot_info unchanged.
		Common.setPlayInfo(false);
		Assert.Equal(new object[] { 2, 80f, -1f, 2f, 30f }, new object[] { Common.shot_info.nGearIdx, Common.shot_info.fPower, Common.shot_info.fLRRange, Common.shot_info.fUDRange, Common.shot_info.fShotDir });
		Common.ball_LastPos = new Vector3(0, 0, 15 / 1.0936133f); // 15 yd of a 30 yd putter
		// With true, power follows the distance: 15 yd on the 30 yd putter (gear 4) gives 50.
		Common.setPlayInfo(true);
		Assert.Equal(50f, Common.shot_info.fPower, 2);
		Common.ball_LastPos = new Vector3(0, 0, 100);
		Common.setPlayInfo(true);
		// 100 m is about 109 yd, far beyond 30, and the power comes out at 100 and no higher.
		Assert.Equal(100f, Common.shot_info.fPower);
	}

	[Fact]
	public void HoleObjectsAndTheWindOnTheFlag()
	{
		var parent = new GameObject("Hole").transform;
		var cup = GameObject.CreateAsset("Cup");
		Common.vec3_cupPosition = new Vector3(10, 2, 30);
		Common.setCupObject(cup, parent);
		Assert.Same(parent, Common.cupObject.transform.parent);
		// The cup is parented to the hole, scaled by 13 and placed at vec3_cupPosition.
		Assert.Equal(new Vector3(13, 13, 13), Common.cupObject.transform.localScale);
		Assert.Equal(Common.vec3_cupPosition, Common.cupObject.transform.localPosition);
		Common.setPinObject(GameObject.CreateAsset("Pin"), parent, new Vector3(1, 2, 3));
		Assert.Equal(new Vector3(1, 2, 3), Common.cupPinObject.transform.localPosition);

		var flag = GameObject.CreateAsset("Flag");
		var cloth = new GameObject("Cloth");
		cloth.transform.parent = flag.transform;
		cloth.AddComponent<Cloth>();
		var smr = cloth.AddComponent<SkinnedMeshRenderer>();
		smr.sharedMaterial = new Material(Shader.Create("Flag"));
		var tex = new Texture2D(4, 4);
		Common.wind = new Vector3(0, 0, 90);
		Common.windPower = 3;
		Common.setFlagObject(flag, parent, tex);
		var c = Common.cupFlagObject.GetComponentInChildren<Cloth>(true);
		Assert.NotNull(c);
		// Wind power 3 gives a magnitude of 7 here, and power 30 below gives 20, so the force is
		// held within both bounds.
		Assert.Equal(new Vector3(-7, 0, 0), c.externalAcceleration);  // turned -90 degrees, at least 7
		Assert.Equal(new Vector3(0, 0, 5), c.randomAcceleration);
		Assert.False(Common.cupFlagObject.activeSelf);
		// The flag is left inactive, 2 up from the cup, facing 270 degrees.
		Assert.Equal(Common.vec3_cupPosition + Vector3.up * 2, Common.cupFlagObject.transform.localPosition);
		Assert.Equal(270f, Common.cupFlagObject.transform.eulerAngles.y, 2);
		Assert.Same(tex, c.GetComponent<SkinnedMeshRenderer>().material.mainTexture);
		Common.windPower = 30;
		Common.setFlagObject(flag, parent, null);
		// Passing null as texture still rebuilds the flag's wind.
		Assert.Equal(20f, Common.cupFlagObject.GetComponentInChildren<Cloth>(true).externalAcceleration.magnitude, 3);

		var map = new GameObject("Map");
		var green = new GameObject("Green");
		green.transform.parent = new GameObject("HoleModels") { }.transform;
		green.transform.parent.parent = map.transform;
		// Green bounds span (-1, 0, -2) to (3, 1, 4), whose centre is (1, 0.5, 1). The green sits
		// under Map/HoleModels.
		green.AddComponent<MeshFilter>().mesh.vertices = new[] { new Vector3(-1, 0, -2), new Vector3(3, 1, 4) };
		green.AddComponent<MeshRenderer>();
		var ball = new GameObject("HightMapBall");
		Common.mapData = map;
		Common.calcMapCameraPosition();
		Assert.Equal(new Vector3(1, 0.5f, 1), Common.boundsGreen.center);
		Assert.Same(ball, Common.HightMapBall);
		// The height map ball is found by its name and deactivated.
		Assert.False(ball.activeSelf);
	}

	[Fact]
	public void TextAndJsonHelpers()
	{
		Assert.Equal(new[] { "+3", "±0", "-2" }, new[] { Common.score2text(3), Common.score2text(0), Common.score2text(-2) });
		// Ranks 11 to 13 take "th", while 21 takes "st" and 112 takes "th"; rank 0 gives "---"
		// whatever the language.
		Assert.Equal(new[] { "---", "1st", "2nd", "3rd", "4th", "11th", "12th", "13th", "21st", "112th", "5位" },
			new[] { Common.rank2ordinal(0, "English"), Common.rank2ordinal(1, ""), Common.rank2ordinal(2, ""), Common.rank2ordinal(3, ""), Common.rank2ordinal(4, ""),
				Common.rank2ordinal(11, ""), Common.rank2ordinal(12, ""), Common.rank2ordinal(13, ""), Common.rank2ordinal(21, ""), Common.rank2ordinal(112, ""), Common.rank2ordinal(5, "Japanese") });

		string reply = "{\"status\":\"ok\",\"list\":[1,2],\"info\":{\"a\":{\"b\":1}},\"n\":3}";
		// With true, the bracketed value is returned; an absent key gives null.
		Assert.Equal("[1,2]", Common.jsonCutter(reply, "list", true));
		Assert.Equal("{\"a\":{\"b\":1}", Common.jsonCutter(reply, "info", true));
		// With false, the text is returned from the value's start onward.
		Assert.StartsWith("\"ok\",", Common.jsonCutter(reply, "status", false));
		Assert.Null(Common.jsonCutter(reply, "none", true));

		string json = "{\"user\":{\"id\":7,\"name\":\"aki\",\"flags\":{\"on\":true},\"score\":1.5},\"on\":\"x\",\"tags\":[\"a\",2,{\"z\":1}]}";
		Assert.Equal("7", Common.GetVal(json, "id"));
		Assert.Equal("aki", Common.GetVal(json, "name"));
		Assert.Equal("1.5", Common.GetVal(json, "score"));
		Assert.Equal("x", Common.GetVal(json, "on"));       // the bool at depth 2 is passed over
		Assert.Null(Common.GetVal(json, "missing"));
		// Array items come back as strings; for the object item, its inner value "1" is returned.
		Assert.Equal(new List<string> { "a", "2", "1" }, Common.GetArray(json, "tags"));
		// A key whose value is not an array gives an empty list; a missing key gives null.
		Assert.Empty(Common.GetArray(json, "name"));
		Assert.Null(Common.GetArray(json, "missing"));

		Common.assetBundleVersion = null;
		// Versions are looked up by the file name after the last slash; no table, or no entry,
		// gives 0.
		Assert.Equal(0, Common.getAssetBundleVersion("http://host/a/map01.unity3d"));
		Common.assetBundleVersion = new Dictionary<string, int> { { "map01.unity3d", 4 } };
		Assert.Equal(4, Common.getAssetBundleVersion("http://host/a/map01.unity3d"));
		Assert.Equal(0, Common.getAssetBundleVersion("http://host/a/map02.unity3d"));

		// GetTempFileName creates the file, so one request succeeds while the ".missing" one
		// fails.
		string file = Path.GetTempFileName();
		var ok = new WWW("file://" + file);
		var bad = new WWW("file://" + file + ".missing");
		while (!ok.isDone || !bad.isDone) System.Threading.Thread.Sleep(5);
		Assert.False(Common.wwwCheck(ok, null, null));
		// wwwCheck returns false on success and true on an error, here with a dialog parent given.
		Assert.True(Common.wwwCheck(bad, null, new GameObject("dialog").transform));
	}

	[Fact]
	public void GameRecordsAndPanelTitles()
	{
		var a = new ClassDef.ShotInfo { nCrs = 1, nHol = 2, nShotCnt = 3, nGearIdx = 4, fPower = 5, fShotDir = 6, fLRRange = 7, fUDRange = 8 };
		a.aItem[3] = 1;
		// The copy gets its own aItem array: setting b's item 3 to 9 leaves a's at 1, and both
		// have 12 items.
		var b = new ClassDef.ShotInfo(a);
		b.aItem[3] = 9;
		Assert.Equal(new object[] { 1, 2, 3, 4, 5f, 6f, 7f, 8f, 1, 12 }, new object[] { b.nCrs, b.nHol, b.nShotCnt, b.nGearIdx, b.fPower, b.fShotDir, b.fLRRange, b.fUDRange, a.aItem[3], b.aItem.Length });
		var replay = new ClassDef.ShotReplay();
		Assert.Equal(12, replay.reqest_data.aItem.Length);
		Assert.NotNull(replay.result_data);

		var list = new ClassDef.Playlist { list = new[] { new ClassDef.CompeInfo { id = 5, kind_flg = 1, name = "a" }, new ClassDef.CompeInfo { id = 5, kind_flg = 2, name = "b" } } };
		// Both id and kind_flg must match; the same id with another kind gives null.
		Assert.Equal("b", list.FindCompe(5, 2).name);
		Assert.Null(list.FindCompe(5, 3));

		var g = new ClassDef.ImpactGauge { stat = 5, fAlphaRngStt = 1, fAlphaRngEnd = 2, fBetaRngStt = 3, fBetaRngEnd = 4, fWRngStt = 5, fWRngEnd = 6 };
		var copy = new ClassDef.ImpactGauge();
		copy.Copy(g);
		Assert.Equal(new[] { 5f, 1, 2, 3, 4, 5, 6 }, new[] { copy.stat, copy.fAlphaRngStt, copy.fAlphaRngEnd, copy.fBetaRngStt, copy.fBetaRngEnd, copy.fWRngStt, copy.fWRngEnd });

		Assert.Equal("タイトル", ConstData.pnlNameJP[ConstData.NATIVE_PANEL_STATE.TITLE]);
		Assert.Equal(ConstData.pnlNameJP.Count, ConstData.pnlNameEN.Count);
		// Both panel name tables cover every NATIVE_PANEL_STATE value.
		Assert.Equal(Enum.GetValues(typeof(ConstData.NATIVE_PANEL_STATE)).Length, ConstData.pnlNameEN.Count);
		Assert.Equal("", ConstData.pnlNameEN[ConstData.NATIVE_PANEL_STATE.HOLEOUT]);

		object user = "u";
		var cc = new ConnectContainer(ref user);
		// A new container starts with no error and empty post and session collections, holding the
		// object passed by ref.
		Assert.Equal(new object[] { "u", false, ConnectContainer.ErrorTypeID.None, 0, 0 }, new object[] { cc.userObject, cc.isError, cc.errorType, cc.post.Count, cc.sessionID.Count });
	}

	[Fact]
	public void LoadCacheDownloadsFromTheServerThenCallsBack()
	{
		var listener = new HttpListener();
		// A random port from 20000 to 39999 makes clashes with other listeners unlikely. The
		// listener answers exactly one request and reports its path.
		int port = new System.Random().Next(20000, 40000);
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		var served = listener.GetContextAsync().ContinueWith(t =>
		{
			byte[] body = Encoding.UTF8.GetBytes("cached");
			t.Result.Response.OutputStream.Write(body, 0, body.Length);
			t.Result.Response.Close();
			return t.Result.Request.Url.AbsolutePath;
		});
		try
		{
			int called = 0;
			var cache = new GameObject("Cache").AddComponent<LoadCache>();
			cache.Load("http://127.0.0.1:" + port + "/maps/hole1.dat");
			// The callback is set after Load is called and must still fire exactly once.
			cache.SetCallBack(() => called++);
			// Frames are stepped until the callback fires, at most 300 times with 10 ms sleeps.
			for (int i = 0; i < 300 && called == 0; i++) { Engine.Frame(); System.Threading.Thread.Sleep(10); }
			Assert.Equal(1, called);
			// Result blocks until the request has been served, then gives the path the cache asked
			// for.
			Assert.Equal("/maps/hole1.dat", served.Result);
		}
		finally { listener.Stop(); }
	}

	[Fact]
	public void AchievementsOnlyLogAndLitThrowLogWarns()
	{
		var social = new GameObject("SocialPlatformPlugin").AddComponent<SocialPlatformPlugin>();
		var logs = Capture(() =>
		{
			social.AddAchievement("first_eagle");
			com.unity3d.player.UnityPlayer.UnitySendMessage("SocialPlatformPlugin", "AddAchievementCallback", "done");
			Engine.Frame();
			LitThrowLog.Log("thrown");
		});
		// Only two entries are expected. AddAchievement itself adds none; the callback logs at Log
		// level and LitThrowLog.Log logs at Warning level.
		Assert.Equal(new[] { "Log:AddAchievementCallback: done", "Warning:thrown" }, logs);
	}
}
