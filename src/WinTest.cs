/*
 * Test click handler that broadcasts a sample hand result, with twelve fan entries and eight
 * doublings, to open the hand-end dialog.
 */
using UnityEngine;

public class WinTest : MonoBehaviour {

    public int win = 0;
	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
	}

    void OnClick() 
    {
		HandResult temp = new HandResult();
		temp.doubleCnt = 8;
		// WinningDlgLogic styles result 1 as a win and -1 as a loss; the default 0 matches
		// neither.
		temp.result = win; 
		temp.fanList = new System.Collections.Generic.List<FanItem>();
		for ( int i = 0; i < 12; ++i ) {
			FanItem fi = new FanItem();
			fi.fanNum = i;
			fi.fanName = "十八学士" + i;
			temp.fanList.Add( fi );
		}
		temp.defeated = true;
		Messenger.Broadcast<HandResult>("show_hand_end_dlg", temp );
    }
}
