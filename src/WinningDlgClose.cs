/**
 * close the curried GUI.
 * */

using UnityEngine;

public class WinningDlgClose : MonoBehaviour {
	
	private WinningDlgLogic dlg;
	
	void Start() {
		dlg = transform.parent.GetComponent<WinningDlgLogic>();
		// Back-button messages close the dialog here without the BackButtonClickable check that
		// OnClick applies.
		Messenger.AddListener<bool>( "back_button_pressed_1", OnBackClicked );
	}
	
	private void OnBackClicked( bool dummy ) {
		// dismissed is shared with WinningDlgLogic, so the close message goes out once per shown
		// result, whichever path fires first.
		if ( !dlg.dismissed ) {
			dlg.dismissed = true;
			// Passes false here; a click and the countdown pass true.
			Messenger.Broadcast<bool>( "close_hand_end_dlg_1", false );
		}
	}
	
	void OnClick() {
        if(MiscData.Instance().BackButtonClickable)
        {
            Debug.Log("winningdlg down");
		    if ( !dlg.dismissed ) {
			    dlg.dismissed = true;
			    Messenger.Broadcast<bool>( "close_hand_end_dlg_1", true );
		    }
        }
	}
	
	void Update() {
	}
}
