/*
 * Drives keyboard and gamepad navigation in the lobby. Focus is split between an upper button row,
 * a middle row of selectable items under one of three parent objects found by name in Start, a
 * lower UI group, and open dialogs. Messenger listeners registered in Awake switch the active
 * parent, hand focus lists to LocationSetter, and save or restore the selected UI object as
 * dialogs open and close. Update reads arrow, Escape and confirm keys only while a parent is
 * active and the game controller is in the Lobby state. Before acting on most of these keys, it
 * lets haveMission dismiss a showing task-complete panel instead.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class TVLobby : MonoBehaviour
{

	/// <summary>
	/// Region the arrow keys act on: up is the back/help row, middle the item row, down the left
	/// group with mail and head buttons, and dialog an open dialog.
	/// </summary>
	private enum FocusState
	{
		up = 0,
		middle = 1,
		down = 2,
		dialog = 3
	}

	[SerializeField] GameObject _matchWinDlg ;
	[SerializeField] GameObject _matchLostDlg ;
	[SerializeField] GameObject _matchInfoDlg ;
	[SerializeField] GameObject _exitModalDlg ;

	private GameController gc;
	private GameObject main;
	private GameObject onLine;
	private GameObject match;
	/// <summary>
	/// Item currently highlighted; while it is non-null a highlight is shown that onPizzaClose or
	/// selectPizza must close.
	/// </summary>
	private GameObject curPizzaSelect = null;

	/// <summary>
	/// Parent whose children are the selectable items; it stays null until onSwitchPizza gets a
	/// non-negative index, and Update does nothing while it is null.
	/// </summary>
	private GameObject currentPizza;
	private FocusState focusState = FocusState.middle;
	private bool clickTask = false;
	public GameObject firstUI;
	public GameObject btnBack;
	[SerializeField] GameObject btnHelp;
	public GameObject groupLeft;
	public GameObject cameraControl;
	public GameObject mailObject;
	public GameObject myHead;
	public GameObject btnSetting;

	/// <summary>
	/// UI object saved when a button is clicked from the up or down row, restored and cleared by
	/// recvLobbyFocus.
	/// </summary>
	private GameObject lastSelectObj;

	private void Awake()
	{
		Messenger.AddListener<string, int>("notify_switch_pizza_2", new Callback<string, int>(onSwitchPizza));
		Messenger.AddListener("notify_switch_pizza_close", new Callback(onPizzaClose));
		Messenger.AddListener<ArrayList, GameObject>("update_clickable_objects", new Callback<ArrayList, GameObject>(onUpdateClick));
		Messenger.AddListener("notify_pay_clicked", new Callback(onPayClick));
		// The two dialog listeners pair up: saveLobbyFocus runs on any UI button click and
		// recvLobbyFocus when a dialog closes.
		Messenger.AddListener<GameObject>("ui_button_click", new Callback<GameObject>(saveLobbyFocus));
		Messenger.AddListener<GameObject>("ui_close_dlg", new Callback<GameObject>(recvLobbyFocus));
		Messenger.AddListener("ui_close_cur_dlg", new Callback(onCloseDlg));
		Messenger.AddListener<ArrayList>("notify_switch_match", new Callback<ArrayList>(onSwichMatch));
		Messenger.AddListener<Dictionary<string, string>>("ui_switch_dlg", new Callback<Dictionary<string, string>>(onSwitchDlg));

	}

	void onSwichMatch(ArrayList btnList)
	{
		// The back button joins the match focus list only when MiscData allows it, and it is
		// always passed to initLocation as the first selected object.
		if (MiscData.Instance().BackButtonClickable)
			btnList.Add(btnBack);

		LocationSetter.initLocation(btnBack, btnList, GUIEffectType.normal);
	}

	void onSwitchDlg(Dictionary<string, string> args)
	{
		string dlg = args["dlg"];

		if (dlg.Contains("matchInfoDlg"))
		{
		}
	}

	void onPizzaClose()
	{
		// Unity object truthiness also treats a destroyed object as false, so a destroyed item
		// skips the highlight close.
		if (curPizzaSelect)
		{
			Global.highLightClose(curPizzaSelect);
			curPizzaSelect = null;
		}
	}

	void onPayClick()
	{
		// Deferred through a coroutine so the reset runs after the rest of this frame's handling.
		StartCoroutine(resetMiddle());
	}

	IEnumerator resetMiddle()
	{
		// Waiting for end of frame lets other handlers of the pay click finish before focus
		// returns to item 0 and the UI selection is cleared.
		yield return new WaitForEndOfFrame();
		selectPizza(0);
		changeFocusState(FocusState.middle);
		UICamera.selectedObject = null;
	}

	void onUpdateClick(ArrayList list, GameObject firstObj)
	{
		Debug.Log("onUpdateClick : " + list.Count);
		foreach (GameObject go in list)
		{
			Debug.Log("go : " + go);
		}
		// The item highlight is cleared because focus is moving into a dialog; with an empty list
		// no location is set, but the state still becomes dialog, so Escape then closes the
		// dialog.
		onPizzaClose();
		Debug.Log("--------Recv update Click---:" + list.Count + "----------" + firstObj);
		if (list.Count > 0)
		{
            LocationSetter.initLocation(firstObj, list, GUIEffectType.dialog);
		}
		changeFocusState(FocusState.dialog);
	}

	void onSwitchPizza(string pizzaType, int index)
	{
		Debug.Log("onSwitchPizza : " + pizzaType + ": " + index);
		// A negative index means leave the item row: the highlight is dropped and the left group,
		// mail and head become the navigable set, keeping whatever object UICamera already has
		// selected.
		if (index < 0)
		{
			Debug.Log("onSwitchPizza 1");
			if (curPizzaSelect)
			{
				Global.highLightClose(curPizzaSelect);
				curPizzaSelect = null;
			}
			ArrayList l = new ArrayList();
			foreach (Transform child in groupLeft.transform)
				l.Add(child.gameObject);
			l.Add(mailObject);
			l.Add(myHead);
			LocationSetter.initLocation(UICamera.selectedObject, l, GUIEffectType.normal);
			// Links head and settings both ways, so left from head reaches settings and right from
			// settings returns to head.
			myHead.GetComponent<UIButtonKeys>().selectOnLeft = btnSetting.GetComponent<UIButtonKeys>();
			btnSetting.GetComponent<UIButtonKeys>().selectOnRight = myHead.GetComponent<UIButtonKeys>();
		}
		else
		{
			Debug.Log("pizzaType : " + pizzaType);
			// An unrecognised type keeps the previous currentPizza.
			if (pizzaType == "main")
				currentPizza = main;
			else if (pizzaType == "online")
				currentPizza = onLine;
			else if (pizzaType == "match")
				currentPizza = match;
			// The UI selection is cleared so focus rests only on the item highlight.
			UICamera.selectedObject = null;
			selectPizza(index);
		}
	}


	// Use this for initialization
	void Start()
	{
		gc = Singleton.getInstance("GameController") as GameController;
		// Parents are looked up by exact object name; a missing one leaves its field null.
		main = GameObject.Find("pizza_main");
		onLine = GameObject.Find("pizza_online");
		match = GameObject.Find("pizza_match");

		clickTask = false;
	}

	// Update is called once per frame
	void Update()
	{
		if (currentPizza)
		{
			// Keys are read only in the Lobby state; the else-if chain handles one key per frame,
			// with arrows taking priority over Escape and confirm.
			if (gc.curState == GameCtrlState.Lobby)
			{
				if (Input.GetKeyDown(KeyCode.UpArrow))
				{
					if (haveMission())
						return;
					moveToUpDown(1);
				}
				else if (Input.GetKeyDown(KeyCode.LeftArrow))
				{
					if (haveMission())
						return;
					// Left and right only act while an item is highlighted, and moveToDirection
					// ignores them outside the middle state.
					if (curPizzaSelect)
					{
						moveToDirection(-1);
					}
				}
				else if (Input.GetKeyDown(KeyCode.RightArrow))
				{
					if (haveMission())
						return;
					if (curPizzaSelect)
					{
						moveToDirection(1);
					}
				}
				else if (Input.GetKeyDown(KeyCode.DownArrow))
				{
					if (haveMission())
						return;
					moveToUpDown(-1);
				}
				else if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.JoystickButton1))
				{
					if (haveMission())
						return;
					escPressed();
				}
				else
				{
					// Confirm and other keys act only on the middle row; a visible task card group
					// is hidden first and that key press is consumed.
					if (focusState == FocusState.middle)
					{
						if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.JoystickButton0) || Input.GetKeyDown(KeyCode.Joystick1Button0))
						{
							//If TaskCtrl is visible call Dismiss
							if (TaskCardGroupCtrl.Instance().Dismissed == false)
							{
								Messenger.Broadcast("hide_task_cards");
								return;
							}

							if (haveMission())
								return;
							// Uses _pizzaIndex, which selectPizza keeps in step with
							// curPizzaSelect.
							GameObject selectObj = currentPizza.transform.GetChild(_pizzaIndex).gameObject;
							Messenger.Broadcast<GameObject>("pizza_rotate_click_1", selectObj);
						}
						else if (Input.anyKeyDown && Utilities.checkExcludeKeyCode())
						{
							if (haveMission())
								return;
							GameObject selectObj = currentPizza.transform.GetChild(_pizzaIndex).gameObject;
							Messenger.Broadcast<GameObject>("pizza_rotate_click_1", selectObj);
						}
					}
				}
			}
		}
	}

	void escPressed()
	{
		// In a dialog Escape closes it via ui_close_cur_dlg, which this class also receives in
		// onCloseDlg.
		if (focusState == FocusState.dialog)
		{
			UICamera.selectedObject = null;
			Messenger.Broadcast("ui_close_cur_dlg");
		}
		else
		{
			if (MiscData.Instance().BackButtonClickable)
				Messenger.Broadcast<bool>("back_button_pressed_1", false);
			else
			{
				// Without a usable back button, quitting is handed to a static Java method through
				// AndroidJavaClass, which the using block disposes.
				using (AndroidJavaClass obj = new AndroidJavaClass("cn.lorlerio.MjChannel"))
				{
					obj.CallStatic("PromptQuit");
				}
			}
		}

	}

	void moveToUpDown(int offset)
	{
		// && binds tighter than ||, so this reads as (down arrow while up) or (up arrow while
		// down); either returns focus to item 0 of the middle row. Example: focus up, offset -1,
		// gives middle.
		if (offset == -1 && focusState == FocusState.up || offset == 1 && focusState == FocusState.down)
		{
			selectPizza(0);
			changeFocusState(FocusState.middle);
			UICamera.selectedObject = null;
		}
		else
		{
			// Up arrow (offset 1) from middle goes to the top row and down arrow (-1) to the lower
			// group; moves further out from up or down do nothing here.
			if (focusState == FocusState.middle)
			{
				if (offset == 1)
				{
					// change to up
					switchToUp();
				}
				else if (offset == -1)
				{
					// change to down
					switchToUI();
				}
			}
			else if (focusState == FocusState.down)
			{
				Debug.Log("move to Up Down 8 : " + focusState);
			}

		}
	}

	void switchToUp(GameObject first = null)
	{
		onPizzaClose();
		ArrayList l = new ArrayList();
		// Back precedes help when allowed, so back becomes the default selection; otherwise help
		// is the only entry.
		if (MiscData.Instance().BackButtonClickable)
		{
			l.Add(btnBack);
			l.Add(btnHelp);
		}
		else
			l.Add(btnHelp);

		if (first == null)
			first = l[0] as GameObject;
		LocationSetter.initLocation(first, l, GUIEffectType.normal);
		changeFocusState(FocusState.up);
	}

	void switchToUI(GameObject btnSelect = null)
	{
		onPizzaClose();
		ArrayList l = new ArrayList();
		foreach (Transform child in groupLeft.transform)
		{
			l.Add(child.gameObject);
		}
		l.Add(mailObject);
		l.Add(myHead);
		if (btnSelect == null)
			btnSelect = firstUI;
		LocationSetter.initLocation(btnSelect, l, GUIEffectType.normal);

		// Vertical links of every group member are cleared so UIButtonKeys does not move focus up
		// or down; vertical moves come from moveToUpDown instead.
		foreach (Transform child in groupLeft.transform)
		{
			child.gameObject.GetComponent<UIButtonKeys>().selectOnDown = null;
			child.gameObject.GetComponent<UIButtonKeys>().selectOnUp = null;
		}
		myHead.GetComponent<UIButtonKeys>().selectOnDown = null;
		mailObject.GetComponent<UIButtonKeys>().selectOnDown = null;
		myHead.GetComponent<UIButtonKeys>().selectOnUp = null;
		mailObject.GetComponent<UIButtonKeys>().selectOnUp = null;

		myHead.GetComponent<UIButtonKeys>().selectOnLeft = btnSetting.GetComponent<UIButtonKeys>();
		btnSetting.GetComponent<UIButtonKeys>().selectOnRight = myHead.GetComponent<UIButtonKeys>();

		changeFocusState(FocusState.down);
	}


	/// <summary>
	/// Index of the highlighted child of currentPizza, reused by recvLobbyFocus to re-highlight
	/// after a dialog closes.
	/// </summary>
	private int _pizzaIndex = 0;

	void moveToDirection(int offset)
	{
		Debug.Log("moveToDirection : " + offset + "," + focusState);
		if (focusState == FocusState.middle)
		{
			// Wraps around: with 4 children, index 3 plus 1 becomes 0 and index 0 minus 1 becomes
			// 3.
			_pizzaIndex += offset;
			checkRangeInt(ref _pizzaIndex, currentPizza.transform.childCount);
			Debug.Log("index : " + _pizzaIndex);
			selectPizza(_pizzaIndex);
		}
	}

	void selectPizza(int index)
	{
		Debug.Log("selectPizza 0 : " + currentPizza + ":" + index);
		GameObject selectObj = currentPizza.transform.GetChild(index).gameObject;
		if (selectObj == null)
		{
			Debug.Log("selectPizza 3");
			index = 0;
			selectObj = currentPizza.transform.GetChild(index).gameObject;
			if (selectObj == null)
				return;
		}

		Debug.Log("selectPizza 4 : " + selectObj);
		// The highlight only changes when the target differs; re-selecting the same item keeps its
		// highlight without calling highLightAround again.
		if (curPizzaSelect != selectObj && curPizzaSelect != null)
		{
			Debug.Log("selectPizza 4.1");
			Global.highLightClose(curPizzaSelect);
			Debug.Log("selectPizza 4.2");
			Global.highLightAround(selectObj);
		}
		else if (curPizzaSelect == null)
		{
			Debug.Log("selectPizza 4.3");
			Global.highLightAround(selectObj);
		}
		curPizzaSelect = selectObj;
		Debug.Log("selectPizza 5");
		_pizzaIndex = index;
		Debug.Log("selectPizza 6");
		// Selecting an item always puts focus in the middle row.
		changeFocusState(FocusState.middle);
	}


	/// <summary>
	/// Any value below 0 becomes max-1 and any value above max-1 becomes 0, so the index wraps to
	/// the opposite end.
	/// </summary>
	bool checkRangeInt(ref int index, int max)
	{
		bool isChange = false;
		if (index < 0)
		{
			index = max - 1;
		}
		else if (index > max - 1)
		{
			index = 0;
		}
		return isChange;
	}

	void changeFocusState(FocusState f)
	{
		focusState = f;
	}

	void onSetLobbyUI(bool visiable)
	{
		Debug.Log("onSetLobbyUI" + visiable);
		// On hide, saves the lower-group selection; on show, restores it once and clears it.
		if (!visiable)
		{
			Debug.Log("save LastSelect");
			if (focusState == FocusState.down)
			{
				Debug.Log("copy selectObj");
				lastSelectObj = UICamera.selectedObject;
			}
		}
		else
		{
			if (lastSelectObj != null)
			{
				Debug.Log("recv LastSelect");
				UICamera.selectedObject = lastSelectObj;
				lastSelectObj = null;
			}
		}
	}

	void saveLobbyFocus(GameObject button)
	{
		Debug.Log("save LastSelect");
		// Only up or down row selections are saved; a click from the item row or a dialog clears
		// the saved object, so recvLobbyFocus re-highlights the item instead.
		if (focusState == FocusState.down || focusState == FocusState.up)
		{
			Debug.Log("copy selectObj");
			lastSelectObj = UICamera.selectedObject;
			// Turns off the saved button's highlight while the dialog is open.
			lastSelectObj.GetComponent<GUIEffect>().closeHighLight();
		}
		else
			lastSelectObj = null;
	}

	void recvLobbyFocus(GameObject dlg)
	{
		if (lastSelectObj != null)
		{
			// The focus state is inferred from the saved object's row: back and help are the top
			// row, anything else the lower group.
			if (lastSelectObj == btnHelp || lastSelectObj == btnBack)
				changeFocusState(FocusState.up);
			else
				changeFocusState(FocusState.down);
			UICamera.selectedObject = lastSelectObj;
			lastSelectObj = null;
		}
		else if (gc.curState != GameCtrlState.Match)
		{
			selectPizza(_pizzaIndex);
		}

		Debug.Log("leave recv lobby," + focusState);
	}

	void onCloseDlg()
	{
		// In Match or Practice the state becomes dialog and a selected back button is deselected
		// before the deferred restore.
		if (gc.curState == GameCtrlState.Match || gc.curState == GameCtrlState.Practice)
		{
			if (UICamera.selectedObject == btnBack)
			{
				UICamera.selectedObject = null;
			}
			focusState = FocusState.dialog;
			if (MiscData.Instance().BackButtonClickable)
				Messenger.Broadcast<bool>("set_back_button_visible", false);
		}
		// Focus is restored at the end of the frame so the dialog's own close handling runs first.
		StartCoroutine(nextSetFocus());
	}

	IEnumerator nextSetFocus()
	{
		yield return new WaitForEndOfFrame();
		recvLobbyFocus(null);
	}

	bool haveMission()
	{
		// Returns whether the panel was showing before the dismiss broadcast, so the key press
		// that dismisses it does nothing else.
		bool iVisible = MiscData.Instance().TaskCompleteShowing;
		if (MiscData.Instance().TaskCompleteShowing)
			Messenger.Broadcast("task_complete_show_dismiss");
		return iVisible;
	}



}
