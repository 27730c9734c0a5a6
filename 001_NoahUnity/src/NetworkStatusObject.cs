/*
 * Polls an Android plugin for network reachability and keeps the latest result in a public field.
 * Init must run first to create the Java object; until then queries return NotReachable or -1.
 * GetReachabilityStatusStart launches a half-second polling coroutine that calls an error callback
 * during long outages, and GetReachabilityStatusStop lowers the counter that ends it.
 */
using UnityEngine;
using System.Collections;

public enum ReachabilityStatus {
	NotReachable = 0,
	ReachableViaWiFi = 1,
	ReachableViaWWAN = 3,
}

public delegate void ReachabilityErrorCallback();

public class NetworkStatusObject : MonoBehaviour {

	//	外部情報
	public ReachabilityStatus currentReachabilityStatus;

	private int ReachabilityStatusFlag = 0;						//	0になったら終了する
	private float elapsedTime = 0;
	private ReachabilityErrorCallback reachabilityErrorCallback;	//	通信error
	
	private AndroidJavaObject networkStatus;

	public void Init() {
		// Reports WiFi until the first poll replaces it.
		currentReachabilityStatus = ReachabilityStatus.ReachableViaWiFi;
		networkStatus = new AndroidJavaObject("jp.epics.networkstatus.NetworkStatusPlugin");
		networkStatus.Call("Init", name);
	}

	void OnDestroy() {
		if(networkStatus == null) return;
		networkStatus.Call("Destroy");
	}

	/// <summary>
	/// Clamps plugin values outside 0 to 3, so -1 becomes NotReachable and 7 becomes
	/// ReachableViaWWAN; 2 passes through unchanged.
	/// </summary>
	ReachabilityStatus limitRange(ReachabilityStatus r) {
		if(r < 0) r = ReachabilityStatus.NotReachable;
		if((int)r > 3) r = ReachabilityStatus.ReachableViaWWAN;
		return r;
	}

	public void SetDebugReachability(ReachabilityStatus r) {
		r = limitRange(r);
	}

	public ReachabilityStatus GetReachability() {
		ReachabilityStatus result = ReachabilityStatus.NotReachable;
		if(networkStatus == null) return result;

		result = (ReachabilityStatus)networkStatus.Call<int>("GetReachability");
		result = limitRange(result);
		return result;
	}
	
	public int GetSignalStrength() {
		int result = 50;
		// -1 signals that Init has not run.
		if(networkStatus == null) return -1;

		result = networkStatus.Call<int>("GetSignalStrength");
		return result;
	}

	public void GetReachabilityStatusStart(ReachabilityErrorCallback callback = null) {
		reachabilityErrorCallback = callback;
		elapsedTime = 0;
		// Only one poller runs. The coroutine raises the flag itself, and Stop lowers it so the
		// loop ends at its next check; a poller still waiting for that check is stopped here.
		if(ReachabilityStatusFlag == 0) {
			StopCoroutine("_GetReachabilityStatus");
			StartCoroutine("_GetReachabilityStatus");
		}
	}
	
	public void GetReachabilityStatusStop() {
		if(ReachabilityStatusFlag > 0) ReachabilityStatusFlag--;
	}

	IEnumerator _GetReachabilityStatus() {
		ReachabilityStatusFlag++;

		while(ReachabilityStatusFlag > 0) {

			currentReachabilityStatus = GetReachability();

			// Counts samples, not real time: 20 consecutive unreachable samples reach 10.
			if(currentReachabilityStatus == ReachabilityStatus.NotReachable) {
				elapsedTime += 0.5f;
			}
			else {
				elapsedTime = 0.0f;
			}

			// Once the threshold is reached, the callback fires again on every unreachable sample
			// until a reachable one resets the count.
			if(reachabilityErrorCallback != null && elapsedTime >= 10) {
				reachabilityErrorCallback();
			}

			yield return new WaitForSeconds(0.5f);
		}

		yield return null;
	}
}
