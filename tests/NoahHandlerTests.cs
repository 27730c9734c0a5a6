/*
 * These tests check that NoahHandler takes the messages the native side sends and passes them to
 * the callbacks, counters and lifecycle flags on Noah.Instance. EventTable expands the Events
 * string into pairs of method name and callback names, and the expected call order in the
 * assertions follows that table. SetCallbacks uses reflection to fill every callback field with a
 * recorder that appends to got. The constructor hooks the Unity log into log and warnings, and
 * Dispose unhooks it. Each test starts with Engine.Reset because the engine state is static, and
 * it runs Engine.Frame before asserting so the handler has already run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using com.unity3d.player;
using NoahUnity;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>NoahHandler on a GameObject, the frame loop running, events sent as the SDK's native side does.</summary>
public class NoahHandlerTests : IDisposable
{
	// Each event the native side sends, with the callbacks it feeds (the name before "Callback").
	const string Events = "OnCommit:commit OnConnect:connect OnDelete:delete OnGetPoint:getPoint OnGUID:GUID OnPurchased:purchased "
		+ "OnUsedPoint:usedPoint OnWidget:widget OnBannerView:getBannerView,showBannerView OnReview:review "
		+ "OnRewardView:getRewardView,showRewardView OnOffer:offer OnShop:shop "
		+ "NoahBannerWallViewControllerDidFnish:noahBannerWallViewControllerDidFnish "
		+ "NoahOfferViewControllerDidDisappear:noahOfferViewControllerDidDisappear";
	/// <summary>
	/// For example, "OnBannerView:getBannerView,showBannerView" becomes ("OnBannerView",
	/// ["getBannerViewCallback", "showBannerViewCallback"]), so one method can fan out to several
	/// callbacks.
	/// </summary>
	static IEnumerable<(string method, string[] callbacks)> EventTable()
	{
		return Events.Split(' ').Select(e => e.Split(':')).Select(p => (p[0], p[1].Split(',').Select(c => c + "Callback").ToArray()));
	}

	/// <summary>
	/// log keeps every message, warnings keeps only LogType.Warning messages, and got keeps one
	/// "field value" entry for each callback call.
	/// </summary>
	readonly List<string> log = new List<string>(), warnings = new List<string>(), got = new List<string>();
	public NoahHandlerTests() { Application.logMessageReceived += OnLog; }
	public void Dispose() { Application.logMessageReceived -= OnLog; }
	void OnLog(string condition, string stackTrace, LogType type)
	{
		log.Add(condition);
		if (type == LogType.Warning) warnings.Add(condition);
	}

	// Sets every callback on Noah.Instance to one recording "name what-it-got", or to null.
	void SetCallbacks(bool set)
	{
		// A table callback records its keys sorted and joined as k=v, so {"n":1} is recorded as
		// "commitCallback n=1", and a null table is recorded as "null". A text callback records
		// the raw string unchanged.
		foreach (FieldInfo f in typeof(Noah).GetFields(BindingFlags.Public | BindingFlags.Instance))
			if (f.FieldType == typeof(NoahCallback))
				f.SetValue(Noah.Instance, set ? (NoahCallback)(t => got.Add(f.Name + " " + (t == null ? "null"
					: string.Join(",", t.Keys.Cast<string>().OrderBy(k => k).Select(k => k + "=" + t[k]))))) : null);
			else if (f.FieldType == typeof(NoahTextCallback))
				f.SetValue(Noah.Instance, set ? (NoahTextCallback)(s => got.Add(f.Name + " " + s)) : null);
	}

	/// <summary>
	/// Runs two frames so the connect answer has already reached connectCallback before the caller
	/// sends any events.
	/// </summary>
	static NoahHandler StartHandler()
	{
		NoahHandler handler = new GameObject("Noah").AddComponent<NoahHandler>();
		Engine.Frame();	// Start connects
		Engine.Frame();	// the SDK answers through OnConnect
		return handler;
	}

	[Fact]
	public void ConnectsForwardsEachEventAndFollowsTheAppLifecycle()
	{
		Engine.Reset();
		Noah noah = Noah.Instance;
		SetCallbacks(true);
		NoahHandler.NoahDebug = true;
		GameObject go = new GameObject("Noah");
		go.AddComponent<NoahHandler>();
		// This first frame runs Start, which connects with the handler's keys, but the answer has
		// not arrived yet, so got is still empty.
		Engine.Frame();
		Assert.True(noah.Connected && noah.DebugMode);
		Assert.Equal(new[] { NoahHandler.consumer_key, NoahHandler.secret_key, NoahHandler.action_id }, new[] { noah.ConsumerKey, noah.SecretKey, noah.ActionId });
		Assert.Empty(got);
		Engine.Frame();
		Assert.Equal(new[] { "connectCallback result=0" }, got);

		got.Clear();
		// Events whose method starts with "On" arrive as parsed tables, which gives "n=1". The two
		// view-controller events reach text callbacks and keep the raw JSON.
		foreach (var e in EventTable()) UnityPlayer.UnitySendMessage("Noah", e.method, "{\"n\":1}");
		Engine.Frame();
		Assert.Equal(EventTable().SelectMany(e => e.callbacks.Select(c => c + (e.method.StartsWith("On") ? " n=1" : " {\"n\":1}"))), got);

		// A numeric result of 0 counts as success, so each message raises its counter by exactly
		// one.
		int offers = noah.OffersFromBanner, widgets = noah.WidgetViews;
		UnityPlayer.UnitySendMessage("Noah", "OnBannerClickOfferUnity", "{\"result\":0}");
		UnityPlayer.UnitySendMessage("Noah", "OnWidgetOpenUnity", "{\"result\":0}");
		Engine.Frame();
		Assert.Equal((offers + 1, widgets + 1), (noah.OffersFromBanner, noah.WidgetViews));

		// The log is cleared here so that the lifecycle assertion sees only the pause, resume and
		// destroy calls.
		log.Clear();
		Engine.Pause(true);
		Assert.True(noah.BannerClosed && noah.Suspended);
		Engine.Pause(false);
		Assert.False(noah.Suspended);
		Object.Destroy(go);
		Engine.Frame();
		Assert.True(noah.Suspended && noah.Closed && !noah.Connected);
		// The text is cut at '(' so only call names are compared. Pausing gives CloseBanner and
		// Suspend, resuming gives Resume and then Connect, and destroying gives Suspend and then
		// Close.
		Assert.Equal(new[] { "Noah.CloseBanner", "Noah.Suspend", "Noah.Resume", "Noah.Connect", "Noah.Suspend", "Noah.Close" },
			log.Where(l => l.StartsWith("Noah.")).Select(l => l.Split('(')[0]));
		// NoahDebug is static, so it is set back here to keep debug mode out of later tests.
		NoahHandler.NoahDebug = false;
	}

	[Fact]
	public void WithNoCallbackSetEachEventLogsUndefined()
	{
		Engine.Reset();
		SetCallbacks(false);
		StartHandler();
		foreach (var e in EventTable()) UnityPlayer.UnitySendMessage("Noah", e.method, "{}");
		Engine.Frame();
		// The expected list starts with connectCallback because StartHandler's connect answer also
		// finds no callback. The whole warning list is compared, so no other warning may appear.
		Assert.Equal(new[] { "connectCallback" }.Concat(EventTable().SelectMany(e => e.callbacks)).Select(c => "Undefined " + c), warnings);
	}

	[Fact]
	public void OfferAndWidgetDoNotOpenOnAResultOtherThanSuccess()
	{
		Engine.Reset();
		StartHandler();
		Noah noah = Noah.Instance;
		int offers = noah.OffersFromBanner, widgets = noah.WidgetViews;
		// Each of the number 1, the JSON string "1" and 99 must fail to count as success.
		foreach (string result in new[] { "1", "\"1\"", "99" })
		{
			UnityPlayer.UnitySendMessage("Noah", "OnBannerClickOfferUnity", "{\"result\":" + result + "}");
			UnityPlayer.UnitySendMessage("Noah", "OnWidgetOpenUnity", "{\"result\":" + result + "}");
		}
		Engine.Frame();
		Assert.Equal((offers, widgets), (noah.OffersFromBanner, noah.WidgetViews));
	}

	[Fact]
	public void TextThatIsNotAJsonObjectReachesTheCallbacksAsNull()
	{
		Engine.Reset();
		SetCallbacks(true);
		NoahHandler handler = StartHandler();
		got.Clear();
		UnityPlayer.UnitySendMessage("Noah", "OnCommit", "not json");
		UnityPlayer.UnitySendMessage("Noah", "OnBannerView", "{\"n\":1");
		UnityPlayer.UnitySendMessage("Noah", "OnWidget", "[1,2]");
		Engine.Frame();
		// The unterminated object and the array also become null tables, and both banner callbacks
		// receive that null.
		Assert.Equal(new[] { "commitCallback null", "getBannerViewCallback null", "showBannerViewCallback null", "widgetCallback null" }, got);

		// Without a result to read, the offer and widget events throw (as the handler notes) and open nothing.
		int offers = Noah.Instance.OffersFromBanner, widgets = Noah.Instance.WidgetViews;
		// These are called directly rather than through a message so that the exception reaches
		// the test.
		Assert.Throws<NullReferenceException>(() => handler.OnBannerClickOfferUnity("not json"));
		Assert.Throws<NullReferenceException>(() => handler.OnWidgetOpenUnity("not json"));
		Assert.Equal((offers, widgets), (Noah.Instance.OffersFromBanner, Noah.Instance.WidgetViews));
	}
}
