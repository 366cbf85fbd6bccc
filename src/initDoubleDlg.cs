/*
 * Shows and hides the win-or-double dialog and the loss dialog in response to Messenger events
 * registered in Awake. Showing the win dialog saves the game model's thread state and switches it
 * to winOrDouble. Finishing restores the saved state for the own seat and hides both dialogs. Each
 * handler that shows or updates a dialog first dismisses the exit dialog if it is open.
 */
using UnityEngine;
using System.Collections;
public class initDoubleDlg : MonoBehaviour {
	public GameObject uiActionPrefabs;

	public Vector3 huPos;
	public Vector3 doublePos;
	public Vector3 scale;
	private Vector3 _huPos;
	public GameObject m_self_icon;
	public GameObject m_self_static;
	public GameObject m_other_icon;
	public GameObject m_other_static;
	public GameObject m_doubleInfo;
	public GameObject m_hu;
	public GameObject m_double;	
	public GameObject m_doubleDlg;
	public GameObject m_loseDlg;
    [SerializeField]
    private GameObject _exitDlg;

	void Awake () {
		Messenger.AddListener<int,int,int>("show_win_dlg_3",initDlg);
		Messenger.AddListener<int,int,int>("double_game_3",doubleGame);
		Messenger.AddListener<int>("finish_game_1",finishGame);
		Messenger.AddListener<int>("other_double_dlg_1",otherDouble);
		Messenger.AddListener<int>("hide_win_dlg_1",finishGame);
		
		// Keeps the hu button's starting position, so the two-button layout can move it back after
		// the one-button layout centered it at x 0.
		_huPos = new Vector3();
		_huPos = m_hu.transform.localPosition;
	}

	/// <summary>
	/// The state is saved before being replaced so that finishGame can restore it.
	/// </summary>
	void initDlg(int btnNum, int doubles, int fannum){	
        Debug.LogError("Yo");
		activeWindow(btnNum, doubles, fannum);
		GameModel model = Singleton.getInstance ("GameModel") as GameModel;
		model.lastStateBeforeDouble = model.m_threadState;
		model.m_threadState = ThreadState.winOrDouble;
		Messenger.Broadcast<int, int>("table_round_begin_1", GameModel.SELF_SEAT, (int)ThreadState.winOrDouble);
	}
	
	/// <summary>
	/// Shows the loss dialog with the chip amount placed between the fixed FanEnum texts.
	/// </summary>
	void otherDouble(int chips){
        if (_exitDlg.activeInHierarchy)
        {
            Messenger.Broadcast("dismiss_modal_dlg");
        }
        string info = FanEnum.preLoseInfo + chips + FanEnum.postWinInfo;
		m_other_icon.GetComponent<UILabel>().text = info;
		m_other_static.GetComponent<UILabel>().text = FanEnum.otherStatic;
		m_loseDlg.SetActive(true);
	}
	void doubleGame(int seat, int fans, int doubles){
		// The multiplier is 2 to the power of doubles, so 3 doubles shows 3 and then 8.
		m_doubleInfo.GetComponent<UILabel>().text = doubles + FanEnum.ciWords + (int)Mathf.Pow(2, doubles) + FanEnum.beiWords;
        if (_exitDlg.activeInHierarchy)
        {
            Messenger.Broadcast("dismiss_modal_dlg");
            // The back button is made visible 0.1 seconds later, after the exit dialog has been
            // dismissed.
            StartCoroutine(Utilities.delayAction(
                          () => 
                          {
                              Messenger.Broadcast("set_back_button_visible", true);
                          }, 0.1f));
        }
		desActiveWindow();
	}
	/// <summary>
	/// Only the own seat restores the thread state; for any seat, both dialogs close and the action
	/// buttons are cleared.
	/// </summary>
	void finishGame(int seat){
		if(seat == GameModel.SELF_SEAT){
			GameModel model = Singleton.getInstance ("GameModel") as GameModel;
			Debug.Log("thread state : " + model.m_threadState + ", last : " + model.lastStateBeforeDouble);
			model.m_threadState = model.lastStateBeforeDouble;
		}
		Debug.Log("finish Game");
		desActiveWindow();
        Messenger.Broadcast("clear_action_btn");
	}
	/// <summary>
	/// With 2 buttons, both show and hu returns to its saved position. With 1, the double sprite is
	/// hidden and hu is centered at x 0. Any other count changes neither button and broadcasts an
	/// empty list.
	/// </summary>
	void activeWindow(int btnNum, int doubles, int fannum){
        System.Collections.ArrayList buttons = new System.Collections.ArrayList();
        if (btnNum == 2)
        {
			m_double.GetComponent<UISprite>().enabled = true;
			m_hu.transform.localPosition = new Vector3(_huPos.x, _huPos.y, _huPos.z);
            buttons.Add(m_double);
            buttons.Add(m_hu);
		}
		else if(btnNum == 1)
        {
			m_double.GetComponent<UISprite>().enabled = false;
			m_hu.transform.localPosition = new Vector3(0, _huPos.y, _huPos.z);
            buttons.Add(m_hu);
		}
		setInfo(btnNum, doubles, fannum);
		m_doubleInfo.GetComponent<UILabel>().text = doubles + FanEnum.ciWords + (int)Mathf.Pow(2, doubles) + FanEnum.beiWords;
        if (_exitDlg.activeInHierarchy)
        {
            Messenger.Broadcast("dismiss_modal_dlg");
            StartCoroutine(Utilities.delayAction(
                          () => 
                          {
                              Messenger.Broadcast("set_back_button_visible", true);
                          }, 0.1f));
        }
        m_doubleDlg.SetActive(true);
        Messenger.Broadcast("notify_tv_win_dlg_1", buttons);
    }	
	/// <summary>
	/// With one button, the static line depends on whether doubles exceeds 6. With two buttons, it
	/// shows the multiplier, 2 to the power of doubles.
	/// </summary>
	void setInfo(int btnNum, int doubles, int fannum){
		Debug.Log ("fan num is : " + fannum);
        int chips = AppGameData.getInstance().HuData.Chips;
		string info = FanEnum.huWords + fannum + FanEnum.huFanWords + FanEnum.preWinInfo + chips + FanEnum.postWinInfo;
		m_self_icon.GetComponent<UILabel>().text = info;
		if(btnNum == 1){
			if(doubles > 6){
				m_self_static.GetComponent<UILabel>().text = FanEnum.doubleMoreSixInfo;
			}else{
				m_self_static.GetComponent<UILabel>().text = FanEnum.onlyHuInfo;
			}
		}else{
			m_self_static.GetComponent<UILabel>().text = FanEnum.selfStatic + (int)Mathf.Pow(2, doubles) + FanEnum.beiWords;
		}
	}
	void desActiveWindow(){
		m_doubleDlg.SetActive(false);
		m_loseDlg.SetActive(false);
	}
}
