/*
 * Shows a profile card for the local player or, when isEnemyProfile is set, for another user
 * identified through SetEnemyUserID. Update first redraws the labels once new data has arrived,
 * then polls for whatever is still needed. The local profile and task list come from MiscData; an
 * enemy's profile and face come from UserDataFetcher. The need flags record what is outstanding,
 * and SetProfileData and SetTaskData mark the view dirty. The loading indicator is hidden once
 * nothing is needed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ProfileDlgLogic : MonoBehaviour {

    UILabel profileMoney;
    UILabel profileName;
    UILabel profileMatchWinCnt;
    UILabel profileBestCombo;
    UILabel profileDuelWinCnt;
    UILabel profileBigFan;


	UISprite taskSlot;
	
	public GameObject taskItemPrefab;

	UITexture headTex;

    GameObject loadingCircle;

    bool dirty;

    /// <summary>
    /// These flags start true so the first Updates fetch everything; enemy profiles clear
    /// needTaskData in Awake.
    /// </summary>
    bool needTaskData = true;
    bool needProfileData = true;
    bool needFace = true;

	ProfileData pdata;
	int money;
	string nick;
	List<TaskData> tasks;

    /// <summary>
    /// Read in Awake, so it must be set on the prefab or in the inspector; changing it later does
    /// not load the task slot.
    /// </summary>
    public bool isEnemyProfile;
    string enemyUserID;

    UserDataFetcher fetcher;

	void Awake () {
        this.profileMoney = this.transform.FindChild("Stats/Money/k/v").GetComponent<UILabel>();
        this.profileName = this.transform.FindChild("Stats/Name/k/v").GetComponent<UILabel>();
        this.profileMatchWinCnt = this.transform.FindChild("Stats/ChampionCnt/k/v").GetComponent<UILabel>();
        this.profileBestCombo = this.transform.FindChild("Stats/BestCombo/k/v").GetComponent<UILabel>();
        this.profileDuelWinCnt = this.transform.FindChild("Stats/WinCnt/k/v").GetComponent<UILabel>();
        this.profileBigFan = this.transform.FindChild("Stats/BigFan/k/v").GetComponent<UILabel>();

        this.headTex = this.transform.FindChild("Stats/Head/HeadIcon").GetComponent<UITexture>();

        if (!this.isEnemyProfile)
        {
            this.taskSlot = this.transform.FindChild("TaskSlot").GetComponent<UISprite>();
        }
        else
        {
            this.needTaskData = false;
        }

        this.loadingCircle = this.transform.FindChild("Loading").gameObject;

        Messenger.AddListener<TaskData>("task_data_updated_1", this.onTaskDataUpdated);
	}

    /// <summary>
    /// Only flags a reload; the new list is read from MiscData in Update once TaskDataReady is set.
    /// </summary>
    void onTaskDataUpdated(TaskData task)
    {
        if (this.isEnemyProfile)
        {
            return;
        }

        this.needTaskData = true;
    }

	// Use this for initialization
	void Start () {
        // The fetcher is obtained in Start, which Unity runs before the first Update polls it.
        this.fetcher = UserDataFetcher.Instance();
	}
    
    public void SetNeedProfileData()
    {
        this.needProfileData = true;
    }

    public void SetEnemyUserID(string id)
    {
        // Self-profile dialogs keep no enemy id, so the call logs a warning and is ignored.
        if (!this.isEnemyProfile)
        {
            Debug.LogWarning("omitting enemyUserId Setting to a self-profile dlg");
            return;
        }

        this.enemyUserID = id;
    }

    public string getEnemyUserID()
    {
        if (!this.isEnemyProfile)
        {
            Debug.LogWarning("omitting enemyUserId getting in a self-profile dlg");
            // Returns null for self-profile dialogs.
            return null;
        }

        return this.enemyUserID;
    }

    void ClearTaskView()
    {
        if (this.isEnemyProfile)
        {
            return;
        }

        foreach (Transform t in this.taskSlot.transform)
        {
            // Removes only children whose names contain taskItem_, leaving other children such as
            // the Tasks markers in place.
            if (t.name.Contains("taskItem_"))
            {
                Destroy(t.gameObject);
            }
        }
    }

    void BuildTaskItems()
    {
        if (this.isEnemyProfile)
        {
            return;
        }

        this.ClearTaskView();

		for(int i=0;i<this.tasks.Count;i++){
			GameObject go = NGUITools.AddChild (this.taskSlot.gameObject, this.taskItemPrefab);
			UIWidget w = go.GetComponent<UIWidget>();
			if(!w){
				continue;
			}

            go.name = "taskItem_" + i;

			// Task i is placed on marker Tasks/i, so the slot needs one marker per task. All four
			// anchors stretch the item to fill its marker exactly.
			Transform mark = this.taskSlot.transform.FindChild("Tasks/"+i);

			go.transform.position = mark.position;
            w.topAnchor.target = mark;
			w.topAnchor.absolute = 0;
			w.topAnchor.relative = 1f;
            w.bottomAnchor.target = mark;
			w.bottomAnchor.absolute = 0;
			w.bottomAnchor.relative = 0f;
            w.leftAnchor.target = mark;
			w.leftAnchor.absolute = 0;
			w.leftAnchor.relative = 0f;
            w.rightAnchor.target = mark;
			w.rightAnchor.absolute = 0;
			w.rightAnchor.relative = 1f;

			TaskItemLogic l = go.GetComponent<TaskItemLogic>();
			if(!l){
				continue;
			}

			l.SetTaskData(this.tasks[i]);
		}
	}

    void OnEnable()
    {
        this.loadingCircle.SetActive(true);
		StartCoroutine (this.DelayUpdateClickableObject (Global.getDlgTouchBtn (this.transform)));
	}

	IEnumerator DelayUpdateClickableObject(ArrayList res){
		yield return new WaitForEndOfFrame ();
		Messenger.Broadcast<ArrayList, GameObject> ("update_clickable_objects",res, res [res.Count - 1] as GameObject);
	}



	// Update is called once per frame
	void Update () {
        // Draws only when data is dirty, a profile has arrived and, for the local player, the task
        // list has arrived too.
        if (this.dirty && this.pdata != null && (this.isEnemyProfile || this.tasks != null))
        {
            this.profileMoney.text = Strings.getStringByInt(this.money);
            this.profileName.text = this.nick;

            // Match wins get 次 appended and duel wins get 局 appended.
            this.profileMatchWinCnt.text = Strings.getStringByInt(this.pdata.matchWinCnt) + "次";
            this.profileDuelWinCnt.text = Strings.getStringByInt(this.pdata.duelWinCnt) + "局";
            this.profileBestCombo.text = FanLogic.getName(this.pdata.bestCombo);
            this.profileBigFan.text = Strings.getStringByInt(this.pdata.bigFan);

            if (!this.isEnemyProfile)
            {
                this.BuildTaskItems();
            }

            this.dirty = false;
        }


        if (!this.isEnemyProfile)
        {
            // With nothing outstanding, the indicator is hidden and polling stops until a flag is
            // set again.
            if (!this.needTaskData && !this.needProfileData)
            {
                this.loadingCircle.SetActive(false);
                return;
            }


            if (MiscData.Instance().ProfileDataReady)
            {
                // Data set here is drawn on the next Update, since the redraw block runs before
                // this polling.
                this.SetProfileData(MiscData.Instance().ProfileData, MiscData.Instance().Nickname, MiscData.Instance().Chips);
                // The local face is taken together with the profile data; enemy faces use the
                // separate needFace flag.
                headTex.mainTexture = MiscData.Instance().myFaceTex;
                this.needProfileData = false;
            }

            if (MiscData.Instance().TaskDataReady)
            {
                this.SetTaskData(MiscData.Instance().TaskData);
                this.needTaskData = false;
            }
        }
        else
        {
            if (!this.needProfileData)
            {
                this.loadingCircle.SetActive(false);
            }
            else
            {
                if (this.fetcher.isUserDataReady(this.enemyUserID))
                {
                    this.SetProfileData(this.fetcher.getUserProfile(this.enemyUserID),
                        this.fetcher.getUserName(this.enemyUserID),
                        this.fetcher.getUserChips(this.enemyUserID));

                    this.needProfileData = false;
                }
            }

            // Face loading is polled independently of the profile, so either may appear first.
            if (this.needFace && this.fetcher.isUserFaceReady(this.enemyUserID))
            {
                headTex.mainTexture = this.fetcher.getUserFace(this.enemyUserID);
                this.needFace = false;
            }
        }
	}

	/// <summary>
	/// Stores all three values and marks the view for redraw.
	/// </summary>
	void SetProfileData(ProfileData p,string n,int m){
		this.pdata = p;
		this.nick = n;
		this.money = m;
		this.dirty = true;
	}

	void SetTaskData(List<TaskData> d){
		this.tasks = d;
		this.dirty = true;
	}
}
