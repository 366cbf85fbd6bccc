/*
 * Clicking broadcasts the back-button event with false, unlike the automatic presses.
 */
using UnityEngine;

public class secondDecide : MonoBehaviour {

	void OnClick () {
		Messenger.Broadcast("back_button_pressed_1",false);		
	}
}
