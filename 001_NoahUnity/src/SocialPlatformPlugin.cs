using UnityEngine;
using LitJson;

/// <summary>
/// Adding an achievement has no effect here. The callback only logs.
/// </summary>
public class SocialPlatformPlugin : MonoBehaviour {

	public SocialPlatformPlugin()
	{
		
	}
	public void AddAchievement(string id){
		string str = null;
	}

	public void AddAchievementCallback(string stat){
		Debug.Log("AddAchievementCallback: " + stat);
	}
}
