// Stand-in for the ad SDK's (Noah) C# entry point: the singleton that NoahHandler drives, its callback fields
// and its result codes. The ad service is not rebuilt: the stand-in keeps what it was asked (so a caller's
// work can be read back), logs each call with Debug.Log, and answers Connect with a Success result through
// the handler's OnConnect on the main thread, as the native side does.
using System.Collections;
using System.Linq;
using com.unity3d.player;
using UnityEngine;

namespace NoahUnity
{
	/// <summary>An SDK event decoded from JSON: a Hashtable, or null when the text is not a JSON object.</summary>
	public delegate void NoahCallback(Hashtable result);
	/// <summary>A view controller's event, passed on as the native side's raw text.</summary>
	public delegate void NoahTextCallback(string text);

	public class Noah
	{
		/// <summary>Result codes as the native side sends them in "result".</summary>
		public enum ResultState { Success = 0, Failure = 1 }

		public static readonly Noah Instance = new Noah();

		/// <summary>Reads a native result code; a code the SDK does not define reads as Failure.</summary>
		public static ResultState ConvertResultState(int code)
		{
			return System.Enum.IsDefined(typeof(ResultState), code) ? (ResultState)code : ResultState.Failure;
		}

		public NoahCallback commitCallback, connectCallback, deleteCallback, getPointCallback, GUIDCallback,
			purchasedCallback, usedPointCallback, widgetCallback, getBannerViewCallback, showBannerViewCallback,
			reviewCallback, getRewardViewCallback, showRewardViewCallback, offerCallback, shopCallback;
		public NoahTextCallback noahBannerWallViewControllerDidFnishCallback, noahOfferViewControllerDidDisappearCallback;

		// What the stand-in was asked.
		public bool DebugMode { get; private set; }
		public string ConsumerKey { get; private set; }
		public string SecretKey { get; private set; }
		public string ActionId { get; private set; }
		public bool Connected { get; private set; }
		public bool Suspended { get; private set; }
		public bool Closed { get; private set; }
		public bool BannerClosed { get; private set; }
		public int OffersFromBanner { get; private set; }
		public int WidgetViews { get; private set; }

		Noah() { }

		public void SetDebugMode(bool debug)
		{
			DebugMode = debug;
			Debug.Log("Noah.SetDebugMode(" + debug + ")");
		}

		/// <summary>Opens a session with the app's keys. The answer comes at the start of the next frame, as
		/// OnConnect on each live object whose component implements NoahHandlerInterface. The last two arguments
		/// (null from the handler) are not used by the stand-in.</summary>
		public void Connect(string consumerKey, string secretKey, string actionId, object option1, object option2)
		{
			ConsumerKey = consumerKey; SecretKey = secretKey; ActionId = actionId;
			Connected = true; Closed = false;
			Debug.Log("Noah.Connect(" + consumerKey + ", " + secretKey + ", " + actionId + ")");
			string answer = "{\"result\":" + (int)ResultState.Success + "}";
			foreach (Component handler in Object.FindObjectsOfType(typeof(MonoBehaviour)).OfType<NoahHandlerInterface>().Cast<Component>())
				UnityPlayer.UnitySendMessage(handler.gameObject.name, "OnConnect", answer);
		}

		public void CloseBanner() { BannerClosed = true; Debug.Log("Noah.CloseBanner"); }
		public void Suspend() { Suspended = true; Debug.Log("Noah.Suspend"); }
		public void Resume() { Suspended = false; Debug.Log("Noah.Resume"); }
		public void Close() { Connected = false; Closed = true; Debug.Log("Noah.Close"); }
		public void OfferFromBanner() { OffersFromBanner++; Debug.Log("Noah.OfferFromBanner"); }
		public void WidgetView() { WidgetViews++; Debug.Log("Noah.WidgetView"); }
	}
}
