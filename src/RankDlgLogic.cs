/*
 * Fills the gain, wealth and champion ranking tabs once rank data is available. Awake finds each
 * tab's scroll view and files it in scrollViewDict under a key. Update then polls MiscData until
 * RankDataReady, and Build creates one row per entry for each key in the data. While needData is
 * true a loading circle shows and the tab toggles are hidden; once the rows are built, Update
 * swaps the two. OnEnable also wires key navigation between the tab labels and the close button.
 */
using UnityEngine;
using System.Collections.Generic;

using System;
using System.Collections;

public class RankDlgLogic : MonoBehaviour {
    GameObject gainScrollView;
    GameObject wealthScrollView;
    GameObject championScrollView;
    GameObject loadingCircle;
    GameObject togglesGroup;
    /// <summary>
    /// Keys must match the keys of MiscData.RankData. A data key missing here makes the indexer in
    /// BuildItems throw.
    /// </summary>
    Dictionary<string, GameObject> scrollViewDict;

    public GameObject rankItemPrefab;

    /// <summary>
    /// Starts true and is cleared only by Build. OnEnable does not reset it, so the rows are built
    /// once per component lifetime.
    /// </summary>
    bool needData;

    void Awake() {
        Debug.Log("rankdlglogic awake");
        needData = true;

        gainScrollView = transform.FindChild("tab0 - Gain/Scroll View").gameObject;
        wealthScrollView = transform.FindChild("tab1 - Wealth/Scroll View").gameObject;
        championScrollView = transform.FindChild("tab2 - Champion/Scroll View").gameObject;
        loadingCircle = transform.FindChild("Loading").gameObject;
        togglesGroup = transform.FindChild("Toggles").gameObject;
       
        scrollViewDict = new Dictionary<string, GameObject>();
        
        scrollViewDict["gain"] = gainScrollView;
        scrollViewDict["wealth"] = wealthScrollView;
        scrollViewDict["champion"] = championScrollView;
    }

    void Start() {
        Debug.Log("rankdlglogic start");
    }


    /// <summary>
    /// Each enable shows the loading circle and hides the toggles. If the data is already built,
    /// Update reverses this on the next frame.
    /// </summary>
    void OnEnable() {
        loadingCircle.SetActive(true);
        togglesGroup.SetActive(false);
        StartCoroutine(DelayUpdateClickableObject(Global.getDlgTouchBtn(transform)));
    }

    /// <summary>
    /// Runs at the end of the frame. It broadcasts an empty clickable list with no default, then
    /// wires navigation: left and right move between the two tabs, up goes to Close, and down from
    /// Close goes to Gain. Close gets the first selection.
    /// </summary>
    IEnumerator DelayUpdateClickableObject(ArrayList res){
		yield return new WaitForEndOfFrame();
		Messenger.Broadcast ("update_clickable_objects", new ArrayList(), null as GameObject);

		GameObject gain = transform.FindChild("Toggles/Label0 - Gain").gameObject;
		GameObject wealth = transform.FindChild("Toggles/Label1 - Wealth").gameObject;

		UIButtonKeys gainKey = LocationSetter.addChooseFocus (gain, GUIEffectType.dialog);
		UIButtonKeys wealthKey = LocationSetter.addChooseFocus (wealth, GUIEffectType.dialog);
		UIButtonKeys closeKey = LocationSetter.addChooseFocus (transform.FindChild("BGSprite/Close").gameObject,GUIEffectType.close);
		gainKey.selectOnLeft = wealthKey;
		gainKey.selectOnRight = wealthKey;
		gainKey.selectOnUp = closeKey;

		wealthKey.selectOnLeft = gainKey;
		wealthKey.selectOnRight = gainKey;
		wealthKey.selectOnUp = closeKey;

		closeKey.selectOnDown = gainKey;
		
		UICamera.selectedObject = closeKey.gameObject;
	}

    /// <summary>
    /// Polls every frame until the data is built. After that it only keeps the loading circle
    /// hidden and the toggles shown.
    /// </summary>
    void Update() {
        if (!needData) {
            loadingCircle.SetActive(false);
            togglesGroup.SetActive(true);
            return;
        }

        if (MiscData.Instance().RankDataReady) {
            Build(MiscData.Instance().RankData);
        }
    }

    /// <summary>
    /// Each key in the data rebuilds the tab of the same name.
    /// </summary>
    void Build(Dictionary<string, List<RankData>> data) {
        foreach (var i in data) {
            BuildItems(i.Key, i.Value);
        }
       
        needData = false;
    }


    /// <summary>
    /// Destroy takes effect after the current frame, so the old children still exist when
    /// ResetPosition runs.
    /// </summary>
    void ClearRankItems(GameObject go) {
        foreach (Transform t in go.transform) {
            Destroy(t.gameObject);
        }
        go.GetComponent<UIScrollView>().ResetPosition();
    }

    /// <summary>
    /// Rows stretch to the scroll view's width through the left and right anchors. The first row
    /// sits at the local origin. Each later row anchors its top and bottom to the previous row,
    /// offset by minus its own height, which stacks the rows downward.
    /// </summary>
    public void BuildItems(string scrollViewName, List<RankData> rds) {
        GameObject sv = scrollViewDict[scrollViewName];
        if (!sv) {
            Debug.Log("scrollView not found for " + scrollViewName);
            return;
        }

        ClearRankItems(sv);
        
        Debug.Log("in builditems " + rds.Count);
        GameObject lastItem = null;
        
        int count = 0;
        foreach (var i in rds) {
            GameObject newItem = NGUITools.AddChild(sv, rankItemPrefab);

            UIWidget wid = newItem.GetComponent<UIWidget>();
        
            // A row without a UIWidget stays in the view but is not positioned and does not become
            // lastItem.
            if (!wid) {
                continue;
            }
            
            wid.leftAnchor.target = sv.transform;
            wid.leftAnchor.absolute = 0;
            
            wid.rightAnchor.target = sv.transform;
            wid.rightAnchor.absolute = 0;

            if (lastItem) {	
                wid.topAnchor.target = lastItem.transform;
                wid.topAnchor.absolute = -wid.height;
            
                wid.bottomAnchor.target = lastItem.transform;
                wid.bottomAnchor.absolute = -wid.height;
            } else {
                wid.transform.localPosition = new Vector3(0, 0, 0);
            }

            lastItem = newItem;
            
            RankItemLogic item = newItem.GetComponent<RankItemLogic>();

            // count advances only for rows with a RankItemLogic, so the rank numbers run 1, 2, 3
            // over those rows.
            if (!item) {
                continue;
            }            
            
            item.SetRankData(i, ++count);
        }

        sv.GetComponent<UIScrollView>().ResetPosition();
    }

}
