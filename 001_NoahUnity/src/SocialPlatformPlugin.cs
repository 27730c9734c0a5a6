/*
 * Achievement stubs: adding does nothing, and the callback only logs its status.
 */
using UnityEngine;
using LitJson;

public class SocialPlatformPlugin : MonoBehaviour {

	public SocialPlatformPlugin()
	{
		
	}
	public void AddAchievement(string id){
	}

	public void AddAchievementCallback(string stat){
		Debug.Log("AddAchievementCallback: " + stat);
	}
}
