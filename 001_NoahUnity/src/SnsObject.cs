/*
 * Creates a native share plugin in Init and sends it share parameters as JSON.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms.GameCenter;
using System.Collections.Generic;
using LitJson;
using System;
using System.IO;
using Random = UnityEngine.Random;

public class SnsObject : MonoBehaviour {

	private AndroidJavaObject sns;
	
	public void Init()
	{
		Debug.Log("SNS Plugin");
		sns = new AndroidJavaObject("jp.epics.sns.SnsPlugin");

		sns.Call("Init", new object[]{this.name});
	}

	/// <summary>
	/// Replaces "img" with its full path, or with null when the file is missing, then adds
	/// "facebook"; Add throws if the caller already set that key. Needs Init first.
	/// </summary>
	public void Share(Dictionary<string,string> param){

		string fn = null;
		if(param.ContainsKey("img")){
			fn = Path.GetFullPath(param["img"]);
			bool exist = File.Exists(fn);
			if(exist == false){
				fn = null;
			}
			param["img"] = fn;
		}
		param.Add("facebook","1");

		string jp = JsonMapper.ToJson(param);

		sns.Call("Share", new object[]{jp});
	}


	public void OnDestroy() {
		if(sns == null) return;
		sns.Call("Destroy");
	}

}
