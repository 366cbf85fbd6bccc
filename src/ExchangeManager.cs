// Exchanges chips for a shop item on the server, then applies the answer (new chips, status updates).
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using MiniJSON;

public class ExchangeManager : MonoBehaviour {
    /// <summary>
    /// Instance() adds this component when none exists and returns this field. It relies on Awake
    /// having set the field while AddComponent ran.
    /// </summary>
    static ExchangeManager ins_;
    /// <summary>
    /// Blocks a second request while one is pending. It is cleared only at the end of the
    /// coroutine, on both success and failure.
    /// </summary>
    bool isWaiting;
    float waitDuration = 7.0f;

    public static ExchangeManager Instance()
    {
        if (ins_ == null)
            MiscData.Instance().dataStore.gameObject.AddComponent<ExchangeManager>();
        return ins_;
    }

    void Awake()
    {
        ins_ = this;
    }

    public void StartExchange(string id)
    {
        if (isWaiting)
            return;
        isWaiting = true;
        // The global wait overlay stays up for the whole request and is hidden again at the end on
        // either path.
        Messenger.Broadcast<bool>("globalwait_set_active", true);
        StartCoroutine(Exchange(id));
    }

    IEnumerator Exchange(string id)
    {
        Hashtable headers = new Hashtable();
        // The session goes as uid and skey cookies, and the body is the JSON object {"id": id}.
        headers.Add("Cookie", "uid=" + MiscData.Instance().getUid() + "; skey=" + MiscData.Instance().getSessionKey());
        headers.Add("Content-Type", "application/json");
        Dictionary<string, string> args = new Dictionary<string, string>();
        args["id"] = id;
        WWW w = new WWW(URLs.getFullURL("/shop/exchange"), Encoding.UTF8.GetBytes(Json.Serialize(args)), headers);
        yield return w;

        // A network error or a reply that is not a JSON object gives null. That fails the status
        // check below and takes the failure path.
        Dictionary<string, object> res = string.IsNullOrEmpty(w.error) ? Json.Deserialize(w.text) as Dictionary<string, object> : null;
        // Success needs a "status" of 0. Chips are only overwritten when the reply carries them,
        // but the money display is refreshed either way.
        if (JsonHelper.JsonDataContainsKey(res, "status") && JsonHelper.GetInt(res, "status") == 0)
        {
            if (JsonHelper.JsonDataContainsKey(res, "chips"))
                MiscData.Instance().Chips = JsonHelper.GetInt(res, "chips");
            Messenger.Broadcast("update_my_money");
            Messenger.Broadcast<string, float>("show_prompt", Strings.getString(StringEnum.EXCHANGE_SUCC), waitDuration);
        }
        else
        {
            Debug.LogWarning("exchange failed " + (w.error ?? w.text));
            Messenger.Broadcast<string, float>("show_prompt", Strings.getString(StringEnum.EXCHANGE_FAILED), waitDuration);
        }
        // Status updates are applied whether the exchange succeeded or failed.
        if (JsonHelper.JsonDataContainsKey(res, "statusUpdate"))
            MiscData.Instance().StatusUpdateFromServer(res["statusUpdate"] as List<object>);

        isWaiting = false;
        Messenger.Broadcast<bool>("globalwait_set_active", false);
    }
}
