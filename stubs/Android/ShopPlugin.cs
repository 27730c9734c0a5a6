// Stand-in for the native side of jp.epics.googleplay.ShopPlugin, the Google Play billing plugin behind ShopObject.
// A billing service: it answers unpaid. Buy buys nothing and isVerifyPurchase answers 0, unless MarkPurchase (a
// test's own call, as the user paying in the store's sheet) marked the item first. The currency is this machine's
// region's.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace jp.epics.googleplay
{
    public class ShopPlugin
    {
        static readonly HashSet<string> marked = new HashSet<string>();

        string[] items = new string[0];
        string baseUrl;
        int active;
        readonly List<string> bought = new List<string>();
        bool verified;

        /// <summary>The user pays for item_code in the store's sheet: the next Buy of it goes through.</summary>
        public static void MarkPurchase(string itemCode)
        {
            marked.Add(itemCode);
        }

        public bool isCreate()
        {
            return true;
        }

        public void Destroy()
        {
        }

        public void Init(string gameObjectName, string itemList)
        {
            items = itemList.Split(',');
            Debug.Log("ShopPlugin Init: " + itemList);
        }

        public void SetBaseUrl(string url, string productPrefix, string userAgent)
        {
            baseUrl = url;
            Debug.Log("ShopPlugin SetBaseUrl: " + url + " " + productPrefix);
        }

        public void SetMessage(string success, string cancel, string error, string title)
        {
            Debug.Log("ShopPlugin SetMessage: " + title);
        }

        /// <summary>1 when the item was bought, 0 when nothing was (not paid, or not in the store's list).</summary>
        public int Buy(string itemCode, string session)
        {
            if (Array.IndexOf(items, itemCode) < 0 || !marked.Remove(itemCode))
            {
                Debug.Log("ShopPlugin Buy " + itemCode + ": not paid");
                return 0;
            }
            bought.Add(session);
            Debug.Log("ShopPlugin Buy " + itemCode + ": paid");
            return 1;
        }

        public void SetActive(int val)
        {
            active = val;
        }

        public int GetActive()
        {
            return active;
        }

        /// <summary>Verified only when an item was bought under this session.</summary>
        public void VerifyPurchase(string session)
        {
            verified = bought.Contains(session);
            Debug.Log("ShopPlugin VerifyPurchase " + (baseUrl ?? "") + ": " + (verified ? "paid" : "unpaid"));
        }

        public int isVerifyPurchase()
        {
            return verified ? 1 : 0;
        }

        public string getCurrencyCode()
        {
            return RegionInfo.CurrentRegion.ISOCurrencySymbol;
        }
    }
}
