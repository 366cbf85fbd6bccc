/*
 * Fetches a user's chips, name and profile from the server, caches them per user id, and then
 * requests the user's face texture through TextureFetcher. Callers either call Fetch to fill the
 * cache or pass callbacks. Callbacks are queued per id and flushed once the matching request ends,
 * so concurrent requests for one id share one download. Two in-flight sets stop a second request
 * from starting while one is pending, and the basic data must be cached before a face can be
 * attached. The dictionaries exist only after Awake.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

using IDictionary = System.Collections.IDictionary;

public class UserDataFetcher : MonoBehaviour {

    static UserDataFetcher ins_ = null;
    /// <summary>
    /// An entry exists only after a response containing chips; its face is filled in later.
    /// </summary>
    private Dictionary<string, UserData> db;
    /// <summary>
    /// Used as sets, so only key presence matters. An id is here from the start of FetchAndSet
    /// until its response arrives, and it is in the face set from the face request until
    /// SetUserFace.
    /// </summary>
    private Dictionary<string, int> inBasicFetchingUsers;
    private Dictionary<string, int> inFaceFetchingUsers;
    /// <summary>
    /// Each list runs once and is then removed, so a callback fires at most once.
    /// </summary>
    private Dictionary<string, List<Action<bool, ProfileData, string, int>>> basicDataCallbacks;
    private Dictionary<string, List<Action<Texture2D>>> faceDataCallbacks;

    private class UserData
    {
        public ProfileData profile;
        public int chips;
        public string name;
        public Texture2D face;
    }

    public UserDataFetcher() {
        
    }

    public static UserDataFetcher Instance() {
        return ins_;
    }

    void Awake() {
        ins_ = this;
        db = new Dictionary<string, UserData>();
        inBasicFetchingUsers = new Dictionary<string, int>();
        inFaceFetchingUsers = new Dictionary<string, int>();
        basicDataCallbacks = new Dictionary<string, List<Action<bool, ProfileData, string, int>>>();
        faceDataCallbacks = new Dictionary<string, List<Action<Texture2D>>>();
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public bool isUserDataReady(string userId)
    {
        if (!db.ContainsKey(userId))
        {
            return false;
        }
        if (null == db[userId])
            return false;
        return true;
    }

    public bool isUserFaceReady(string userId)
    {
        if (!db.ContainsKey(userId))
        {
            return false;
        }
        if (null == db[userId])
            return false;
        if (null == db[userId].face)
            return false;
        return true;
    }

    /// <summary>
    /// While the user is not cached, the getters return 0, an empty string or null.
    /// </summary>
    public int getUserChips(string userId)
    {
        if (!isUserDataReady(userId))
            return 0;
        return db[userId].chips;
    }

    public string getUserName(string userId)
    {
        if (!isUserDataReady(userId))
            return string.Empty;
        return db[userId].name;
    }

    public ProfileData getUserProfile(string userId)
    {
        if (!isUserDataReady(userId))
            return null;
        return db[userId].profile;
    }

    public Texture2D getUserFace(string userId)
    {
        if (!isUserFaceReady(userId))
            return null;
        return db[userId].face;
    }

    /// <summary>
    /// Does nothing when the user is cached or a fetch for the id is already running.
    /// </summary>
    public void Fetch(string userId)
    {
        if (isUserDataReady(userId))
            return;
        if (inBasicFetchingUsers.ContainsKey(userId))
            return;
        StartCoroutine(FetchAndSet(userId));
    }

    private void addBasicCallback(string userId, Action<bool, ProfileData, string, int> cb)
    {
        if (null == cb)
            return;
        if (!basicDataCallbacks.ContainsKey(userId))
        {
            basicDataCallbacks[userId] = new List<Action<bool, ProfileData, string, int>>();
        }
        basicDataCallbacks[userId].Add(cb);
    }

    private void addFaceCallback(string userId, Action<Texture2D> cb)
    {
        if (null == cb)
            return;
        if (!faceDataCallbacks.ContainsKey(userId))
        {
            faceDataCallbacks[userId] = new List<Action<Texture2D>>();
        }
        faceDataCallbacks[userId].Add(cb);
    }


    /// <summary>
    /// Failure passes false, null, null and -1. Success reads the values from db, so db must be
    /// filled first.
    /// </summary>
    private void ExecuteBasicCallbacks(string userId, bool res)
    {
        if (!basicDataCallbacks.ContainsKey(userId) || null == basicDataCallbacks[userId])
            return;
        ProfileData profile = null;
        string name = null;
        int chips = -1;
        if (res)
        {
            profile = db[userId].profile;
            name = db[userId].name;
            chips = db[userId].chips;
        }
        foreach (Action<bool, ProfileData, string, int> act in basicDataCallbacks[userId])
        {
            act(res, profile, name, chips);
        }
        basicDataCallbacks.Remove(userId);
    }
    private void ExecuteFaceCallbacks(string userId, bool res)
    {
        if (!faceDataCallbacks.ContainsKey(userId) || null == faceDataCallbacks[userId])
            return;
        Texture2D face = null;
        if (res) {
            Debug.Log("got res true!");
            face = db[userId].face;
        }
        foreach (Action<Texture2D> act in faceDataCallbacks[userId])
        {
            Debug.Log("run face callback action!");
            act(face);
        }
        faceDataCallbacks.Remove(userId);
    }

    private bool isFetchingFace(string userId)
    {
        return inFaceFetchingUsers.ContainsKey(userId);
    }

    /// <summary>
    /// For a cached user the basic callback runs at once. The face callback is queued only while
    /// the face download runs; otherwise it gets whatever face is stored, possibly null. For an
    /// uncached user both callbacks are queued, so two calls for one id before the response queue
    /// two pairs but start one coroutine.
    /// </summary>
    public void Fetch(string userId, Action<bool, ProfileData, string, int> basicCallback, Action<Texture2D> faceCallback)
    {
        if (isUserDataReady(userId))
        {
            if (basicCallback != null)
                basicCallback(true, db[userId].profile, db[userId].name, db[userId].chips);
            if (isFetchingFace(userId)) {
                addFaceCallback(userId, faceCallback);
            } else if (faceCallback != null) {
                faceCallback(db[userId].face);
            }
            return;
        }
        addBasicCallback(userId, basicCallback);
        addFaceCallback(userId, faceCallback);
        if (!inBasicFetchingUsers.ContainsKey(userId))
            StartCoroutine(FetchAndSet(userId));
    }


    /// <summary>
    /// The in-flight mark is cleared before callbacks run, so Fetch calls made from them treat the
    /// face as settled.
    /// </summary>
    void SetUserFace(string userId, Texture2D tex)
    {
        inFaceFetchingUsers.Remove(userId);
        Debug.Log("in setuserface " + userId + " tex null? " + (null == tex ? "yes" : "no"));
        if (tex == null)
        {
            ExecuteFaceCallbacks(userId, false);
            return;
        }
        // A face with no cached entry to hold it is dropped and reported as a failure.
        if (!isUserDataReady(userId))
        {
            ExecuteFaceCallbacks(userId, false);
            Debug.LogError("user face got successfully, but no user basic data to hold it! ");
            return;
        }
        db[userId].face = tex;
        ExecuteFaceCallbacks(userId, true);
    }
    
    /// <summary>
    /// Binds userId into the one-argument callback that TextureFetcher expects.
    /// </summary>
    private static Action<Texture2D> actionBuilder(Action<string,Texture2D> rawAction, string userId)
    {
        return (Texture2D x) => { rawAction(userId, x); };
    }
    
    IEnumerator FetchAndSet(string userId)
    {
        inBasicFetchingUsers[userId] = 1;
        string url = URLs.getFullURL("/user/data") + '/' + userId;
        
        WWW w = new WWW(url);
        
        yield return w;
        
        inBasicFetchingUsers.Remove(userId);
        
        if (!string.IsNullOrEmpty(w.error))
        {
            Debug.LogWarning("fetch user data " + userId + "failed ");
            if (w.error != null)
                Debug.LogWarning(w.error);
            ExecuteBasicCallbacks(userId, false);
            ExecuteFaceCallbacks(userId, false);
            yield break;
        }
        
        IDictionary dataBuffer = Json.Deserialize(w.text) as Dictionary<string, object>;
        Debug.Log("user data: " + w.text);
        // Without chips nothing is cached, and both callback sets receive failure.
        if (!JsonHelper.JsonDataContainsKey(dataBuffer, "chips"))
        {
            ExecuteBasicCallbacks(userId, false);
            ExecuteFaceCallbacks(userId, false);
            yield break;
        }
        // A missing name is stored as this placeholder, and missing metrics give a default
        // ProfileData.
        string name = "serverSaysNull";
        if(dataBuffer.Contains("name"))
        {
            name = dataBuffer["name"] as string;
        }
        
		ProfileData profile;
		
		if(JsonHelper.JsonDataContainsKey(dataBuffer, "metrics"))
		{
			profile = MiscDataStore.ParseProfileData(dataBuffer["metrics"] as Dictionary<string,object>);
		}
		else
		{
			profile = new ProfileData();
		}
        

        UserData ud = new UserData();
        ud.profile = profile;
        ud.chips = MJMessageHelper.parseInt32(dataBuffer, "chips");
        ud.name = name;

        // Cached before the basic callbacks run, because they read their values from db.
        db[userId] = ud;
        ExecuteBasicCallbacks(userId, true);

        // Basic callbacks have already fired here. An absent or empty face field ends with face
        // callbacks receiving null.
        if (JsonHelper.JsonDataContainsKey(dataBuffer, "face"))
        {

            string faceUrl = (string)dataBuffer["face"];

            if (faceUrl.Length == 0)
            {
                ExecuteFaceCallbacks(userId, false);
                yield break;
            }

            // Marked before the request, so face callbacks from Fetch calls made meanwhile are
            // queued rather than answered with null.
            inFaceFetchingUsers[userId] = 1;
            string fullFaceURL = URLs.getFullFaceURL(faceUrl);

            TextureFetcher.Instance().Fetch(fullFaceURL, actionBuilder(SetUserFace, userId));
        }
        else
        {
            ExecuteFaceCallbacks(userId, false);
        }
    }
}
