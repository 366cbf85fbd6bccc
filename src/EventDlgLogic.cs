// The event dialog: lists the events (MiscData.EventData) once they are fetched.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EventDlgLogic : MonoBehaviour {
    public GameObject eventItemPrefab;

    GameObject scrollView;
    GameObject loadingCircle;
    /// <summary>
    /// Stays true until the items are built once. Later openings keep those items and do not
    /// rebuild them.
    /// </summary>
    bool needData = true;

    void Awake()
    {
        scrollView = transform.FindChild("Scroll View").gameObject;
        loadingCircle = transform.FindChild("Loading").gameObject;
    }

    void OnEnable()
    {
        // Opening the dialog counts as checking the events. The time is stored before the
        // indicator is updated.
        PlayerPrefs.SetInt(PrefKeys.EVENT_LAST_CHECKED_time, DateTimeHelper.getUnixTimeStamp());
        MiscData.Instance().UpdateEventIndicator();
        // The loading circle shows only while the items have not been built.
        loadingCircle.SetActive(needData);
        StartCoroutine(DelayUpdateClickableObject(Global.getDlgTouchBtn(transform)));
    }

    IEnumerator DelayUpdateClickableObject(ArrayList res)
    {
        yield return new WaitForEndOfFrame();
        if (res.Count > 0)
            Messenger.Broadcast<ArrayList, GameObject>("update_clickable_objects", res, (GameObject)res[res.Count - 1]);
    }

    /// <summary>
    /// Polls every frame until MiscData reports the events fetched, then builds the list a single
    /// time.
    /// </summary>
    void Update()
    {
        if (!needData || !MiscData.Instance().EventDataReady)
            return;
        BuildItems(MiscData.Instance().EventData);
        needData = false;
        loadingCircle.SetActive(false);
    }

    void BuildItems(List<EventData> events)
    {
        // Removes any items already under the scroll view before new ones are added.
        foreach (Transform c in scrollView.transform)
            Destroy(c.gameObject);
        GameObject below = null;
        foreach (EventData v in events)
        {
            GameObject go = NGUITools.AddChild(scrollView, eventItemPrefab);
            go.transform.FindChild("Label - Primary").GetComponent<UILabel>().text = v.title;
            go.transform.FindChild("Label - Secondary").GetComponent<UILabel>().text = v.content;
            UIWidget w = go.GetComponent<UIWidget>();
            // The first item keeps the prefab's position. Each later item is anchored directly
            // under the previous one with no gap, so items of different heights stack without
            // overlapping.
            if (w && below)
                DlgLayoutUtil.PutBelow(w, below.transform, 0);
            below = go;
        }
        // Moves the scroll view back to its start after the list changes.
        scrollView.GetComponent<UIScrollView>().ResetPosition();
    }
}
