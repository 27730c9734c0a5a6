/*
 * Wraps an Android Java plugin object that schedules local notifications and plays sounds. Init
 * must run first, and OnDestroy releases the plugin. Until Init runs, the methods that reach the
 * plugin return early. Each scheduled notification gets the next integer id, and these ids are
 * kept so they can all be cancelled together.
 */
using UnityEngine;
using System.Collections.Generic;


public class LocalNotify : MonoBehaviour {
	AndroidJavaObject localNotification = null;
	List<int> key = new List<int> ();
	int currentKey = 1;

	// Use this for initialization
	public void Init () {
		if (localNotification != null) {
			return;
		}
		localNotification = new AndroidJavaObject("jp.epics.localNotification.LocalNotificationPlugin");
		localNotification.Call ("Init", new object[] { base.name } );
	}
	
	void OnDestroy () {
		if (localNotification == null) {
			return;
		}
		localNotification.Call ("Destroy");
	}

	// UNIX時間に変換.
	public long getUnixTime (System.DateTime time) {
		// The epoch is shifted to local time, so subtracting it from a local DateTime gives
		// seconds since 1970 UTC.
		System.DateTime unixEpoch =  new System.DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime ();
		System.TimeSpan ts = time - unixEpoch;

		// The cast drops any fractional seconds.
		return (long)ts.TotalSeconds;
	}
	
	public void addLocalPush(System.DateTime time, string sound_path, string title, string body) {
		long unixTime = getUnixTime (time);
		Debug.LogWarning("Add LocalPush: " + time + "(" + unixTime + ")");
		if (localNotification == null) {
			return;
		}
		localNotification.Call ("sendNotification", new object[] { unixTime, currentKey, title, title, body, sound_path} );
		// The id is recorded only after the plugin call. currentKey is never reset, so ids are not
		// reused after a cancel.
		key.Add (currentKey);
		currentKey++;
	}
	
	public void cancelALlLocalPush() {
		if (localNotification == null) {
			return;
		}
		foreach (int k in key) {
			localNotification.Call ("clearNotification", new object[] {k} );
		}
		key.Clear ();
	}
	public void play(string sound_path) {
		Debug.Log ("============== play: " + localNotification);
		if (localNotification == null) {
			return;
		}
		localNotification.Call ("play", new object[] {sound_path} );
	}
	public void stop() {
		Debug.Log ("============== stop: " + localNotification);
		if (localNotification == null) {
			return;
		}
		localNotification.Call ("stop");
	}
}
