/*
 * Drives a native in-app purchase plugin: Init parses a JSON item list, joins the item codes with
 * commas and hands that list and this object's name to the plugin. If the plugin says it was not
 * created, it is destroyed and dropped, so every later call sees a null plugin and returns its
 * fallback: -1 for Buy and GetActive, null for getCurrencyCode.
 */
using UnityEngine;
using LitJson;
using System;
using System.Collections.Generic;

public class ShopObject : MonoBehaviour {

	/// <summary>
	/// Shape that LitJson fills from each element of the JSON list; only item_code is read.
	/// </summary>
	public class ShopItem{
		public string item_code;
		public int num;
		public string name;
	}

	private AndroidJavaObject shop;

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void Init(string json_shoplist){

		try {
			string list = string.Empty;
			List<ShopItem> slist = JsonMapper.ToObject<List<ShopItem>>(json_shoplist);

			foreach(ShopItem tmp in slist){
				list += tmp.item_code + ",";
			}
			// Drops the trailing comma, so codes "a" and "b" give "a,b". An empty list makes
			// Substring throw, which the catch logs before any plugin is created.
			list = list.Substring(0,list.Length-1);

			shop = new AndroidJavaObject("jp.epics.googleplay.ShopPlugin");
			bool b = shop.Call<bool>("isCreate");
			if(b==false){
				shop.Call("Destroy");
				shop = null;
				return;
			}
			shop.Call("Init", new object[]{this.name,list});
		} catch (System.Exception ex) {
			Debug.LogError(ex.Message);
		}
	}
	
	void OnDestroy() {
		if(shop == null) return;
		shop.Call("Destroy");
	}

	public void SetBaseUrl(string url, string product_prefix, string user_agent = null, string session = null){
		if(shop == null) return;
		shop.Call("SetBaseUrl", new object[]{url,product_prefix, user_agent});
	}

	public void SetMessage(string success, string cancel, string error, string title){
		if(shop == null) return;
		shop.Call("SetMessage", new object[]{success,cancel,error,title});
	}

	public int Buy(string item_code, string session){
		int val = 0;
		if(shop == null) return -1;

		val = shop.Call<int>("Buy", new object[]{item_code,session});

		return val;
	}
	public void SetActive(int val){
		if(shop == null) return;
		shop.Call("SetActive", new object[]{val});
	}
	
	public int GetActive(){
		int val = 0;
		if(shop == null) return -1;
		
		val = shop.Call<int>("GetActive");
		
		return val;
	}

	public void VerifyPurchase(string session){
		Debug.Log("VerifyPurchase");
		if(shop == null) return;
		shop.Call("VerifyPurchase", new object[]{session});
	}

	public bool isVerifyPurchase(){
		Debug.Log("VerifyPurchase");
		// Without a plugin this returns false, since ret starts at 0. Any nonzero native value
		// counts as verified.
		int ret = 0;
		if(shop == null) return (ret==0) ? false : true;
		
		ret = shop.Call<int>("isVerifyPurchase");
		return (ret==0) ? false : true;
	}
	public string getCurrencyCode(){
		Debug.Log("getCurrencyCode");
		string ret = null;
		if(shop == null) return (ret);
		
		ret = shop.Call<string>("getCurrencyCode");
		return (ret);
	}
	
}
