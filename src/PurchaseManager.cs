/*
 * Runs an in-app purchase from request to server validation. StartPurchase shows a global wait
 * overlay and sets isWaiting, then a coroutine asks the server for a purchase id and hands the
 * price, name and id to an Android Java class to pay. Payment results arrive as strings in
 * OnPurchaseDone, as SKU|receipt, or in PayResult. A usable receipt is posted back to the server,
 * which decides whether the purchase counts and sends the new chip total. The fetch, receipt and
 * validation paths all end in dismissWait, which clears isWaiting so that another purchase can
 * start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.Events;

public class PurchaseManager : MonoBehaviour {
    /// <summary>
    /// Set in Awake. Instance() returns null until an instance has awakened.
    /// </summary>
    static PurchaseManager ins_;

	/// <summary>
	/// Time.time at the last accepted StartPurchase.
	/// </summary>
	float pressTime = 0;
	/// <summary>
	/// True from StartPurchase until dismissWait. While it is true, StartPurchase ignores new
	/// requests.
	/// </summary>
	public bool isWaiting = false;
	/// <summary>
	/// Seconds passed with every show_prompt broadcast from this class.
	/// </summary>
	float waitDuration = 7.0f;

	public PurchaseManager() {
	}

	public static PurchaseManager Instance() {
		return ins_;
	}

    /// <summary>
    /// Sends a GET to /iap/newpurchase/&lt;sku&gt; with the uid and session key as cookies. On a
    /// network error it clears the wait and shows PAY_FAILED. Otherwise it reads purchaseId from
    /// the JSON reply and calls the static Java Pay method with the SKU's money, the SKU's name and
    /// that id.
    /// </summary>
    IEnumerator fetchTransId(string sku) {
        Hashtable headers = new Hashtable();
        headers.Add("Cookie", "uid=" +  MiscData.Instance().getUid() + "; skey=" + MiscData.Instance().getSessionKey());

        string fullURL = URLs.getFullURL("/iap/newpurchase") + "/" + sku;

        WWW w = new WWW(fullURL, null, headers);
        yield return w; 

        if (!string.IsNullOrEmpty(w.error)) {
            dismissWait();
            Messenger.Broadcast<string, float>("show_prompt", Strings.getString(StringEnum.PAY_FAILED), waitDuration);
            Debug.LogWarning("get new purchase failed");
            if (w.error != null) {
                Debug.LogWarning(w.error);
            } 
        } else {
            var resDict = MiniJSON.Json.Deserialize(w.text) as Dictionary<string, object>;
            // The reply must carry a purchaseId key, because the dictionary indexer throws when
            // the key is absent.
            string purchaseId = resDict["purchaseId"] as string;

			using (AndroidJavaClass jc = new AndroidJavaClass("cn.lorlerio.MjChannel")){
				jc.CallStatic("Pay", MiscData.Instance().getSkuMoney(sku),
							  MiscData.Instance().getSkuName(sku), purchaseId);
			}
			// The wait is cleared once the pay call is handed to Java, before any payment result
			// comes back.
			dismissWait();
        }       
    }
	
	static bool CanPurchase() {
		return true;
	}
	
	void Buy(string sku) {
        StartCoroutine(fetchTransId(sku));
	}

	/// <summary>
	/// Always reports purchase_done false first. An empty result shows nothing, and any other text
	/// is shown verbatim as a prompt. The wait state is left as it is.
	/// </summary>
	void PayResult(string result)
	{
		Messenger.Broadcast<bool>("purchase_done", false);
		if(string.Empty == result)
		{
			return;
		}
		else
		{
			Messenger.Broadcast<string, float>("show_prompt", result, waitDuration);
		}
	}

	void Awake() {
		ins_ = this;
	}
	
	void Start() {
	}

	void dismissWait() {
		isWaiting = false;
		Messenger.Broadcast<bool>("globalwait_set_active", false);
	}

	/// <summary>
	/// The reason argument is not read. The method reports a failed purchase and clears the wait.
	/// </summary>
	public void CancelWait(string reason) {
		Messenger.Broadcast<bool>("purchase_done", false);
		dismissWait();
	}

	/// <summary>
	/// POSTs a JSON body with receipt-data and sku to /iap/ios/&lt;uid&gt;. The purchase counts
	/// only if the reply has a payres object whose status is 0. A network error, a missing payres,
	/// a missing status or a nonzero status each show PAY_NOT_VALID.
	/// </summary>
	IEnumerator AskServerValidate(string sku, string receipt) {
		Debug.Log("to valid sku " + sku);
		Debug.Log("to valid rcpt " + receipt);
		string fullURL = URLs.getFullURL("/iap/ios") + "/" + MiscData.Instance().getUid();
		Hashtable headers = new Hashtable();
		headers.Add("Content-Type", "application/json");
		string jsonData = "{\"receipt-data\" : \"" + receipt + "\",\"sku\" : \"" + sku + "\"}";
		WWW w = new WWW(fullURL, System.Text.Encoding.UTF8.GetBytes(jsonData), headers);
		yield return w; 

		if (!string.IsNullOrEmpty(w.error)) {
			Debug.LogError("ask server err" + w.error);
			Messenger.Broadcast<string, float>("show_prompt", Strings.getString(StringEnum.PAY_NOT_VALID), waitDuration);

		} else {
			Debug.Log("got validate res " + w.text);
			var fullData = MiniJSON.Json.Deserialize(w.text) as Dictionary<string, object>;
			
			if (JsonHelper.JsonDataContainsKey(fullData, "payres")) {
				var data = fullData["payres"] as Dictionary<string, object>;
				if (!JsonHelper.JsonDataContainsKey(data, "status")) {
					Messenger.Broadcast<string, float>("show_prompt", Strings.getString(StringEnum.PAY_NOT_VALID), waitDuration);
					
				} else {
					int status = MJMessageHelper.parseInt32(data, "status");
					if (status != 0) {
						Messenger.Broadcast<string, float>("show_prompt", Strings.getString(StringEnum.PAY_NOT_VALID), waitDuration);
						
					} else {
						Messenger.Broadcast<string, float>("show_prompt", "您已经成功购买" +  MiscData.Instance().getSkuName(sku) + "，祝游戏愉快！", waitDuration);
						// Chips is replaced with the server's total, not added to. update_my_money
						// then lets listeners refresh their money displays.
						MiscData.Instance().Chips = MJMessageHelper.parseInt32(data, "chips"); 
						Messenger.Broadcast("update_my_money");
					}
				}	
			} else {
				Messenger.Broadcast<string, float>("show_prompt", Strings.getString(StringEnum.PAY_NOT_VALID), waitDuration);			
			}
			
			// statusUpdate is applied whenever it is present, whether or not the purchase was
			// valid.
			if (JsonHelper.JsonDataContainsKey(fullData, "statusUpdate")) {
				var data2 = fullData["statusUpdate"] as List<object>;
				MiscData.Instance().StatusUpdateFromServer(data2);
			}
		}
		
		// Reached after both the error branch and the success branch.
		dismissWait();
	}

	/// <summary>
	/// Example: "sku1|abc" gives SKU "sku1" and receipt "abc". With "a|b|c", anything after the
	/// second part is dropped. "bad" is a payment failure.
	/// </summary>
	void OnPurchaseDone(string data) {
		Debug.Log("purchase done! " + data);

        // data should be: SKU_CODE|receiptdata
		if (data == "bad") {
			Messenger.Broadcast<bool>("purchase_done", false);
			Messenger.Broadcast<string, float>("show_prompt", Strings.getString(StringEnum.PAY_FAILED), waitDuration);
            dismissWait();
		} else {
	        string[] tmp = data.Split('|');
	        if (tmp.Length < 2) {
				Messenger.Broadcast<bool>("purchase_done", false);
				Messenger.Broadcast<string, float>("show_prompt", Strings.getString(StringEnum.PAY_NOT_VALID), waitDuration);
                dismissWait();
	        } else {
				// Success is reported before the server validates the receipt. The wait stays up
				// until AskServerValidate finishes.
				Messenger.Broadcast<bool>("purchase_done", true);
				Messenger.Broadcast<string, float>("show_prompt", Strings.getString(StringEnum.PAY_SUCC), waitDuration);
		        StartCoroutine(AskServerValidate(tmp[0], tmp[1]));
			}
		}
	}

	/// <summary>
	/// isWaiting guards against re-entry, so a second call during a purchase is ignored.
	/// </summary>
	public void StartPurchase(string skuID) {
		Debug.Log("StartPurchase skuID " + skuID);
		if (isWaiting)
			return;

		if (CanPurchase()) {
			Debug.Log("can buy.");
			Messenger.Broadcast<bool>("globalwait_set_active", true);
        	Buy(skuID);
			isWaiting = true;
			pressTime = Time.time;
		} else {
			Messenger.Broadcast<string, float>("show_prompt", Strings.getString(StringEnum.PLS_OPEN_IAP), waitDuration);
			Debug.Log("you need open in app purchase.");
		}
	}	
}	
