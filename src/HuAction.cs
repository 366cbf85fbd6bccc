/*
 * Clicking requests a "hu" action for the local seat by broadcasting a new object that carries an
 * ActionInfo.
 */
using UnityEngine;

public class HuAction : MonoBehaviour {
	void OnClick()
	{
        GameObject go = new GameObject();
        go.AddComponent<ActionInfo>();
        go.GetComponent<ActionInfo>().actionType = "hu";
        Messenger.Broadcast<int, GameObject>("do_action_request_2", GameModel.SELF_SEAT, go);
    }
}
