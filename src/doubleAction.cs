/*
 * Clicking sends a double action request for the local seat, carried by a new GameObject's
 * ActionInfo.
 */
using UnityEngine;

public class doubleAction : MonoBehaviour {
	void OnClick()
	{
		GameObject actObj = new GameObject();
		actObj.AddComponent<ActionInfo>();
		actObj.GetComponent<ActionInfo>().actionType = "double";
		Messenger.Broadcast<int, GameObject>("do_action_request_2", GameModel.SELF_SEAT, actObj);
	}
}
