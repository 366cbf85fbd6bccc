/*
 * Shows the match-loss dialog: on enable it writes the match name and prize into the award label
 * and publishes its buttons, with btnYes last, as the clickable set; pressing yes closes the
 * dialog and broadcasts "direct_goto".
 */
using UnityEngine;
using System.Collections;
using System.Text;

public class MatchLoseDlgLogic : MonoBehaviour {
    [SerializeField]
    GameObject _awardInfo;
    [SerializeField]
    GameObject _tipInfo;

    GameController gc;
    void Start()
    {
        gc = Singleton.getInstance("GameController") as GameController;
        Messenger.AddListener<GameObject>("yes_button_clicked", onYes);
    }

    void onYes(GameObject obj)
    {
        // "yes_button_clicked" is shared between dialogs, so only clicks reported for this
        // dialog's own object are handled.
        if (obj == this.gameObject)
        {
            Messenger.Broadcast("ui_close_cur_dlg");
            Messenger.Broadcast("direct_goto");
        }
    }

    void OnEnable()
    {
        StartCoroutine(DelayUpdateClickableObject(Global.getDlgTouchBtn(transform)));
        UILabel lbl = _awardInfo.GetComponent<UILabel>();
        if (lbl)
        {
            StringBuilder ss = new StringBuilder();
            ss.AppendFormat("{0}奖金：{1}", MatchController._instance.MatchName, MatchController._instance.MatchPrize);
            lbl.text = ss.ToString();
        }
    }

    IEnumerator DelayUpdateClickableObject(ArrayList res)
    {
        yield return new WaitForEndOfFrame();

        // Added last so that it is passed as the second argument of the broadcast.
        GameObject button = transform.FindChild("btnYes").gameObject;
        if (button)
        {
            res.Add(button);
        }

        Messenger.Broadcast<ArrayList, GameObject>("update_clickable_objects", res, (GameObject)(res[res.Count - 1]));
    }
}
