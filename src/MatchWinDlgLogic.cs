/*
 * Drives a match-victory dialog: on enable it fills the prize and tip labels from
 * MatchController's current match and picks a cup sprite by match type, then after a frame
 * registers its touchable buttons. When a "yes_button_clicked" message names this dialog, it
 * closes the dialog, shows the award particle for half a second, applies the post-award chip total
 * and runs the game controller's win callback if one is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text;

public class MatchWinDlgLogic : MonoBehaviour {

    [SerializeField]
    private GameObject _awardInfo;
    [SerializeField]
    private GameObject _tipInfo;
    [SerializeField]
    private GameObject _awardParticle;

    [SerializeField]
    private GameObject _cupAward;

    private GameController gc;
    void Start() {
        Messenger.AddListener < GameObject > ("yes_button_clicked", onYes);
        gc = Singleton.getInstance("GameController") as GameController;
    }

    void onYes(GameObject obj) {
        // Every listener receives each yes-button message, so only clicks whose sender is this
        // dialog's own object are handled here.
        if(obj == this.gameObject) {
            Messenger.Broadcast("ui_close_cur_dlg");
            _awardParticle.SetActive(true);
            StartCoroutine(Utilities.delayAction(() => { _awardParticle.SetActive(false); }, 0.5f));
            if(gc._matchWinAction != null) {
                MiscData.Instance().Chips = MatchController._instance.AfterAwardChips;
                gc._matchWinAction();
            }

            Utilities.playSoundEffect("金币");
            Messenger.Broadcast<bool>("set_back_button_visible", false);
        }
    }
    void OnEnable() {
        UILabel lblAward = _awardInfo.GetComponent<UILabel>();
        if(lblAward) {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("冠军奖金：{0}", MatchController._instance.MatchPrize);
            lblAward.text = sb.ToString();
        }
        UILabel lblTipInfo = _tipInfo.GetComponent<UILabel>();
        if (lblTipInfo) {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("恭喜您获得{0}比赛冠军！请领取您的奖金吧！", MatchController._instance.MatchName);
            lblTipInfo.text = sb.ToString();
        }
        var cupSprites = new string[] { "s_chu", "s_zhong", "s_gao" };
        // MatchType indexes the array directly, so it must be 0, 1 or 2; for example, 1 selects
        // s_zhong.
        _cupAward.GetComponent<UISprite>().spriteName = cupSprites[MatchController._instance.MatchType];
        StartCoroutine(DelayUpdateClickableObject(Global.getDlgTouchBtn(transform)));
    }
    IEnumerator DelayUpdateClickableObject(ArrayList res) {
        yield return new WaitForEndOfFrame();
        GameObject button = transform.FindChild("btnYes").gameObject;
        if(button) {
            res.Add(button);
        }
        // The list's last entry, btnYes when it was found, is passed as the second argument
        // alongside the full list.
        Messenger.Broadcast<ArrayList, GameObject>("update_clickable_objects", res, (GameObject)res[res.Count - 1]);
    }

}
