/*
 * Shows a quit-confirmation dialog whose wording depends on the current match type, and passes the
 * player's yes/no answer to a callback registered through SetAction. Each time it is enabled it
 * fills the two labels. After the frame ends it broadcasts its touchable buttons.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 模态对话框管理
/// </summary>
public class ModalDlgLogic : MonoBehaviour
{
    /// <summary>
    /// 退出信息
    /// </summary>
    [SerializeField]
    GameObject _exitInfo;

    /// <summary>
    /// 提示信息
    /// </summary>
    [SerializeField]
    GameObject _tipInfo;

    /// <summary>
    /// Callback supplied by whoever opens the dialog; each SetAction call replaces it.
    /// </summary>
    private Action<bool> action;
    public GameObject yesBtn;

    private GameController gc;

	///////////////////////////////
	// Utility Unity Functions
	///////////////////////////////
	void Start()
    {
		///nothing so far...
	}

	void Update()
    {
		///nothing so far...
	}

    public void SetAction(Action<bool> act)
    {
        this.action = act;
    }

    public void InvokeAction(bool result)
    {
        // With no callback registered, the result is dropped.
        if (null == this.action)
        {
            return;
        }

        this.action(result);
    }

    void OnEnable()
    {
        try
        {
            // Any failure here, including a missing or null controller, falls through to the catch
            // block, which shows the general quit text.
            gc = Singleton.getInstance("GameController") as GameController;

            // Three-match games get a match-exit question with an empty tip line. All other match
            // types also warn that this round's outcome can no longer be controlled.
            if (gc.matchType == (int)MATCH_TYPE.ThreeMatch)
            {
                Utilities.SetUILableText(_exitInfo, "你确定要退出比赛吗？");
                Utilities.SetUILableText(_tipInfo, string.Empty);
            }
            else
            {
                Utilities.SetUILableText(_exitInfo, "你确定要中途退出游戏吗？");
                Utilities.SetUILableText(_tipInfo, "退出后，本局输赢将无法控制！");
            }
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogException(e);

            Utilities.SetUILableText(_exitInfo, "你确定要中途退出游戏吗？");
            Utilities.SetUILableText(_tipInfo, "退出后，本局输赢将无法控制！");
        }

        StartCoroutine(DelayUpdateClickableObject(Global.getDlgTouchBtn(this.transform)));
    }

	/// <summary>
	/// Waits for the end of the frame before broadcasting. res must hold at least one entry,
	/// because its last element is sent as the second argument. When yesBtn is assigned, that last
	/// element is yesBtn.
	/// </summary>
	private IEnumerator DelayUpdateClickableObject(ArrayList res) {
		yield return new WaitForEndOfFrame();

		if (yesBtn) {
			res.Add(yesBtn);
		}
		
		// Broadcast to the background manager
		Messenger.Broadcast<ArrayList,GameObject>("update_clickable_objects", res, res[res.Count - 1] as GameObject);
	}
}
