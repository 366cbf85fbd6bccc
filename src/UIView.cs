/*
 * Shows a row of action buttons built from the "Perfabs/ButtonPlane" prefab in response to
 * Messenger events. The first button of each batch is an extra "qi" at the base position, and each
 * action after it is shifted by btnOffset times its index. Every button carries an ActionInfo. The
 * finish event prompts with the last one, hide deactivates them all, and clear destroys them and
 * empties the list.
 */
using UnityEngine;
using System.Collections;

public class UIView : MonoBehaviour {

	public GameObject				uiBaseObject;
	private GameObject				uiActionPrefabs;	
	public 	float					btnOffset = -5.0f;	
	public 	ArrayList				uiActions = new ArrayList();
	
	void Awake()
	{
		Messenger.AddListener<GameObject, string, ArrayList>("show_ui_action_3", addActionBtn);
		Messenger.AddListener("finish_add_ui_action", onFinishAddUIAction);
		Messenger.AddListener("hide_action_btn", hideActionBtn);
		Messenger.AddListener("clear_action_btn", clearBtn);
	}
	void Start () {
		// Loaded in Start, so an add message arriving before Start would find no prefab.
		uiActionPrefabs = Resources.Load<GameObject>("Perfabs/ButtonPlane");
	}
	
	
	void addActionBtn(GameObject throwTile, string actionName, ArrayList extInfo)
	{
		if(uiActions.Count == 0)	//添加过度位置
		{
			GameObject btn = createActionBtn(throwTile, uiBaseObject.transform.localPosition, "qi", new ArrayList());
			uiActions.Add(btn);
		}
		Vector3 pos =  uiBaseObject.transform.localPosition;
		// With btnOffset -5, the first action sits at x-5 after the "qi" button and the next at
		// x-10.
		pos.x = pos.x + uiActions.Count * btnOffset;
		GameObject actionBtn = createActionBtn(throwTile, pos, actionName, extInfo);
		uiActions.Add(actionBtn);
	}
	
	void onFinishAddUIAction()
	{
		if(uiActions.Count > 0)
		{
			// Uses the most recently added button, which is the last action of the batch.
			ActionInfo info = (uiActions[uiActions.Count-1] as GameObject).GetComponent<ActionInfo>();
			Global.ActionColorPrompt(info.actionType, info.thrownTile, info.extInfo);
		}
	}
	
	GameObject createActionBtn(GameObject throwTile, Vector3 pos, string actionName, ArrayList extInfo)
	{
		GameObject newBtn = Instantiate(uiActionPrefabs, pos, uiActionPrefabs.transform.rotation) as GameObject;
		newBtn.tag = "UIAction";
		string texPath = "Model/Texture/Diffuse/" + actionName;
		newBtn.renderer.material.mainTexture = Resources.Load<Texture>(texPath);
		ActionInfo info = newBtn.GetComponent<ActionInfo>();
		info.actionType = actionName; 
		info.thrownTile = throwTile; 
		info.extInfo = extInfo;
		
		return newBtn;
	}
	
	void hideActionBtn()
	{
		for(int i = 0; i < uiActions.Count; i++)
		{
			GameObject obj = uiActions[i] as GameObject;
			obj.SetActive(false);
		}
	}
	void clearBtn()
	{
		
		// Destroy takes effect at the end of the frame, while the list is emptied immediately.
		for(int i = uiActions.Count - 1; i >= 0; i--)
		{
			GameObject gameObj = uiActions[i] as GameObject;
			Destroy (gameObj);
		}
		uiActions.Clear();
	}
	

}
