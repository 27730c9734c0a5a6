/*
 * Wraps a native Android plugin object, created in Init, behind Unity calls for device info,
 * storage paths, dialogs, a progress indicator, screen fades, clipboard, launch URL and battery
 * polling. Most methods return a fallback value when Init has not run. Results that arrive later
 * come in through string-taking methods such as _CallbackDialog, _ProgressFinished and
 * _FadeCallback, which store them or forward them to registered delegates. Progress requests are
 * queued in flags and applied by Update one at a time, each waiting for _ProgressFinished before
 * the next. Update also handles the back key, opening a quit dialog and invoking the registered
 * back callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;

/// <summary>
/// Keys of the progress request table; WEBVIEW is also the value 0 that HideProgress treats as
/// "hide all".
/// </summary>
public enum PLATFORM_PROGRESS_INDEX{
	WEBVIEW,
	NATIVE,
	MAX,
}

/// <summary>
/// Numbered 0 to 3 in this order; _CallbackDialog and GetDialogStatus cast the native integer
/// straight to this enum, so reordering changes how each incoming number is read.
/// </summary>
public enum PLATFORM_DIALOG_STATUS{
	INIT,
	OPEN,
	BUTTON1,
	BUTTON2,
}

public delegate void BackButtonCallback();
public delegate void FadeCallback(float alpha);
public delegate void DialogCallback(PLATFORM_DIALOG_STATUS stat);

public class PlatformUtilObject : MonoBehaviour {

	/// <summary>
	/// Counts running battery polls. Start only launches a poll when this is zero, and Stop
	/// decrements it down to zero.
	/// </summary>
	private int BatteryStatusFlag = 0;
	private int currentBatteryPlug;
	private float currentBatteryLevel;

	private bool isEnableBackButton = true;
	private bool isEnableBackButtonDialog = true;
		
	private bool progressReq = false;
	private bool progressReqVisible = false;
	/// <summary>
	/// Visibility as last confirmed through _ProgressFinished, not the requested state.
	/// </summary>
	private bool progressVisibility;
	/// <summary>
	/// Which progress sources currently want the indicator; it is hidden only once every entry is
	/// false.
	/// </summary>
	private Dictionary<PLATFORM_PROGRESS_INDEX, bool> progressState = new Dictionary<PLATFORM_PROGRESS_INDEX, bool>();

	/// <summary>
	/// True while a native show or hide is in flight; Update keeps any pending request queued until
	/// _ProgressFinished clears this.
	/// </summary>
	private bool progressNativeDelay;
	private int progressPrio = 0;

	private BackButtonCallback backbuttonCallback = null;
	private FadeCallback fadeCallback = null;
	private DialogCallback dialogCallback = null;

	private AndroidJavaObject platformUtil;

	/// <summary>
	/// NonSerialized keeps these out of Unity's serialization, so these defaults apply unless code
	/// assigns other text.
	/// </summary>
	[System.NonSerialized] public string quitDlgTitle = "Quit";
	[System.NonSerialized] public string quitDlgMess = "Quit?";
	[System.NonSerialized] public string quitDlgYes = "Quit";
	[System.NonSerialized] public string quitDlgNo = "Cancel";

	void Update () {
		// Applies only the latest queued show or hide, and only when no native call is pending; a
		// request made during a pending call waits for a later frame.
		if(progressReq){
			if(progressNativeDelay == false){
				if(progressReqVisible){
					_ShowProgress();
				}else{
					_HideProgress();
				}
				progressReq = false;
			}
		}
		GetDialogStatus();
		// On Android the back key arrives as Escape. When both flags are set, the quit dialog
		// opens and the back callback also runs in the same frame.
		if(Input.GetKeyUp("escape")){
			Debug.Log("Push - Android BackButton - "+((isEnableBackButton)?"true":"false") + " Dialog:" + ((isEnableBackButtonDialog)?"true":"false"));
			
			if(isEnableBackButton){
				if(isEnableBackButtonDialog){
					OpenDialog(new DialogCallback(QuitDialogCallback) , quitDlgTitle, quitDlgMess, quitDlgYes, quitDlgNo );
				}
				if(backbuttonCallback!=null){
					backbuttonCallback();
				}
			}
		}
	}
	/// <summary>
	/// BUTTON1 is the quit button, since quitDlgYes is passed as button1, and BUTTON2 cancels; INIT
	/// and OPEN need no action.
	/// </summary>
	private void QuitDialogCallback(PLATFORM_DIALOG_STATUS stat)
    {
        switch (stat)
        {
            case PLATFORM_DIALOG_STATUS.INIT:
                break;
            case PLATFORM_DIALOG_STATUS.OPEN:
                break;
            case PLATFORM_DIALOG_STATUS.BUTTON1:
                // Quit app
                CloseDialog();
                Application.Quit();
                break;
            case PLATFORM_DIALOG_STATUS.BUTTON2:
                CloseDialog();
                break;
        }
    }

	/// <summary>
	/// Only the message "quit" is handled; it opens the same quit dialog as the back key.
	/// </summary>
	public void CallFromAndroidMenu(string message){
		if(message == "quit"){
			OpenDialog(new DialogCallback(QuitDialogCallback) , quitDlgTitle, quitDlgMess, quitDlgYes, quitDlgNo );
		}
	}

	/// <summary>
	/// Must run before the other plugin calls; it resets the progress flags and passes this
	/// object's name to the plugin.
	/// </summary>
	public void Init(){
		progressReq = false;
		progressReqVisible = false;
		progressVisibility = false;
		progressNativeDelay = false;

		platformUtil = new AndroidJavaObject("jp.epics.unityplatformutil.PlatformUtilPlugin");
		platformUtil.Call("Init", new object[]{this.name});

		GetUniqID();


	}
	void OnDestroy() {
		if(platformUtil == null) return;
		platformUtil.Call("Destroy");
	}
	
	public string GetMacAddress(){
		string macAddress = null;
		if(platformUtil == null) return null;

		macAddress = platformUtil.Call<string>("GetMacAddress");
		return macAddress;
	}

	/// <summary>
	/// Appends a slash and creates the directory if missing. There is no check on platformUtil
	/// here, so this needs Init first.
	/// </summary>
	public string GetLocalStragePath(){
		string localStragePath = "";
		localStragePath = platformUtil.Call<string>("GetLocalStragePath") + "/";
		bool exist = Directory.Exists(localStragePath);
		if(!exist){
			Directory.CreateDirectory(localStragePath);
		}
		return localStragePath;
	}

	/// <summary>
	/// Same steps as GetLocalStragePath, for the temporary directory.
	/// </summary>
	public string GetLocalTemporaryPath(){
		string localTemporaryPath = "";
		localTemporaryPath = platformUtil.Call<string>("GetLocalTemporaryPath") + "/";
		bool exist = Directory.Exists(localTemporaryPath);
		if(!exist){
			Directory.CreateDirectory(localTemporaryPath);
		}
		return localTemporaryPath;
	}

	/// <summary>
	/// Removes every hyphen, so "12-ab-3" becomes "12ab3"; also needs Init first.
	/// </summary>
	public string GetUniqID(){
		string uniqID = "";
		uniqID = platformUtil.Call<string>("GetUniqID");
		uniqID =Regex.Replace( uniqID, "-", "" ); 
		return uniqID;
	}

	/// <summary>
	/// Returns 1.0 whether or not the plugin exists.
	/// </summary>
	public float GetScaleFactor(){
		float factor = 1.0f;
		if(platformUtil == null)return factor;
		return factor;
	}

	public string GetAppVersion(){
		string ver = "";
		if(platformUtil == null) return ver;

		ver = platformUtil.Call<string>("GetAppVersion");

		return ver;
	}
	
	public void OpenBrowser(string url){
		if(platformUtil == null) return;
		platformUtil.Call("OpenBrowser", new object[]{url});
	}
	
	public void SetBadge(int num){
	}
	public void CancelAllLocalNotification(){
	}

	/// <summary>
	/// Reports INIT without a plugin; otherwise the native integer is cast to the enum.
	/// </summary>
	public PLATFORM_DIALOG_STATUS GetDialogStatus(){
		PLATFORM_DIALOG_STATUS stat = PLATFORM_DIALOG_STATUS.INIT;
		if(platformUtil == null) return stat;
		stat = (PLATFORM_DIALOG_STATUS)platformUtil.Call<int>("GetDialogStatus");
		return stat;
	}
	
	/// <summary>
	/// The callback is stored before the plugin check, so it is kept even when no dialog can open;
	/// each call replaces the previous one.
	/// </summary>
	public void OpenDialog(DialogCallback callback, string title, string msg, string button1, string button2 = ""){
		dialogCallback = callback;
		if(platformUtil == null) return;
		platformUtil.Call("OpenDialog", new object[]{title, msg, button1, button2});
	}
	/// <summary>
	/// stat must be an integer string, since int.Parse throws otherwise. Nothing happens if no
	/// callback is registered.
	/// </summary>
	public void _CallbackDialog(string stat){
		if(dialogCallback != null) {
			PLATFORM_DIALOG_STATUS s = (PLATFORM_DIALOG_STATUS)(int.Parse(stat));
			Debug.Log("_CallbackDialog " + stat);
			dialogCallback(s);
		}
	}
	public void CloseDialog(){
		if(platformUtil == null) return;
		platformUtil.Call("CloseDialog");
	}

	public void OpenMenu(){
		if(platformUtil == null) return;
		platformUtil.Call("OpenMenu", new object[]{this.name});
	}

	/// <summary>
	/// When the plugin reports true this quits the application, yet still returns true.
	/// </summary>
	public bool IsRooted(){
		bool stat = false;
		if(platformUtil == null) return stat;
		
		stat = platformUtil.Call<bool>("IsRooted");
		if(stat == true){
			Application.Quit();
		}
		return stat;
	}
	
	/// <summary>
	/// "webview" maps to WEBVIEW; every other string, null included, maps to NATIVE.
	/// </summary>
	private void ShowProgress(string index){
		switch(index) {
			case "webview":
				ShowProgress(PLATFORM_PROGRESS_INDEX.WEBVIEW);
				break;
			default:
				ShowProgress(PLATFORM_PROGRESS_INDEX.NATIVE);
				break;
		}
	}

	public bool IsProgress()
	{
		return progressVisibility;
	}

	/// <summary>
	/// Marks this source as wanting the indicator and queues a show for Update to apply.
	/// </summary>
	public void ShowProgress(PLATFORM_PROGRESS_INDEX index){
		progressState[index] = true;
		Debug.Log ("ShowProgress: " + index);
		ShowProgressExec ();
	}

	void ShowProgressExec()
	{
		progressReq = true;
		progressReqVisible = true;
	}

	private void HideProgress(string index){
		switch(index) {
			case "webview":
				HideProgress(PLATFORM_PROGRESS_INDEX.WEBVIEW);
				break;
			default:
				HideProgress(PLATFORM_PROGRESS_INDEX.NATIVE);
				break;
		}
	}
	
	/// <summary>
	/// Index 0 (WEBVIEW) clears every source and always queues a hide. Any other index clears only
	/// itself and queues a hide only if no source is still true. Example: with WEBVIEW and NATIVE
	/// shown, HideProgress(NATIVE) leaves the indicator up, while HideProgress(WEBVIEW) hides it.
	/// </summary>
	public void HideProgress(PLATFORM_PROGRESS_INDEX index){
		Debug.Log("HideProgress: check " + index);
		if(index == 0){
			// Loops over a copy of the keys because the loop writes to the dictionary.
			var list = new List<PLATFORM_PROGRESS_INDEX> (progressState.Keys);
			foreach (PLATFORM_PROGRESS_INDEX key in list) {
				progressState [key] = false;
			}
		}else{
			progressState[index] = false;
			foreach (KeyValuePair<PLATFORM_PROGRESS_INDEX, bool> i in progressState) {
				if(i.Value){
					return;
				}
			}
		}
		Debug.Log("HideProgress: true " + index);
		HideProgressExec();
	}

	void HideProgressExec()
	{
		progressReq = true;
		progressReqVisible = false;
	}

	/// <summary>
	/// Does nothing when already visible; otherwise blocks further requests until
	/// _ProgressFinished.
	/// </summary>
	void _ShowProgress(){
		if(progressVisibility == false){
			progressNativeDelay = true;
			StartCoroutine("_DelayShowProgress");
		}
	}
	IEnumerator _DelayShowProgress(){
		if(platformUtil == null)yield break;
		
		platformUtil.Call("ShowProgress");
		
		yield return null;
	}

	void _HideProgress(){
		if(progressVisibility == true){
			progressNativeDelay = true;
			StartCoroutine("_DelayHideProgress");
		}
	}
	/// <summary>
	/// Waits one second before hiding. If a show was queued during the wait, it reports "show"
	/// instead of hiding, which clears the in-flight flag and keeps the indicator up; the queued
	/// show then finds it visible and does nothing.
	/// </summary>
	IEnumerator _DelayHideProgress(){
		yield return new WaitForSeconds(1.0f);
		
		if(progressReq && progressReqVisible){
			_ProgressFinished("show");
			yield break;
		}
		
		if(platformUtil == null)yield break;

		platformUtil.Call("HideProgress");

		yield return null;
	}

	/// <summary>
	/// "show" marks the indicator visible and any other message marks it hidden; both end the
	/// in-flight state so Update can apply the next request.
	/// </summary>
	public void _ProgressFinished(string msg){
		progressNativeDelay = false;
		switch(msg){
			case "show":
				progressVisibility = true;
				break;
			default:
				progressVisibility = false;
				break;
		}
	}

	/// <summary>
	/// Converts 0–1 colour and alpha values to truncated 0–255 integers and seconds to whole
	/// milliseconds: alpha 0.5 becomes 127 and d of 1.5 becomes 1500. The callback is stored even
	/// without a plugin.
	/// </summary>
	public void FadeOn(Color col, float fromAlpha, float toAlpha, float d, FadeCallback callback){
		int r;
		int g;
		int b;
		int fA;
		int tA;

		Vector4 p = (Vector4)col * 255f;
		r = (int)p.x;
		g = (int)p.y;
		b = (int)p.z;
		fA = (int)(fromAlpha * 255f);
		tA = (int)(toAlpha * 255f);
		fadeCallback = callback;
		int dur = (int)(d * 1000f);

		if(platformUtil == null) return;
		platformUtil.Call("FadeOn", new object[]{r,g,b,fA,tA,dur});
	}
	/// <summary>
	/// Expects alpha on the 0–255 scale and maps it back to 0–1, so "255" gives 1.0; float.Parse
	/// throws on a non-numeric string.
	/// </summary>
	void _FadeCallback(string val){
		if(fadeCallback != null) {
			float alpha = float.Parse(val) / 255f;
			fadeCallback(alpha);
		}
	}
	
	public void FadeOff(){
		if(platformUtil == null) return;
		platformUtil.Call("FadeOff");
	}

	/// <summary>
	/// Returns null without a plugin, unlike GetAppVersion's empty string.
	/// </summary>
	public string GetLaunchURL(){
		string str = string.Empty;
		if(platformUtil == null) return null;
		
		str = platformUtil.Call<string>("GetLaunchURL");
		
		return str;
	}

	public void ClearLaunchURL(){
		if(platformUtil == null) return;
		
		platformUtil.Call("ClearLaunchURL");
	}

	public void SetClipboard(string str){
		if(platformUtil == null) return;
		platformUtil.Call("ClipboardSet", new object[]{str});
	}

	public string GetClipboard(){
		string cb = string.Empty;
		if(platformUtil == null) return null;
		
		cb = platformUtil.Call<string>("ClipboardGet");
		
		return cb;
	}

	public bool IsEnableBackButton {
		get {
			return isEnableBackButton;
		}
		set {
			isEnableBackButton = value;
		}
	}

	public void RegisterForRemoteNotification(){}
	
	public bool IsEnableBackButtonDialog {
		get {
			return this.isEnableBackButtonDialog;
		}
		set {
			isEnableBackButtonDialog = value;
		}
	}
	
	/// <summary>
	/// Write-only pair of GetBackButtonCallback; Update runs the stored delegate on each back press
	/// while the back button is enabled.
	/// </summary>
	public BackButtonCallback SetBackButtonCallback {
		set {
			backbuttonCallback = value;
		}
	}
	
	public BackButtonCallback GetBackButtonCallback {
		get {
			return backbuttonCallback;
		}
	}

	/// <summary>
	/// Asks for the free space at Application.persistentDataPath; 0 without a plugin.
	/// </summary>
	public long GetAvailableStorage(){
		long a = 0;
		if(platformUtil == null) return 0;
		
		a = platformUtil.Call<long>("GetAvailableStorage", new object[]{Application.persistentDataPath}); 
		
		return a;
	}

	/// <summary>
	/// Returns "Android" when there is no plugin, else the plugin's answer.
	/// </summary>
	public string GetEeulator(){
		string str = string.Empty;
		
		str = "Android";
		
		if(platformUtil == null) return str;
		
		str = platformUtil.Call<string>("GetEmulator");
		
		return str;
	}

	/// <summary>
	/// Returns the value cached by the polling coroutine, 0 until the first poll runs.
	/// </summary>
	public float GetBatteryLevel(){
		return currentBatteryLevel;
	}

	public int GetBatteryPlug(){
		return currentBatteryPlug;
	}

	float _GetBatteryLevel(){
		float val = 0f;
		
		if(platformUtil == null) return 0.0f;
		
		val = platformUtil.Call<float>("GetBatteryLevel");
		
		return val;
	}

	int _GetBatteryPlug(){
		int val = 0;
		
		if(platformUtil == null) return 0;
		
		val = platformUtil.Call<int>("GetBatteryPlug");
		
		return val;
	}



	public void GetBatteryStatusStart(){
		// The coroutine increments the counter itself, and Stop lowers it no further than zero. A
		// poll still waiting after a Stop is stopped here, so only one runs.
		if(BatteryStatusFlag == 0){
			StopCoroutine("_GetBatteryStatus");
			StartCoroutine("_GetBatteryStatus");
		}
	}

	public void GetBatteryStatusStop(){
		if(BatteryStatusFlag > 0) BatteryStatusFlag--;
	}

	/// <summary>
	/// Increments the counter on start, then refreshes both cached battery values every half second
	/// until Stop brings the counter to zero; a Stop takes effect only after the current wait.
	/// </summary>
	IEnumerator _GetBatteryStatus(){
		BatteryStatusFlag++;
		while(BatteryStatusFlag>0){
			currentBatteryLevel = _GetBatteryLevel();
			currentBatteryPlug = _GetBatteryPlug();
			yield return new WaitForSeconds(0.5f);
		}
		yield return null;
	}

	/// <summary>
	/// Logs the managed heap size before and after forcing a collection and starting Unity's unused
	/// asset unload.
	/// </summary>
	public void MemoryPurge(){
		Debug.LogWarning("MemoryPurge:" + System.GC.GetTotalMemory(false));

		System.GC.Collect();
		Resources.UnloadUnusedAssets();

		Debug.LogWarning("MemoryPurge:" + System.GC.GetTotalMemory(false));
	}

}
