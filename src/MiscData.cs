/*
 * Acts as the lobby scene's singleton over a MiscDataStore component that sits on a "Persistent
 * Object", found by name or created once in Awake. Most of its properties only forward to that
 * store. Awake registers Messenger listeners for server notifications, reload requests and user
 * authorization. Start wires up the dialogs and badges, chooses offline or online mode by whether
 * a uid exists, and starts analytics and the face download. Server status updates arrive as JSON
 * arrays and change task progress in the store, which queues copies until FlushSendUpdateTask
 * broadcasts them; Update then polls flags for reload, ping timeout, heartbeat and retry, while
 * HTTP calls run as coroutines authenticated by a uid/skey cookie.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;


using YouChangSDK;

using System;

// misc game state data.
// in this lesson, use this to house lobby data

// one in memory location for game to put misc data
// derive it to put game-wise logic
public class MiscData : MonoBehaviour
{
    // UI External Handle
    public bool refuseServerGameMsg = true;


    // SINGLETON
    private static MiscData ins_ = null;
    /// <summary>
    /// Returns whichever MiscData ran Awake last. It is null until then, so callers running earlier
    /// get null.
    /// </summary>
    public static MiscData Instance()
    {
        return ins_;
    }

    // UI components

    private RankDlgLogic  rankDlgLogic;
    private MsgDlgLogic   msgDlgLogic;
    private EventDlgLogic eventDlgLogic;
    private ProfileDlgLogic profileDlgLogic;
    private ShopDlgLogic shopDlgLogic;
    private GameObject msgIndicator;
    private GameObject evtIndicator;


    // update control
    private const float pingTimeout = 3.0f;
    private bool needFetchRank;
    private bool needFetchMsg;
    private bool needFetchEvent;
    private bool needFetchProfile;
    private bool needFetchTask;
    private bool needFetchShop;
    public bool initLoading;

    /// <summary>
    /// This is the number of seconds between "trigger_match_timer" broadcasts sent from Update.
    /// </summary>
    private float triggerHeartbeatInterval = 30.0f;

    private static int taskTesti;

    // local cache
    public MiscDataStore dataStore;

    // special handle for task, wtf
    private List<TaskData> taskUpdateToSend;

    /// <summary>
    /// Broadcasts each snapshot queued by UpdateTaskMetric, in arrival order, then empties the
    /// queue. Until this runs, "task_data_updated_1" listeners hear nothing about task progress.
    /// </summary>
    public void FlushSendUpdateTask() 
    {
        for (int i = 0; i < taskUpdateToSend.Count; i++)
        {
            Messenger.Broadcast<TaskData>("task_data_updated_1", taskUpdateToSend[i]);
        }
        taskUpdateToSend.Clear();
    }

    /// <summary>
    /// Counts tasks whose timeStamp is newer than the stored TASK_LAST_CHECKED_time, and returns 0
    /// while tasks are not loaded. GetInt returns 0 for a missing key, so before the first check
    /// every task with a positive timestamp counts.
    /// </summary>
    public int newTaskCount
    {
        get
        {
            if (!dataStore.taskDataReady)
            {
                return 0;
            }
            int cnt = 0;
            foreach (TaskData v in dataStore.taskDataList)
            {
                if (v.timeStamp > PlayerPrefs.GetInt(PrefKeys.TASK_LAST_CHECKED_time))
                    cnt++;
            }
            return cnt;
        }
    }

    // UI Event Callbacks

    private void UpdateTaskMetric(string taskId, int newMetric)
    {
        // An unknown task id is logged and dropped, not queued.
        TaskData tf = dataStore.GetTaskById(taskId);
        if (tf == null)
        {
            Debug.LogWarning("no such taskID " + taskId);
            return;
        }
        // The live record is updated before it is copied, so the queued snapshot carries the new
        // metric even if the task is removed next.
        tf.curComplete = newMetric;
        TaskData tu = new TaskData(tf);
        // A task that reaches its goal leaves the store; for example, curComplete 5 with
        // maxComplete 5 is removed. Its snapshot is still queued, so listeners see the completion.
        if (tf.curComplete >= tf.maxComplete)
            dataStore.RemoveTaskById(tf.id);
        taskUpdateToSend.Add(tu);
    }


    // parse the server returned arrays
    public void StatusUpdateFromServer(List<System.Object> objs)
    {
        Debug.Log("in status update process");
        // A null list is ignored, which covers server text that is not a JSON array.
        if (objs == null)
        {
            return;
        }
        Debug.Log("in status update process objcnt" + objs.Count);
        foreach (object elem in objs)
        {
            Dictionary<string, object> objValue = elem as Dictionary<string, object>;
            if (JsonHelper.JsonDataContainsKey(objValue, "type"))
            {
                int notifyType = MJMessageHelper.parseInt32(objValue, "type");
                // Type 1 carries task progress: value maps each task id to an object with
                // metricValue. For example, {"type":1,"value":{"101":{"metricValue":1}}} sets task
                // 101 to 1, while entries without metricValue are skipped.
                if (notifyType == 1)
                {
                    // task changed, should update local cache
                    if (!JsonHelper.JsonDataContainsKey(objValue, "value"))
                        continue;
                    Dictionary<string, object> taskList = objValue["value"] as Dictionary<string, object>;
                    foreach (KeyValuePair<string, object> kvp in taskList)
                    {
                        Dictionary<string, object> taskValue = kvp.Value as Dictionary<string, object>;
                        if (!JsonHelper.JsonDataContainsKey(taskValue, "metricValue"))
                            continue;
                        int newMetric = MJMessageHelper.parseInt32(taskValue, "metricValue");
                        UpdateTaskMetric(kvp.Key, newMetric);
                    }
                }
                else if (notifyType == 2)
                {
                    // fetch who, and what to fetch?
                    FetchSelfData((bool b) =>
                        {
                            // Type 2 refetches the player's own data. On success the profile,
                            // messages and announcements, message badge and money display are all
                            // refreshed; on failure nothing is touched.
                            if (b)
                            {
                                Messenger.Broadcast("profile_data_updated");
                                Messenger.Broadcast("msg_anno_data_updated");
                                UpdateMsgIndicator();
                                Messenger.Broadcast("update_my_money_if_showing");
                            }
                        });
                }
            }
        }
    }

    /// <summary>
    /// Handles "server_notify_status_update" and also the success reply of PostUpdateMetricQuery.
    /// Any payload that is not a JSON array deserializes to null and is dropped.
    /// </summary>
    void onServerNotifyStatusUpdate(string data)
    {
        Debug.Log("got server notify " + data);
        List<System.Object> objs = Json.Deserialize(data) as List<System.Object>;
        StatusUpdateFromServer(objs);
    }

    /// <summary>
    /// Replaces the room dictionary with one fixed room keyed R01 (baseBet 100, buyin 1000,
    /// roundTime 10). getRoomData("R01") returns it once lobbyDataReady is true.
    /// </summary>
    void BuildRoomData()
    {
        dataStore.lobbyRoomDataDict = new Dictionary<string, RoomData>();
        RoomData aRoom = new RoomData();
        aRoom.name = "test";
        aRoom.baseBet = 100;
        aRoom.buyin = 1000;
        aRoom.roundTime = 10;
        dataStore.lobbyRoomDataDict["R01"] = aRoom;
    }




    /// <summary>
    /// Without lobby UI data, BuildTest.Build runs and lobbyDataReady is set, so later readiness
    /// checks pass. Otherwise there is one "pizza_build" broadcast per dictionary entry, carrying
    /// the key and its list.
    /// </summary>
    void OrderPizza()
    {
        if (dataStore.lobbyUIDataDict == null)
        {
            // at least build a main lobby
            BuildTest.Build();
            dataStore.lobbyDataReady = true;
            return;
        }
        foreach (KeyValuePair<string, List<PizzaOrder>> kvp in dataStore.lobbyUIDataDict)
        {
            Messenger.Broadcast<string, List<PizzaOrder>>("pizza_build", kvp.Key, kvp.Value);
        }
    }

    // TCP callback

    void onServerNotify(string s)
    {
        // Handles "server_notify_trigger". The payload must be a JSON object with a type, and a
        // non-empty msg is shown as a prompt with that type and a duration of -1.
        Debug.Log("got tcp notify " + s); // this only can happen in lobby
        IDictionary jData = Json.Deserialize(s) as Dictionary<string, System.Object>;
        if (!JsonHelper.JsonDataContainsKey(jData, "type"))
            return;

        int type = MJMessageHelper.parseInt32(jData, "type");
        // A missing msg key reads as null through the non-generic IDictionary indexer, so nothing
        // is shown.
        string serverMessage = jData["msg"] as string;
        if (!string.IsNullOrEmpty(serverMessage))
        {
            Messenger.Broadcast<string, int, float>("show_prompt_3", serverMessage, type, -1);
        }
    }


    // to request and store self data

    public void FetchSelfData(System.Action<bool> onComplete)
    {
        // onComplete gets the store's success flag, which the type 2 branch of
        // StatusUpdateFromServer checks before refreshing views.
        dataStore.FetchSelfData(onComplete);
    }

    // Local Event Controlled Cache Update

    public void UpdateEventIndicator()
    {
        // Counts events newer than EVENT_LAST_CHECKED_time. Zero hides the badge, 1 to 9 shows the
        // digit, and 10 or more shows "N". evtIndicator is assigned in Start, so this must not run
        // before Start.
        int cnt = 0;
        if (dataStore.eventDataList != null)
        {
            int lastChecked = PlayerPrefs.GetInt(PrefKeys.EVENT_LAST_CHECKED_time);
            foreach (EventData v in dataStore.eventDataList)
            {
                if (v.timeStamp > lastChecked)
                    cnt++;
            }
        }

        if (0 == cnt)
        {
            evtIndicator.SetActive(false);
        }
        else
        {
            evtIndicator.SetActive(true);
            evtIndicator.transform.FindChild("Label").GetComponent<UILabel>().text = cnt > 9 ? "N" : cnt.ToString();
        }
    }
    /// <summary>
    /// Posts {metricId: value} as JSON to /user/updtmtrc with the session cookie. The reply is
    /// treated as a status-update array, so local task progress changes only after the server
    /// answers.
    /// </summary>
    IEnumerator PostUpdateMetricQuery(string mid, int v)
    {
        string fullURL = URLs.getFullURL("/user/updtmtrc");

        Hashtable headers = new Hashtable();
        headers.Add("Cookie", "uid=" + getUid() + "; skey=" + getSessionKey());
        headers.Add("Content-Type", "application/json");

        Dictionary<string, int> bodyDict = new Dictionary<string, int>();
        bodyDict[mid] = v;
        string body = Json.Serialize(bodyDict);
        Debug.Log("json.serialize " + body);
        WWW w = new WWW(fullURL, System.Text.Encoding.UTF8.GetBytes(body), headers);

        yield return w;
        // An empty or null error means success. On failure only the error is logged, and there is
        // no retry.
        if (!string.IsNullOrEmpty(w.error))
        {
            Debug.LogWarning("post update metric failed");
            if (w.error != null)
                Debug.LogWarning(w.error);
        }
        else
        {
            Debug.LogWarning("update metric succ " + w.text);
            onServerNotifyStatusUpdate(w.text);
        }

    }
    /// <summary>
    /// Clears the flag set in OnApplicationPause. If this is not called within pingTimeout (3 s) of
    /// resuming, Update reloads the scene.
    /// </summary>
    public void GotResPing()
    {
        needPingRes = false;
    }

    /// <summary>
    /// Does a linear search by id and returns false while tasks are not loaded. UpdateTaskMetric
    /// removes completed tasks, so their ids no longer match.
    /// </summary>
    public bool hasTask(string tid)
    {
        if (!TaskDataReady || TaskData == null)
            return false;
        foreach (TaskData tf in TaskData)
        {
            if (tid == tf.id)
                return true;
        }
        return false;
    }

    /// <summary>
    /// The request coroutine runs on this component and stops if this object is destroyed.
    /// </summary>
    public void UpdateMetricToServer(string metricId, int value)
    {
        StartCoroutine(PostUpdateMetricQuery(metricId, value));
    }

    // should be triggered by tcp
    public void UpdateMsgIndicator()
    {
        // Uses the same badge rule as UpdateEventIndicator, but against MSG_LAST_READ_TIME and the
        // message list. msgIndicator is assigned in Start.
        int cnt = 0;
        if (dataStore.msgDataList != null)
        {
            int lastRead = PlayerPrefs.GetInt(PrefKeys.MSG_LAST_READ_TIME);
            foreach (MsgData v in dataStore.msgDataList)
            {
                if (v.timeStamp > lastRead)
                    cnt++;
            }
        }

        if (0 == cnt)
        {
            msgIndicator.SetActive(false);
        }
        else
        {
            msgIndicator.SetActive(true);
            msgIndicator.transform.FindChild("Label").GetComponent<UILabel>().text = cnt > 9 ? "N" : cnt.ToString();
        }
    }

    /// <summary>
    /// Set by triggerReload, by onUserAuthorized and by its login callback. Update acts on it in
    /// the next frame, so a reload requested from a callback is carried out from the main loop.
    /// </summary>
    private bool needReload;
    public bool needResume;
    /// <summary>
    /// The flag is cleared before LoadLevel because the scene change is not immediate, and Update
    /// would otherwise request it again. Messenger.Cleanup runs first, and the new scene's Awake
    /// registers its listeners again.
    /// </summary>
    void reload()
    {
        Messenger.Cleanup();
        needReload = false;
        UnityEngine.Application.LoadLevel(0);
    }

    void triggerReload()
    {
        Debug.Log("triggerReload");
        needReload = true;
    }

    /// <summary>
    /// While enabled, Update broadcasts "init_play_retry" every 10 s, counted from
    /// StartInitPlayRetryTimer. StopInitPlayRetryTimer and the back-button listener in Awake turn
    /// it off.
    /// </summary>
    private bool initPlayRetryEnabled=false;
    private float initPlayRetryLastTrigger;

    /// <summary>
    /// Set in Start from whether a uid exists. When true, resuming the app skips the network ping.
    /// </summary>
    private bool isOffline;
    public void StartInitPlayRetryTimer()
    {
        initPlayRetryEnabled = true;
        initPlayRetryLastTrigger = Time.time;
    }
    public void StopInitPlayRetryTimer()
    {
        initPlayRetryEnabled = false;
    }

    /// <summary>
    /// On resume (st is false) while online, a match ping is requested and the pingTimeout window
    /// opens, which GotResPing must close. Pausing only logs.
    /// </summary>
    void OnApplicationPause(bool st)
    {
        if (st)
        {
            Debug.Log("will Pause");
        }
        else
        {
            Debug.Log("did reenter");
            if (!isOffline)
            {
                Messenger.Broadcast("trigger_match_ping");
                pingStartTime = Time.time;
                needPingRes = true;
            }
        }
    }

    /// <summary>
    /// Makes this object the singleton and binds dataStore to the store on "Persistent Object".
    /// That object is created, with store, CloudStats and GameCenterManager components, only if
    /// none exists by that name.
    /// </summary>
    void Awake()
    {
        ins_ = this;

        // The queue is created before the listeners are registered, because a status update queues
        // tasks into it.
        taskUpdateToSend = new List<TaskData>();

        GameObject po = GameObject.Find("Persistent Object");
        if (null == po)
        {
            po = new GameObject("Persistent Object");
            po.AddComponent<MiscDataStore>();
            po.AddComponent<CloudStats>();
            po.AddComponent<GameCenterManager>();
        }
        dataStore = po.GetComponent<MiscDataStore>();

        needFetchRank = true;
        needFetchMsg = true;
        needFetchEvent = true;
        Messenger.AddListener<string>("server_notify_status_update", onServerNotifyStatusUpdate);
        Messenger.AddListener<string>("server_notify_trigger", onServerNotify);
        Messenger.AddListener("trigger_reload", triggerReload);

        Messenger.AddListener<string, string>("user_authorized", onUserAuthorized);
        Messenger.AddListener<bool>("back_button_pressed_1", (bool showExit) => { initPlayRetryEnabled = false; });
    }

    // ui ref
    private float lastTriggerHeartbeatTime;

    /// <summary>
    /// Dialogs and badges are found by child path. A missing child makes FindChild return null, so
    /// the chained GetComponent or gameObject call throws.
    /// </summary>
    void Start()
    {
        rankDlgLogic = transform.FindChild("RankDlg").GetComponent<RankDlgLogic>();
        msgDlgLogic = transform.FindChild("MsgDlg").GetComponent<MsgDlgLogic>();
        eventDlgLogic = transform.FindChild("EventDlg").GetComponent<EventDlgLogic>();
        profileDlgLogic = transform.FindChild("ProfileDlg").GetComponent<ProfileDlgLogic>();
        shopDlgLogic = transform.FindChild("ShopDlg").GetComponent<ShopDlgLogic>();
        msgIndicator = transform.FindChild("LobbyUI/button_msg/Indicator").gameObject;
        evtIndicator = transform.FindChild("LobbyUI/BottomRightButtonGroup/button_event/Indicator").gameObject;
        miscUICtrl = GetComponent<MiscUICtrl>();
        UpdateEventIndicator();
        UpdateMsgIndicator();
        OrderPizza();
        // use server list for debugging, use local set later
        if (dataStore.lobbyDataReady)
        {
            AppGameData.getInstance().serverList = dataStore.lobbyServerArray;
        }


        // An empty uid is treated as first launch: a connection-failed prompt shows for 5 s,
        // offline play is enabled and the store fills in offline user data. Otherwise the game
        // server starts, a stored hand with a non-empty gameId switches the controller to
        // BackPlay, and shop data is requested.
        if (dataStore.uid == string.Empty)
        {
            // first launch, go through no-login process
            isOffline = true;
            Messenger.Broadcast<string, float>("show_prompt", Strings.getString(StringEnum.CONNECT_FAILED), 5.0f);
            Messenger.Broadcast<bool>("enable_offline_game", true);
            dataStore.SetOfflineUserData();
        }
        else
        {
            isOffline = false;
            GameProxy gp = Singleton.getInstance(ClassName.GAME_PROXY) as GameProxy;
            // bad, push to game controller ready list?
            GameServer.Instance().startGame(false);
            if (dataStore.resumeHandData.gameId != string.Empty)
            {
                (Singleton.getInstance(ClassName.GAME_CONTROLLER) as GameController).switchGameState(GameCtrlState.BackPlay);
            }
            RefreshShopData();            
        }
        // These broadcasts run in both modes, after the store holds either offline or fetched
        // data.
        Messenger.Broadcast("update_my_name");
        Messenger.Broadcast("update_my_money");
        Messenger.Broadcast("init_load_done");
        
        // Analytics starts with the store's app key and channel. The face is fetched only when a
        // face URL is set, and a null texture leaves myFaceTex unchanged.
        CloudStats.Instance().Init(UmengAppKey, UmengChannel);
        if (string.Empty != dataStore.myFaceURL)
        {
            TextureFetcher.Instance().Fetch(URLs.getFullFaceURL(dataStore.myFaceURL),
                (Texture2D tex) =>
                {
                    if (tex != null)
                    {
                        myFaceTex = tex;
                        Messenger.Broadcast("update_my_face");
                    }
                });
        }
    }

    public Texture2D myFaceTex;

    /// <summary>
    /// Skips null textures and textures that Utilities.texEqual reports equal to the current face,
    /// so authorizing again with the same picture uploads nothing.
    /// </summary>
    void UploadFace(Texture2D tex)
    {
        if (tex == null)
        {
            Debug.LogWarning("null face");
            return;
        }
        // compare to existing, avoid upload if they are the same
        if (myFaceTex != null && Utilities.texEqual(myFaceTex, tex))
        {
            Debug.Log("same tex no upload");
            return;
        }
        StartCoroutine(uploadCrtn(tex));
    }

    /// <summary>
    /// Sends the PNG as form data to /user/upface/{uid}/{skey}. myFaceTex is replaced and
    /// "update_my_face" is broadcast only when the reply has status 0; any other reply keeps the
    /// old face.
    /// </summary>
    IEnumerator uploadCrtn(Texture2D tex)
    {
        WWWForm form = new WWWForm();
        form.AddBinaryData("face", tex.EncodeToPNG(), "dummyfile.png", "image/png");
        WWW uploadWWW = new WWW(URLs.getFullURL("/user/upface")+"/" + getUid()+"/"+getSessionKey(), form);
        yield return uploadWWW;
        if (!string.IsNullOrEmpty(uploadWWW.error))
        {
            Debug.LogWarning("req set face err ");
            if (uploadWWW.error != null)
                Debug.LogWarning(uploadWWW.error);
        }
        else
        {
            Debug.Log("req set face succ " + uploadWWW.text);
            IDictionary resDict = Json.Deserialize(uploadWWW.text) as Dictionary<string, object>;
            if (JsonHelper.JsonDataContainsKey(resDict, "status") && MJMessageHelper.parseInt32(resDict, "status") == 0)
            {
                myFaceTex = tex;
                Messenger.Broadcast("update_my_face");
            }
        }
    }
    /// <summary>
    /// An empty accountId means platform login failed. Under any login other than device id, the
    /// saved platform ids are deleted and a reload falls back to device login; under device login
    /// the call is ignored.
    /// </summary>
    void onUserAuthorized(string accountId, string userName)
    {
        if (string.Empty == accountId)
        {
            if (dataStore.loginPid != PlatformIds.DEVICE_ID_PLATFORM)
            {
                // retreat from gc login to device id login
                PlayerPrefs.DeleteKey(PrefKeys.PERSISTENT_AID);
                PlayerPrefs.DeleteKey(PrefKeys.PERSISTENT_PID);
                needReload = true;
                // trigger reload and go through device login logic
            }
            return;
        }
        // Nothing is done when this same platform account is already the active login.
        if (accountId == dataStore.loginAid && dataStore.loginPid == PlatformIds.GAME_CENTER)
        {
            return;
        }
        Debug.Log("got game center aid " + accountId);

        // The callback has three outcomes. An empty uid is only logged. A uid different from the
        // current one saves the platform ids, primes the store with the new uid and skey, and
        // reloads. The same uid only refreshes the session key, the name and the face.
        dataStore.StartFetchUser(accountId, PlatformIds.GAME_CENTER, (string newUid, string newSkey) =>
            {
                if (newUid == string.Empty)
                {
                    Debug.Log("2nd login failed");
                }
                else if (newUid != getUid())
                {
                    // rewrite primary key to playerpref
                    // cache user data obrained
                    // trigger reload
                    PlayerPrefs.SetString(PrefKeys.PERSISTENT_AID, accountId);
                    PlayerPrefs.SetString(PrefKeys.PERSISTENT_PID, PlatformIds.GAME_CENTER);
                    dataStore.prepareLoginFromCachedData(newUid, newSkey);
                    needReload = true;
                }
                else
                {
                    // modifies the uname and upload the face, and hope it is not happening very ofte
                    dataStore.sessionKey = newSkey;
                    ReqSetName(userName);
                    
                    if (null != Social.localUser.image)
                    {
                        // The platform image is uploaded only when it is not exactly 76 by 76. For
                        // example, 128x128 is sent and 76x76 is not.
                        if (Social.localUser.image.width != 76 || Social.localUser.image.height != 76)
                            UploadFace(Social.localUser.image);
                        Debug.Log("same login id img dim " + Social.localUser.image.width + "*" + Social.localUser.image.height);
                    }
                }
            });

    }


    private bool needPingRes;
    private float pingStartTime;


    private MiscUICtrl miscUICtrl;

    void Update()
    {
        if (needReload)
        {
            reload();
        }
        // For example, resuming at t=100 with no GotResPing by t=103.01 gives 3.01 > 3 and a
        // reload.
        if (needPingRes && Time.time - pingStartTime > pingTimeout)
        {
            // we think network is dead, go back to connect
            reload();
        }
        // lastTriggerHeartbeatTime starts at 0, so the first heartbeat goes out once Time.time
        // passes 30.
        if (Time.time - lastTriggerHeartbeatTime > triggerHeartbeatInterval)
        {
            Messenger.Broadcast("trigger_match_timer");
            lastTriggerHeartbeatTime = Time.time;
        }

        if (initPlayRetryEnabled && Time.time - initPlayRetryLastTrigger > 10.0f)
        {
            Messenger.Broadcast("init_play_retry");
            initPlayRetryLastTrigger = Time.time;
        }
    }

    /// <summary>
    /// Each fetch is skipped once the store reports its data ready. The coroutine runs on the
    /// store, not on this object.
    /// </summary>
    public void RefreshRankData()
    {
        if (dataStore.rankDataReady)
            return;
        dataStore.StartCoroutine(dataStore.FetchRankData());
    }
    public void RefreshEventData()
    {
        Debug.Log("refreshEventDlg");
        if (dataStore.eventDataReady)
            return;
        dataStore.StartCoroutine(dataStore.FetchEventData());
    }
    public void RefreshProfileData()
    {
        Debug.Log("refreshProfileDlg");
        if (dataStore.profileDataReady)
            return;
    }
    public void RefreshShopData()
    {
        if (dataStore.shopDataReady)
            return;
        dataStore.StartCoroutine(dataStore.FetchShopData());
    }

    /// <summary>
    /// A name equal to the current nickname sends no request.
    /// </summary>
    public void ReqSetName(string newName)
    {
        if (newName == Nickname)
        {
            return;
        }
        StartCoroutine(ReqSetNameCrtn(newName));
    }


    /// <summary>
    /// Posts {"newName": ...} to /user/setnick with the uid/skey cookie. Only status 0 updates the
    /// stored nickname and redraws the name and profile views.
    /// </summary>
    IEnumerator ReqSetNameCrtn(string newName)
    {
        Dictionary<string, string> args = new Dictionary<string, string>();
        args["newName"] = newName;
        string body = Json.Serialize(args);

        Hashtable headers = new Hashtable();
        headers.Add("Cookie", "uid=" + getUid() + "; skey=" + getSessionKey());
        headers.Add("Content-Type", "application/json");

        WWW w = new WWW(URLs.getFullURL("/user/setnick"), System.Text.Encoding.UTF8.GetBytes(body), headers);

        yield return w;
        if (!string.IsNullOrEmpty(w.error))
        {
            Debug.LogWarning("req set nick err ");
            if (w.error != null)
                Debug.LogWarning(w.error);
        }
        else
        {
            Debug.Log("req set nick succ " + w.text);
            IDictionary resDict = Json.Deserialize(w.text) as Dictionary<string, object>;
            if (JsonHelper.JsonDataContainsKey(resDict, "status") && MJMessageHelper.parseInt32(resDict, "status") == 0)
            {
                dataStore.nickName = newName;
                Messenger.Broadcast("update_my_name");
                Messenger.Broadcast("profile_data_updated");
            }
        }
    }

    /// <summary>
    /// Acts on a server-directed UI action: the reply needs a type that HTTPCSAction recognises and
    /// an args object, or nothing happens. SWITCH_UI converts each arg to a string, so non-string
    /// values become null, and broadcasts them. PROMPT shows args.text for the given duration,
    /// defaulting to 5 seconds.
    /// </summary>
    public void ProcessHTTPResAction(string res)
    {
        Dictionary<string, object> ret = Json.Deserialize(res) as Dictionary<string, object>;
        if (ret == null)
            return;
        if (!JsonHelper.JsonDataContainsKey(ret, "type"))
            return;
        String type = ret["type"] as string;
        ServerResActionType resType = HTTPCSAction.ServerResActionByString(type);
        if (resType == ServerResActionType.UNKNOWN)
            return;

        if (!JsonHelper.JsonDataContainsKey(ret, "args"))
            return;
        Dictionary<string, object> args = ret["args"] as Dictionary<string, object>;
        // for now, SWITCH_UI is the last POP SERVER ACT
        if (resType == ServerResActionType.SWITCH_UI)
        {
            Dictionary<string, string> args2 = new Dictionary<string, string>();
            foreach (KeyValuePair<string, object> kvp in args)
            {
                args2[kvp.Key] = kvp.Value as string;
            }
            Messenger.Broadcast<Dictionary<string, string>>("ui_switch_dlg", args2);
        }
        else if (resType == ServerResActionType.PROMPT)
        {
            if (JsonHelper.JsonDataContainsKey(args, "text"))
            {
                float duration = 5.0f;
                if (JsonHelper.JsonDataContainsKey(args, "duration"))
                {
                    // duration is read as a JSON string; for example, "2.5" gives 2.5 seconds.
                    duration = float.Parse(args["duration"] as string);
                }
                Messenger.Broadcast<string, float>("show_prompt", args["text"] as string, duration);
            }
        }
    }



    // accessor and cache updater

    public string getSkuName(string sku)
    {
        // Does a linear search by id. An unknown sku gives an empty name here, and getSkuMoney
        // returns -1 for it.
        foreach(Sku x in SkuData)
        {
            if (sku == x.id)
                return x.name;
        }
        return string.Empty;
    }

    public int getSkuMoney(string sku)
    {
        foreach (Sku x in SkuData)
        {
            if (sku == x.id)
                return x.price;
        }
        return -1;
    }

    /// <summary>
    /// Returns null both while lobby data is not ready and when rid is unknown, so callers cannot
    /// tell the two cases apart. getFieldData follows the same rule.
    /// </summary>
    public RoomData getRoomData(string rid)
    {
        // convenient, but not very safe
        // show/hide room dlg should be strictly semaphored
        // verify game is ready, and rid is there
        if (!dataStore.lobbyDataReady)
            return null;
        if (dataStore.lobbyRoomDataDict == null || !dataStore.lobbyRoomDataDict.ContainsKey(rid))
            return null;
        return dataStore.lobbyRoomDataDict[rid];
    }

    public FieldData getFieldData(string mid)
    {
        // convenient, but not very safe
        // show/hide room dlg should be strictly semaphored
        // verify game is ready, and rid is there
        if (!dataStore.lobbyDataReady)
            return null;
        if (dataStore.lobbyFieldDataDict == null || !dataStore.lobbyFieldDataDict.ContainsKey(mid))
            return null;
        return dataStore.lobbyFieldDataDict[mid];
    }

    public string getSessionKey()
    {
        return dataStore.sessionKey;
    }

    public string getUid()
    {
        return dataStore.uid;
    }


    /// <summary>
    /// Each wrapper reads the store on every access, so it always reflects the store's current
    /// value. The private setters do nothing.
    /// </summary>
    public bool RankDataReady
    {
        get
        {
            return dataStore.rankDataReady;
        }
        private set
        {

        }
    }
    public Dictionary<string, List<RankData>> RankData
    {
        get
        {
            return dataStore.rankDataDict;
        }
        private set
        {

        }
    }

    public bool EventDataReady
    {
        get
        {
            return dataStore.eventDataReady;
        }
        private set{}
    }
    public List<EventData> EventData
    {
        get
        {
            return dataStore.eventDataList;
        }
        private set
        {

        }
    }

    public bool ShopDataReady
    {
        get
        {
            return dataStore.shopDataReady;
        }
        private set
        {

        }
    }
    public List<Sku> SkuData
    {
        get
        {
            return dataStore.skus;
        }
    }
    public List<ExchangeItem> ExchangeData
    {
        get
        {
            return dataStore.exchangeItemList;
        }
    }
    
    public bool ProfileDataReady
    {
        get
        {
            return dataStore.profileDataReady;
        }
    }

    public bool TaskDataReady
    {
        get
        {
            return dataStore.taskDataReady;
        }
    }

    public ProfileData ProfileData
    {
        get
        {
            return dataStore.profileData;
        }
    }

    public string Nickname
    {
        get
        {
            return dataStore.nickName;
        }
    }
    /// <summary>
    /// Chips and ChipsOnTable write through to the store, unlike the read-only wrappers.
    /// </summary>
    public int Chips
    {
        get
        {
            return dataStore.chips;
        }
        set 
        {
            dataStore.chips = value;
        }
    }

    public List<TaskData> TaskData
    {
        get
        {
            return dataStore.taskDataList;
        }
    }

    /// <summary>
    /// This value lives on this component rather than in the store, so a new MiscData starts again
    /// from 0.
    /// </summary>
    public int enemyChipsOnTable { get; set; } // hack, cache in misc

    public int ChipsOnTable
    {
        get
        {
            return dataStore.chipsOnTable; 
        }
        set
        {
            dataStore.chipsOnTable = value;
        }
    }
    public List<MsgData> MsgData
    {
        get
        {
            return dataStore.msgDataList;
        }
    }
    public List<MsgData> AnnoData
    {
        get
        {
            return dataStore.annoDataList;
        }
    }

    public string UmengAppKey
    {
        get
        {
            return dataStore.umeng_appkey;
        }
    }

    public string UmengChannel
    {
        get
        {
            return dataStore.umeng_channel;
        }
    }

    public ResumeHandData ResumePosition
    {
        get
        {
            return dataStore.resumeHandData;
        }
    }
    public bool IsFirstLoad
    {
        get
        {
            return dataStore.isFirstLoad;
        }
    }

    public string LoginPid
    {
        get
        {
            return dataStore.loginPid;
        }
    }

    public MySDKDll getYouChangSDK
    {
        get
        {
            return dataStore.youChangSdk;
        }
    }

    /// <summary>
    /// Both properties read miscUICtrl, which is assigned in Start, so reading them before Start
    /// throws.
    /// </summary>
    public bool BackButtonClickable
    {
        get
        {
            return miscUICtrl.BackButtonClickable;
        }
    }

    public bool TaskCompleteShowing
    {
        get
        {
            return miscUICtrl.TaskCompleteShowing;
        }
    }
}


// constants that possibly needs to be defined in one place.
public class StatEventEnum
{
    public const string UI_DLG_SWITCH = "ui_dlg_switch";
};



/// <summary>
/// A singleton wrapper over the analytics library, attached to the persistent object by
/// MiscData.Awake. Instance returns null until its Awake runs, and MiscData.Start calls Init.
/// </summary>
public class CloudStats : MonoBehaviour
{
    private static CloudStats ins_;

    public static CloudStats Instance()
    {
        return ins_;
    }

    void Awake()
    {
        ins_ = this;
    }


	// Use this for initialization
    public void Init(string key, string channel)
    {
        Umeng.Analytics.StartWithAppKeyAndChannelId(key, channel);
	}
	
    public void Event(string evt)
    {
        Umeng.Analytics.Event(evt);
	}
    /// <summary>
    /// Unlike the one-argument overload, this overload also logs the event and its argument.
    /// </summary>
    public void Event(string evt, string arg)
    {
        Umeng.Analytics.Event(evt, arg);
        Debug.Log("CloudStat " + evt + " arg " + arg);
    }
}
