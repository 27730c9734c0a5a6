using UnityEngine;
using System.Collections;

public class LoadCache : MonoBehaviour {
	public delegate void CallBack();
	private WWW www;
	private CallBack callBack;

	// Use this for initialization, on a LoadCache that AddComponent made
	public void Load(string inURL) {
		Debug.Log ("LoadCache");
		www = new WWW (inURL);
		StartCoroutine ("loadWait");
	}

	public void SetCallBack(CallBack del) {
		callBack = del;
	}

	public IEnumerator loadWait() {
		Debug.Log ("LoadCache1");
		// Suspends the coroutine until the download finishes or fails; the callback runs either
		// way.
		yield return www;
		
		Debug.Log ("LoadCache2");
		// SetCallBack must be called before the download ends, or this call has no delegate to
		// run.
		callBack ();
	}
}
