// The persistent client data (on "Persistent Object"): sign-in by device id and the web fetches of lobby, own data,
// ranks, events and shop, kept across scene loads. With no server, uid stays empty and the game goes offline.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using MiniJSON;
using YouChangSDK;

public class MiscDataStore : MonoBehaviour
{
    public bool initLoading;
    public bool lobbyDataReady;
    public bool loginFatalError;
    public bool isFirstLoad = true;

    /// <summary>
    /// uid and sessionKey go into the cookie of every fetch. An empty uid after Login means
    /// offline.
    /// </summary>
    public string uid = string.Empty;
    public string sessionKey = string.Empty;
    public string loginPid = string.Empty;
    public string loginAid = string.Empty;
    /// <summary>
    /// Set by prepareLoginFromCachedData, these replace the sign-in request on the next Login only.
    /// cachedUid is emptied when used.
    /// </summary>
    string cachedUid = string.Empty;
    string cachedSkey = string.Empty;

    public string nickName = string.Empty;
    public int chips;
    public int chipsOnTable;
    public string myFaceURL = string.Empty;
    public string localEnemyName = "电脑";
    public string umeng_appkey = string.Empty;
    public string umeng_channel = string.Empty;
    public MySDKDll youChangSdk;

    public ResumeHandData resumeHandData = new ResumeHandData();
    public Dictionary<string, List<PizzaOrder>> lobbyUIDataDict;
    public Dictionary<string, RoomData> lobbyRoomDataDict;
    public Dictionary<string, FieldData> lobbyFieldDataDict;
    public List<object> lobbyServerArray;

    public bool profileDataReady;
    public ProfileData profileData;
    public bool taskDataReady;
    public List<TaskData> taskDataList = new List<TaskData>();
    public List<MsgData> msgDataList = new List<MsgData>();
    public List<MsgData> annoDataList = new List<MsgData>();

    public bool rankDataReady;
    public Dictionary<string, List<RankData>> rankDataDict;
    public bool eventDataReady;
    public List<EventData> eventDataList;
    public bool shopDataReady;
    public List<Sku> skus;
    public List<ExchangeItem> exchangeItemList;

    // sign-in

    public void Login()
    {
        // Resets the flags a caller polls. When LoginCrtn ends, either lobbyDataReady or
        // loginFatalError becomes true.
        initLoading = true;
        lobbyDataReady = false;
        loginFatalError = false;
        rankDataReady = false;
        eventDataReady = false;
        shopDataReady = false;
        lobbyUIDataDict = null;
        StartCoroutine(LoginCrtn());
    }

    IEnumerator LoginCrtn()
    {
        // The platform id defaults to the device-id platform. The account id is a random
        // 32-hex-digit GUID made on first run and saved with the pid, so later runs sign in as the
        // same account.
        loginPid = PlayerPrefs.GetString(PrefKeys.PERSISTENT_PID, PlatformIds.DEVICE_ID_PLATFORM);
        loginAid = PlayerPrefs.GetString(PrefKeys.PERSISTENT_AID);
        if (loginAid == string.Empty)
        {
            loginAid = Guid.NewGuid().ToString("N");
            PlayerPrefs.SetString(PrefKeys.PERSISTENT_AID, loginAid);
            PlayerPrefs.SetString(PrefKeys.PERSISTENT_PID, loginPid);
        }

        if (cachedUid == string.Empty)
        {
            yield return StartCoroutine(SignIn(loginAid, loginPid, (string u, string k) => { uid = u; sessionKey = k; }));
        }
        else
        {
            uid = cachedUid;
            sessionKey = cachedSkey;
            cachedUid = string.Empty;
        }

        // Each step runs only if the one before succeeded. An empty uid skips every fetch, and a
        // failed lobby or self fetch stops the chain. FetchEventData reports no result, so its
        // failure does not fail the login.
        bool ok = uid != string.Empty;
        if (ok)
            yield return StartCoroutine(FetchLobby((bool b) => { ok = b; }));
        if (ok)
            yield return StartCoroutine(FetchSelf((bool b) => { ok = b; }));
        if (ok)
            yield return StartCoroutine(FetchEventData());
        if (ok)
        {
            Debug.Log("login done uid " + uid);
            lobbyDataReady = true;
        }
        else
        {
            Debug.LogWarning("login failed, going offline");
            // On any failure uid is emptied so the game runs offline, and loginFatalError tells
            // the waiter that login has ended.
            uid = string.Empty;
            loginFatalError = true;
        }
    }

    IEnumerator SignIn(string aid, string pid, Action<string, string> callback)
    {
        Dictionary<string, string> args = new Dictionary<string, string>();
        args["aid"] = aid;
        args["pid"] = pid;
        Hashtable headers = new Hashtable();
        headers.Add("Content-Type", "application/json");
        // Sends {"aid":…,"pid":…} as a JSON body; a WWW with a body is a POST.
        WWW w = new WWW(URLs.getFullURL("/user/login"), Encoding.UTF8.GetBytes(Json.Serialize(args)), headers);
        yield return w;
        Dictionary<string, object> res = Parse(w);
        // The callback always runs. A failed request or an answer without uid gives empty strings,
        // which LoginCrtn reads as a failed sign-in.
        callback(JsonHelper.GetString(res, "uid"), JsonHelper.GetString(res, "skey"));
    }

    public void StartFetchUser(string accountId, string platformId, Action<string, string> callback)
    {
        // Signs in with the given ids without touching uid or sessionKey. Only the callback sees
        // the result.
        StartCoroutine(SignIn(accountId, platformId, callback));
    }

    public void prepareLoginFromCachedData(string newUid, string newSkey)
    {
        cachedUid = newUid;
        cachedSkey = newSkey;
    }

    public void SetOfflineUserData()
    {
        // Offline values are a guest name, 1000000 chips, and an empty profile and task list. The
        // ready flags are set as a successful fetch would set them.
        nickName = "游客";
        chips = 1000000;
        profileData = new ProfileData();
        profileDataReady = true;
        taskDataList = new List<TaskData>();
        taskDataReady = true;
    }

    // fetches

    Hashtable Headers()
    {
        Hashtable headers = new Hashtable();
        // The session travels as a cookie header of the form "uid=…; skey=…".
        headers.Add("Cookie", "uid=" + uid + "; skey=" + sessionKey);
        return headers;
    }

    WWW Get(string path)
    {
        return new WWW(URLs.getFullURL(path), null, Headers());
    }

    static Dictionary<string, object> Parse(WWW w)
    {
        // A request error gives null, and so does a body whose top level is not a JSON object.
        if (!string.IsNullOrEmpty(w.error))
        {
            Debug.LogWarning("web request failed: " + w.error);
            return null;
        }
        return Json.Deserialize(w.text) as Dictionary<string, object>;
    }

    IEnumerator FetchLobby(Action<bool> done)
    {
        WWW w = Get("/lobby");
        yield return w;
        Dictionary<string, object> d = Parse(w);
        // Only a failed request or a non-object body fails the fetch. Missing sections just give
        // empty data, since GetDict and GetList return empty containers.
        if (d == null)
        {
            done(false);
            yield break;
        }

        lobbyUIDataDict = new Dictionary<string, List<PizzaOrder>>();
        foreach (KeyValuePair<string, object> kvp in JsonHelper.GetDict(d, "lobby"))
        {
            List<PizzaOrder> orders = new List<PizzaOrder>();
            // A carousel whose value is not a list gets no items. A non-object entry still yields
            // a PizzaOrder, with an empty tag and mtlName.
            foreach (object o in kvp.Value as List<object> ?? new List<object>())
            {
                IDictionary od = o as IDictionary;
                PizzaOrder p = new PizzaOrder();
                p.tag = JsonHelper.GetString(od, "tag");
                p.mtlName = JsonHelper.GetString(od, "mtlName");
                p.argDict = new Dictionary<string, string>();
                foreach (KeyValuePair<string, object> a in JsonHelper.GetDict(od, "args"))
                    p.argDict[a.Key] = a.Value.ToString();
                orders.Add(p);
            }
            lobbyUIDataDict[kvp.Key] = orders;
        }

        lobbyRoomDataDict = new Dictionary<string, RoomData>();
        foreach (KeyValuePair<string, object> kvp in JsonHelper.GetDict(d, "rooms"))
        {
            IDictionary r = kvp.Value as IDictionary;
            RoomData room = new RoomData();
            room.name = JsonHelper.GetString(r, "name");
            room.baseBet = JsonHelper.GetInt(r, "baseBet");
            room.entry = JsonHelper.GetInt(r, "entry");
            // buyin here is always equal to entry.
            room.buyin = room.entry;
            room.roundTime = JsonHelper.GetInt(r, "roundTime");
            room.initWaitTime = JsonHelper.GetInt(r, "initWaitTime");
            room.nextWaitTime = JsonHelper.GetInt(r, "nextWaitTime");
            room.backMtlName = JsonHelper.GetString(r, "backMtlName");
            lobbyRoomDataDict[kvp.Key] = room;
        }

        lobbyFieldDataDict = new Dictionary<string, FieldData>();
        foreach (KeyValuePair<string, object> kvp in JsonHelper.GetDict(d, "fields"))
        {
            IDictionary f = kvp.Value as IDictionary;
            FieldData field = new FieldData();
            field._name = JsonHelper.GetString(f, "name");
            field._type = JsonHelper.GetInt(f, "type");
            field._baseBet = JsonHelper.GetInt(f, "baseBet");
            field._roundTime = JsonHelper.GetInt(f, "roundTime");
            field._entry = JsonHelper.GetInt(f, "entry");
            field._initWaitTime = JsonHelper.GetInt(f, "initWaitTime");
            field._nextWaitTime = JsonHelper.GetInt(f, "nextWaitTime");
            field._backMtlName = JsonHelper.GetString(f, "backMtlName");
            foreach (object p in JsonHelper.GetList(f, "prizes"))
            {
                PrizeData prize = new PrizeData();
                // Each list element is a bare number taken as one prize's chip count, kept in list
                // order.
                prize._count = Convert.ToInt32(p);
                field._listPrize.Add(prize);
            }
            lobbyFieldDataDict[kvp.Key] = field;
        }

        lobbyServerArray = JsonHelper.GetList(d, "servers");
        // resumeHandData is replaced on every lobby fetch. gameId is "" when the answer has no
        // resume.gameId.
        resumeHandData = new ResumeHandData();
        resumeHandData.gameId = JsonHelper.GetString(JsonHelper.GetDict(d, "resume"), "gameId");
        done(true);
    }

    public void FetchSelfData(Action<bool> onComplete)
    {
        StartCoroutine(FetchSelf(onComplete));
    }

    IEnumerator FetchSelf(Action<bool> done)
    {
        WWW w = Get("/user/self");
        yield return w;
        Dictionary<string, object> d = Parse(w);
        // The answer is valid only if it has a chips key. A null answer also fails here, because
        // JsonDataContainsKey returns false for null.
        if (!JsonHelper.JsonDataContainsKey(d, "chips"))
        {
            done(false);
            yield break;
        }

        nickName = JsonHelper.GetString(d, "name");
        chips = JsonHelper.GetInt(d, "chips");
        myFaceURL = JsonHelper.GetString(d, "face");
        profileData = ParseProfileData(JsonHelper.GetDict(d, "metrics"));
        profileDataReady = true;

        taskDataList = new List<TaskData>();
        foreach (object o in JsonHelper.GetList(d, "tasks"))
        {
            // Only the first four tasks, in the server's order, are kept.
            if (taskDataList.Count == 4) // the lobby has 4 task cards
                break;
            IDictionary t = o as IDictionary;
            TaskData task = new TaskData();
            task.id = JsonHelper.GetString(t, "id");
            task.name = JsonHelper.GetString(t, "name");
            task.desc = JsonHelper.GetString(t, "desc");
            task.curComplete = JsonHelper.GetInt(t, "curComplete");
            task.maxComplete = JsonHelper.GetInt(t, "maxComplete");
            task.timeStamp = JsonHelper.GetInt(t, "timeStamp");
            IDictionary r = JsonHelper.GetDict(t, "reward");
            // reward is filled in place, so this relies on TaskData creating it.
            task.reward.desc = JsonHelper.GetString(r, "desc");
            task.reward.amount = JsonHelper.GetInt(r, "amount");
            taskDataList.Add(task);
        }
        taskDataReady = true;

        // Both lists share one format and parser. A missing list replaces the old one with an
        // empty list.
        msgDataList = ParseMsgs(JsonHelper.GetList(d, "msgs"));
        annoDataList = ParseMsgs(JsonHelper.GetList(d, "annos"));
        done(true);
    }

    static List<MsgData> ParseMsgs(List<object> list)
    {
        List<MsgData> res = new List<MsgData>();
        foreach (object o in list)
        {
            IDictionary m = o as IDictionary;
            MsgData msg = new MsgData();
            msg.title = JsonHelper.GetString(m, "title");
            msg.content = JsonHelper.GetString(m, "content");
            msg.icon = JsonHelper.GetString(m, "icon");
            msg.timeStamp = JsonHelper.GetInt(m, "timeStamp");
            foreach (object b in JsonHelper.GetList(m, "buttons"))
            {
                IDictionary bd = b as IDictionary;
                ButtonAction action = new ButtonAction();
                action.label = JsonHelper.GetString(bd, "label");
                action.actionType = HTTPCSAction.ButtonActionByString(JsonHelper.GetString(bd, "action"));
                foreach (KeyValuePair<string, object> a in JsonHelper.GetDict(bd, "args"))
                    action.args[a.Key] = a.Value.ToString();
                msg.buttons.Add(action);
            }
            res.Add(msg);
        }
        return res;
    }

    public static ProfileData ParseProfileData(Dictionary<string, object> metrics)
    {
        ProfileData p = new ProfileData();
        // Absent metrics give zeros, and a null metrics dictionary is tolerated by GetInt.
        p.matchWinCnt = JsonHelper.GetInt(metrics, "matchWinCnt");
        p.duelWinCnt = JsonHelper.GetInt(metrics, "duelWinCnt");
        p.bestCombo = JsonHelper.GetInt(metrics, "bestCombo");
        p.bigFan = JsonHelper.GetInt(metrics, "bigFan");
        return p;
    }

    // a GET whose JSON answer, if any, is read by read
    IEnumerator Fetch(string path, Action<Dictionary<string, object>> read)
    {
        WWW w = Get(path);
        yield return w;
        Dictionary<string, object> d = Parse(w);
        // On failure read is not called, so the old data and its ready flag stay as they were.
        if (d != null)
            read(d);
    }

    /// <summary>
    /// A non-object element reaches row as null, which the JsonHelper getters turn into empty
    /// fields.
    /// </summary>
    static List<T> Rows<T>(Dictionary<string, object> d, string key, Func<IDictionary, T> row)
    {
        List<T> rows = new List<T>();
        foreach (object o in JsonHelper.GetList(d, key))
            rows.Add(row(o as IDictionary));
        return rows;
    }

    public IEnumerator FetchRankData()
    {
        // This returns Fetch's enumerator without running it. The caller must start it with
        // StartCoroutine or yield it; calling FetchRankData alone sends no request.
        return Fetch("/rank", (Dictionary<string, object> d) =>
        {
            rankDataDict = new Dictionary<string, List<RankData>>();
            // All three boards are always rebuilt, and a board missing from the answer becomes an
            // empty list.
            foreach (string key in new string[] { "gain", "wealth", "champion" })
            {
                rankDataDict[key] = Rows(d, key, (IDictionary r) => new RankData { name = JsonHelper.GetString(r, "name"),
                    value = JsonHelper.GetString(r, "value"), faceURL = JsonHelper.GetString(r, "face") });
            }
            // Set only after a parsed answer, so a failed fetch leaves the flag as it was.
            rankDataReady = true;
        });
    }

    public IEnumerator FetchEventData()
    {
        return Fetch("/events", (Dictionary<string, object> d) =>
        {
            // An answer without "events" gives an empty list and still sets eventDataReady.
            eventDataList = Rows(d, "events", (IDictionary e) => new EventData { title = JsonHelper.GetString(e, "title"),
                content = JsonHelper.GetString(e, "content"), timeStamp = JsonHelper.GetInt(e, "timeStamp") });
            eventDataReady = true;
        });
    }

    public IEnumerator FetchShopData()
    {
        return Fetch("/shop", (Dictionary<string, object> d) =>
        {
            // hidden is true only for a stored bool true, because of GetBool.
            skus = Rows(d, "skus", (IDictionary s) => new Sku { id = JsonHelper.GetString(s, "id"), name = JsonHelper.GetString(s, "name"),
                desc = JsonHelper.GetString(s, "desc"), iconURL = JsonHelper.GetString(s, "iconURL"), price = JsonHelper.GetInt(s, "price"),
                hidden = JsonHelper.GetBool(s, "hidden") });
            exchangeItemList = Rows(d, "exchange", (IDictionary x) => new ExchangeItem { id = JsonHelper.GetString(x, "id"),
                name = JsonHelper.GetString(x, "name"), desc = JsonHelper.GetString(x, "desc"), price = JsonHelper.GetInt(x, "price"),
                hidden = JsonHelper.GetBool(x, "hidden") });
            // Both shop lists are replaced before the flag is set, so a caller that sees it ready
            // sees both lists.
            shopDataReady = true;
        });
    }

    // tasks

    public TaskData GetTaskById(string id)
    {
        // Returns null when no task has the id. Ids are compared as exact strings.
        return taskDataList.Find((TaskData t) => t.id == id);
    }

    public void RemoveTaskById(string id)
    {
        // Removes every task with the id, and does nothing if none matches.
        taskDataList.RemoveAll((TaskData t) => t.id == id);
    }
}
