/*
 * On each enable, waits until the end of the frame and then publishes the dialog's touch buttons
 * as the clickable set.
 */
using UnityEngine;
using System.Collections;

public class InfoDlgLogic : MonoBehaviour {
	void Start () {

    }

    void Update () {

    }

    void OnEnable() {
        StartCoroutine(DelayUpdateClickableObject(Global.getDlgTouchBtn(transform)));
    }

    IEnumerator DelayUpdateClickableObject(ArrayList res)
    {

        yield return new WaitForEndOfFrame();

            // The last entry is passed as the second argument, so the list needs at least one
            // entry.
            Messenger.Broadcast<ArrayList, GameObject>("update_clickable_objects", res, (GameObject)(res[res.Count - 1]));


    }
}
