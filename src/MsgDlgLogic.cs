/*
 * Lists the player's messages and announcements in a scroll view, oldest first. On enable it
 * records the read time and refreshes the unread indicator. Update rebuilds the list once whenever
 * needData is set, which happens at creation and after SetNeedData, then re-broadcasts the
 * dialog's touchable buttons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class MsgDlgLogic : MonoBehaviour {

	public GameObject msgItemPrefab;
    public GameObject msgButtonPrefab;

    GameObject scrollView;

    void Awake()
    {
        this.scrollView = this.transform.FindChild("Scroll View").gameObject;
    }

    void OnEnable()
    {
        // Stores the opening time as a Unix timestamp before the indicator update runs.
        PlayerPrefs.SetInt("msg_last_read_time", DateTimeHelper.getUnixTimeStamp());

        // 更新广播消息指示
        MiscData.Instance().UpdateMsgIndicator();

        StartCoroutine(DelayUpdateClickableObject(Global.getDlgTouchBtn(this.transform)));
    }

    private IEnumerator DelayUpdateClickableObject(ArrayList res)
    {
        yield return new WaitForEndOfFrame();
        // Sends the whole list plus its last entry, so res must not be empty.
        Messenger.Broadcast<ArrayList, GameObject>("update_clickable_objects", res, (GameObject)res[res.Count - 1]);
    }

	// Update is called once per frame
	void Update ()
    {
        if (!this.needData)
        {
            return;
        }

        // Copies the message list so that appending announcements leaves the MiscData list
        // unchanged.
        List<MsgData> list = new List<MsgData>(MiscData.Instance().MsgData);
        foreach (MsgData v in MiscData.Instance().AnnoData)
        {
            list.Add(v);
        }
        // Sorts by ascending timeStamp, so earlier entries appear at the top.
        list.Sort((MsgData m1, MsgData m2) => { return m1.timeStamp.CompareTo(m2.timeStamp); });

        this.Build(list);
        StartCoroutine(DelayUpdateClickableObject(Global.getDlgTouchBtn(this.transform)));
	}

    /// <summary>
    /// Starts true so the first Update builds the list.
    /// </summary>
    bool needData = true;
    public void SetNeedData()
    {
        needData = true;
    }

    private void Build(List<MsgData> data)
    {
        if (!this.needData)
        {
            return;
        }

        this.BuildItems(data);

        this.needData = false;
    }

    void ClearMsgItems()
    {
        foreach (Transform c in this.scrollView.transform)
        {
            // Destroy takes effect at the end of the frame, so the old items still exist while the
            // new ones are added.
            Destroy(c.gameObject);
        }

        this.scrollView.GetComponent<UIScrollView>().ResetPosition();
    }

    void BuildItems(List<MsgData> mds)
    {
        this.ClearMsgItems();

        GameObject below = null;
        foreach (MsgData v in mds)
        {
            // Each item is stretched to the scroll view's width and, after the first, stacked
            // directly under the previous item with zero gap. Items without a UIWidget are skipped
            // and never become the anchor for the next item.
            GameObject go = NGUITools.AddChild(this.scrollView, this.msgItemPrefab);
            UIWidget w = go.GetComponent<UIWidget>();
            if (!w)
            {
                continue;
            }

            w.leftAnchor.target = this.scrollView.transform;
            w.leftAnchor.absolute = 0;
            w.rightAnchor.target = this.scrollView.transform;
            w.rightAnchor.absolute = 0;
            if (below)
            {
                DlgLayoutUtil.PutBelow(w, below.transform, 0);
            }

            below = go;

            MsgItemLogic l = go.GetComponent<MsgItemLogic>();
            if(!l)
            {
                continue;
            }

            l.SetMsgData(v, this.msgButtonPrefab);
        }

        this.scrollView.GetComponent<UIScrollView>().ResetPosition();
        
    }
}
