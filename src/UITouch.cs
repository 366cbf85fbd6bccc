/*
 * Handles finger hover and release on tagged action buttons. Hovering enlarges the collider and
 * shrinks the visual, and releasing broadcasts an action request for the player's own seat, or a
 * choice request for the parent of a chosen option.
 */
using UnityEngine;

public class UITouch : MonoBehaviour
{

	void OnFingerHover(FingerHoverEvent e)
	{
		if (e.Selection)
		{
			if (e.Selection.tag == "UIAction" || e.Selection.tag == "DlgAction")
			{
				if (e.Phase == FingerHoverPhase.Enter)
				{
					GameObject click = e.Selection;
					// The collider grows by 10% while the object shrinks to 0.9, keeping the hit
					// area larger than the drawn button; Exit divides by the same factor to undo
					// it.
					click.GetComponent<BoxCollider>().size *= 1.1f;
					click.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
				}
				else if (e.Phase == FingerHoverPhase.Exit)
				{
					Debug.Log("Exit Hover UI");
					GameObject click = e.Selection;
					click.GetComponent<BoxCollider>().size /= 1.1f;
					click.transform.localScale = new Vector3(1, 1, 1);
				}
			}
		}
	}

	void OnFingerUp(FingerUpEvent e)
	{
		GameModel gm = Singleton.getInstance("GameModel") as GameModel;
		if (e.Selection && e.Selection.tag == "UIAction")
		{
			Debug.Log("Up");
			GameObject click = e.Selection;
			// Action prompts are cleared and action buttons hidden only for UIAction; DlgAction
			// just sends the request.
			Global.ClearActionColorPrompt();
			Messenger.Broadcast<int, GameObject>("do_action_request_2", GameModel.SELF_SEAT, click);
			Messenger.Broadcast("hide_action_btn");
		}

		if (e.Selection && e.Selection.tag == "DlgAction")
		{
			Debug.Log("Up");
			GameObject click = e.Selection;
			Messenger.Broadcast<int, GameObject>("do_action_request_2", GameModel.SELF_SEAT, click);
		}

		if (e.Selection && e.Selection.tag == "ChooseAction")
		{
			Debug.Log("Up");
			GameObject click = e.Selection;
			GameObject thrown = click.GetComponent<chiPlaneLogic>().thrownTile;
			if (null != thrown)
			{
				thrown.GetComponent<TileObj>().clearPromptColor();
			}
			// The parent of the touched option is sent, not the option itself.
			Messenger.Broadcast<int, GameObject>("do_ui_choose_request_2", GameModel.SELF_SEAT, click.transform.parent.gameObject);
		}
	}
}
