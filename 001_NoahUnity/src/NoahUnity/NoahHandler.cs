/*
 * Keeps one persistent Unity object that drives the Noah singleton through the app's lifecycle and
 * relays results back to game code. Start sets the debug mode and connects. Pausing closes the
 * banner and suspends, resuming reconnects, and destroying the object suspends and closes. Most
 * On... handlers take a JSON string, decode it to a Hashtable and pass it to the matching callback
 * field on Noah.Instance, logging a warning if that field is unset. Two handlers instead start a
 * follow-up Noah action when the result is Success, and two pass their raw string on undecoded.
 */
using System.Collections;

using UnityEngine;

namespace NoahUnity
{
	public class NoahHandler : MonoBehaviour, NoahHandlerInterface
	{
		//アプリにデバック情報載せる場合はtrueに
		public static string app_name				= "チャンピオンズゴルフ";							// アプリ名
		
		public static string consumer_key			= "APP_YOUR_CONSUMER_KEY";		// consumer_key
		public static string secret_key				= "KEY_YOUR_SECRET_KEY";		// secret_key
		public static string action_id				= "OFF_YOUR_ACTION_ID";		// action_id
		private static bool noahDebug				= false;
		
		/// <summary>
		/// The setter pushes the new value to Noah at once. Writing noahDebug directly would only
		/// take effect at the next Start.
		/// </summary>
		public static bool NoahDebug
		{
			get
			{
				return noahDebug;
			}
			set
			{
				noahDebug = value;
				Noah.Instance.SetDebugMode(noahDebug);
			}
		}
		
		public void Awake()
		{
			// Keeps this object alive across scene loads so the handlers stay reachable. Otherwise
			// a scene change would run OnDestroy, which suspends and closes Noah.
			DontDestroyOnLoad(transform.gameObject);
		}
		
		// Use this for initialization
		public void Start ()
		{
			Noah.Instance.SetDebugMode(noahDebug);
			// Uses the static keys as they are at this moment, so changes to them must happen
			// before Start. The last two arguments are passed as null.
			Noah.Instance.Connect(consumer_key, secret_key, action_id, null, null);
		}
		
		public void OnApplicationPause(bool flag)
		{
			// A flag of true means the app is going into the background: the banner is closed
			// before suspending. On return, Resume runs before a fresh Connect with the same keys.
			if(flag == true)
			{
				Noah.Instance.CloseBanner();
				Noah.Instance.Suspend();
			}
			else
			{
				Noah.Instance.Resume();
				Noah.Instance.Connect(consumer_key, secret_key, action_id, null, null);
			}
		}
		
		public void OnDestroy()
		{	
			// Suspend runs before Close, matching the pause path.
			Noah.Instance.Suspend();
			Noah.Instance.Close();
		}
		
		#region WINDOWS_PHONE
		/// <summary>
		/// Empty on purpose, so this call does nothing.
		/// </summary>
		public void On15minutes()
		{
		}
		#endregion
		
		public void OnCommit(string arg)
		{
			// The "as" cast yields null when the decoded value is not a Hashtable, and the
			// callback then receives null.
			Hashtable table = NewJSON.JsonDecode(arg) as Hashtable;
			if(Noah.Instance.commitCallback != null)
			{
				Noah.Instance.commitCallback(table);
			}	
			else
			{	
				Debug.LogWarning("Undefined commitCallback");
			}
		}
		
		public void OnConnect(string arg)
		{	
			Hashtable table = NewJSON.JsonDecode(arg) as Hashtable;
			if(Noah.Instance.connectCallback != null)
			{
				Noah.Instance.connectCallback(table);
			}
			else
			{	
				Debug.LogWarning("Undefined connectCallback");
			}
		}
		
		public void OnDelete(string arg)
		{
			Hashtable table = NewJSON.JsonDecode(arg) as Hashtable;
			if(Noah.Instance.deleteCallback != null)
			{
				Noah.Instance.deleteCallback(table);	
			}
			else
			{
				Debug.LogWarning("Undefined deleteCallback");
			}
		}
		
		public void OnGetPoint(string arg)
		{
			Hashtable table = NewJSON.JsonDecode(arg) as Hashtable;
			if(Noah.Instance.getPointCallback != null)
			{
				Noah.Instance.getPointCallback(table);	
			}
			else
			{
				Debug.LogWarning("Undefined getPointCallback");
			}
		}
		
		public void OnGUID(string arg)
		{
			Hashtable table = NewJSON.JsonDecode(arg) as Hashtable;
			if(Noah.Instance.GUIDCallback != null)
			{
				Noah.Instance.GUIDCallback(table);
			}
			else
			{
				Debug.LogWarning("Undefined GUIDCallback");
			}
		}
		
		public void OnPurchased(string arg)
		{
			Hashtable table = NewJSON.JsonDecode(arg) as Hashtable;
			if(Noah.Instance.purchasedCallback != null)
			{
				Noah.Instance.purchasedCallback(table);
			}
			else
			{	
				Debug.LogWarning("Undefined purchasedCallback");
			}
		}
		
		public void OnUsedPoint(string arg)
		{
			Hashtable table = NewJSON.JsonDecode(arg) as Hashtable;
			if(Noah.Instance.usedPointCallback != null)
			{
				Noah.Instance.usedPointCallback(table);	
			}
			else
			{
				Debug.LogWarning("Undefined usedPointCallback");
			}
		}
		
		public void OnWidget(string arg)
		{
			Hashtable table = NewJSON.JsonDecode(arg) as Hashtable;
			if(Noah.Instance.widgetCallback != null)
			{
				Noah.Instance.widgetCallback(table);
			}
			else
			{
				Debug.LogWarning("Undefined widgetCallback");
			}
		}
		
		/// <summary>
		/// Both the get and show callbacks receive the same table. A missing one only logs, and the
		/// other still runs.
		/// </summary>
		public void OnBannerView(string arg)
		{
			Hashtable table = NewJSON.JsonDecode(arg) as Hashtable;
			
			if(Noah.Instance.getBannerViewCallback != null)
			{
				Noah.Instance.getBannerViewCallback(table);
			}
			else
			{
				Debug.LogWarning("Undefined getBannerViewCallback");
			}
			
			if(Noah.Instance.showBannerViewCallback != null)
			{
				Noah.Instance.showBannerViewCallback(table);
			}
			else
			{
				Debug.LogWarning("Undefined showBannerViewCallback");
			}
		}
		
		public void OnReview(string arg)
		{
			Hashtable table = NewJSON.JsonDecode(arg) as Hashtable;
			if(Noah.Instance.reviewCallback != null)
			{
				Noah.Instance.reviewCallback(table);
			}
			else
			{
				Debug.LogWarning("Undefined reviewCallback");
			}
		}
		
		/// <summary>
		/// Same dual dispatch as OnBannerView: get first, then show, sharing one decoded table.
		/// </summary>
		public void OnRewardView(string arg)
		{
			Hashtable table = NewJSON.JsonDecode(arg) as Hashtable;
			if(Noah.Instance.getRewardViewCallback != null)
			{
				Noah.Instance.getRewardViewCallback(table);
			}
			else
			{
				Debug.LogWarning("Undefined getRewardViewCallback");
			}
			
			if(Noah.Instance.showRewardViewCallback != null)
			{
				Noah.Instance.showRewardViewCallback(table);
			}
			else
			{
				Debug.LogWarning("Undefined showRewardViewCallback");
			}
		}
		
		public void OnOffer(string arg)
		{
			Hashtable table = NewJSON.JsonDecode(arg) as Hashtable;

			if(Noah.Instance.offerCallback != null)
			{
				Noah.Instance.offerCallback(table);
			}
			else
			{
				Debug.LogWarning("Undefined offerCallback");
			}
		}
		
		public void OnBannerClickOfferUnity(string arg)
		{
			Hashtable table = NewJSON.JsonDecode(arg) as Hashtable;
			// The payload must have a "result" entry whose text parses as an int. A null table or
			// missing key throws here, and non-numeric text makes int.Parse throw.
			string result = table["result"].ToString();
			
			// For example, "2" becomes 2, which is mapped by ConvertResultState. Only Success
			// triggers OfferFromBanner, and any other state is ignored without a log.
			if(Noah.ConvertResultState(int.Parse(result))==Noah.ResultState.Success)
			{
				Noah.Instance.OfferFromBanner();	
			}
		
		}

		public void OnWidgetOpenUnity(string arg)
		{
			Hashtable table = NewJSON.JsonDecode(arg) as Hashtable;
			string result = table["result"].ToString();
			
			// Same rule as the banner case: only a Success result opens the widget view.
			if(Noah.ConvertResultState(int.Parse(result))==Noah.ResultState.Success)
			{
				Noah.Instance.WidgetView();	
			}
		
		}

		public void OnShop(string arg)
		{
			Hashtable table = NewJSON.JsonDecode(arg) as Hashtable;
			if(Noah.Instance.shopCallback != null)
			{
				Noah.Instance.shopCallback(table);
			}
			else
			{
				Debug.LogWarning("Undefined shopCallback");
			}
		}
		
		/// <summary>
		/// The arg string goes straight to the callback without JSON decoding, unlike the On...
		/// handlers.
		/// </summary>
		public void NoahBannerWallViewControllerDidFnish(string arg)
		{
			if(Noah.Instance.noahBannerWallViewControllerDidFnishCallback != null)
			{
				Noah.Instance.noahBannerWallViewControllerDidFnishCallback(arg);
			}
			else
			{
				Debug.LogWarning("Undefined noahBannerWallViewControllerDidFnishCallback");
			}
		}
		
		/// <summary>
		/// Also forwards the raw string undecoded, and only logs if no callback is set.
		/// </summary>
		public void NoahOfferViewControllerDidDisappear(string arg)
		{
			if(Noah.Instance.noahOfferViewControllerDidDisappearCallback != null)
			{
				Noah.Instance.noahOfferViewControllerDidDisappearCallback(arg);
			}
			else
			{
				Debug.LogWarning("Undefined noahOfferViewControllerDidDisappearCallback");
			}
		}
	}
}
