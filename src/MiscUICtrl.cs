/*
 * Runs the game's overlay UI. Awake subscribes to many named Messenger events, and Start caches
 * child widgets and dialog components. The handlers switch dialogs, update name, money and avatar
 * labels, and fade UI groups. Only one dialog is tracked as current; opening it records and hides
 * the listed scene objects, and closing restores them and, when the lobby flag allows, the lobby.
 * Task updates are queued and drained from Update: fully completed tasks are shown one card at a
 * time under fog, and partly completed ones as stacked notifications. Enemy seat messages either
 * start a profile fetch whose callbacks fill the name and icon, or, for an empty user id, start a
 * cycling finding-opponent prompt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MiscUICtrl : MonoBehaviour
{
	public UIRoot3D uiRoot3D;
	public List<GameObject> sceneUIObjects;
	public GameObject taskPartlyCompletedNotifyPrefab;
	/// <summary>
	/// Parallel to sceneUIObjects by index: snapshotted in Start, overwritten by SetSceneUIActive
	/// and read back by RestoreSceneUIActive, so both lists must stay the same length.
	/// </summary>
	private List<bool> sceneUIlastActiveState;
	/// <summary>
	/// Seconds used for the head/back fades and for the pause after a task card is dismissed; with
	/// zero the fade loops never run and the widgets jump straight to their end state.
	/// </summary>
	public float hideMiscUITime;
	public float showWinDlgDelay;
	private bool miscUIisOn;
	private RankDlgLogic rankDlgLogic;
	private MsgDlgLogic msgDlgLogic;
	private EventDlgLogic eventDlgLogic;
	private ProfileDlgLogic profileDlgLogic;
	private ProfileDlgLogic enemyProfileDlgLogic;
	private WinningDlgLogic winningDlgLogic;
	private ShopDlgLogic shopDlgLogic;
	private SettingDlgLogic settingDlgLogic;
	private ModalDlgLogic modalDlgLogic;
	private DirectPurchaseDlgLogic directPurchaseDlgLogic;
	private MatchWinDlgLogic matchWinDlgLogic;
	private MatchLoseDlgLogic matchLoseDlgLogic;
	private MatchInfoDlgLogic matchInfoDlgLogic;
	private GameObject helpDlgObject;
	private GameObject blackBoard;
	public UILabel promptLabel;
	public UILabel constantPromptLabel;
	private UILabel cacheFillLabel;
	private GameObject lobbyUI;
	private GameObject backButton;
	private UIButton msgButton;
	private UIButton evtButton;
	private UIButton rankButton;
	private UIButton shopButton;
	private UILabel enemyMoneyLabel;
	private UILabel enemyNameLabel;
	private UITexture enemyIconTex;
	private UILabel myMoneyLabel;
	private UILabel myNameLabel;
	private UITexture myFaceTex;
	private TaskCompleteItemLogic taskCompleteItem;
	/// <summary>
	/// Last requested back-button visibility; BackButtonClickable combines it with whether the
	/// button's alpha tween is still running.
	/// </summary>
	private bool backButtonVisiable;
	private float promptFadeV;
	/// <summary>
	/// The single dialog currently open, or null; switchDlg and closeDlg keep it in step with what
	/// is active.
	/// </summary>
	private GameObject curUIDlg;
	/// <summary>
	/// Fully completed tasks waiting for the card; the head entry stays in the list while its card
	/// is shown and is removed by HideTaskCompleted.
	/// </summary>
	private List<TaskData> tasksCompletedToShow;
	/// <summary>
	/// Partly completed tasks waiting to be shown; entries are removed as soon as their
	/// notification is created.
	/// </summary>
	private List<TaskData> tasksPartlyCompletedToShow;
	/// <summary>
	/// Notifications currently on screen, oldest first; each is moved up when a new one arrives and
	/// destroyed when it reports dismissal.
	/// </summary>
	private List<GameObject> taskPartlyCompletedShowing;
	/// <summary>
	/// True from PopShowTaskComplete until HideTaskCompleted finishes, and it blocks Update from
	/// draining either queue.
	/// </summary>
	private bool taskCompleteShowing;
	/// <summary>
	/// The enemy icon's starting texture, captured on the first SetEnemyIcon call and put back by
	/// onClearEnemyInfo.
	/// </summary>
	private Texture enemyIconTexBackup;
	private Collider myIconCollider;
	private Collider enemyIconCollider;
	/// <summary>
	/// Fraction of the active UI height kept between the screen bottom and a new partly-completed
	/// notification.
	/// </summary>
	public float taskPartlyCompletedNotifyBottomMargin;
	private bool showFindingOpponentPrompt;
	private float findingOpponentPromptUpdateTime;
	private int promptTrailingDotCnt;
	private UIWidget myHeadWidget;
	private UIWidget myBackWidget;
	private bool qdTest_isLoadingPay;
	/// <summary>
	/// Changed only when a fade coroutine finishes, so onSetMyHeadBackVisible compares requests
	/// against the last completed fade.
	/// </summary>
	private bool myHeadBackVisible = true;
	/// <summary>
	/// Last value received via set_lobby_ui_visiable_1; decides whether closing a dialog or
	/// dismissing a task card brings the lobby back.
	/// </summary>
	private bool lobbyUIVisiableAfterClose = true;
	/// <summary>
	/// True while myMoneyLabel shows total chips, false while it shows table or local-game chips;
	/// it gates update_my_money_if_showing.
	/// </summary>
	private bool isShowingMyMoney = true;
	public bool TaskCompleteShowing
	{
		get
		{
			return taskCompleteShowing;
		}
	}
	/// <summary>
	/// Advances the dot count cyclically: starting from 0, successive calls return 1, 2, 3, 0, 1
	/// and so on.
	/// </summary>
	private int getAddPromptTrailingDotCnt()
	{
		promptTrailingDotCnt++;
		if (promptTrailingDotCnt > 3)
		{
			promptTrailingDotCnt = 0;
		}
		return promptTrailingDotCnt;
	}
	/// <summary>
	/// Handlers rely on references assigned in Start, so they are meant to receive messages only
	/// after Start has run.
	/// </summary>
	private void Awake()
	{
		tasksCompletedToShow = new List<TaskData>();
		tasksPartlyCompletedToShow = new List<TaskData>();
		taskPartlyCompletedShowing = new List<GameObject>();
		Messenger.AddListener<GameObject>("ui_button_click", new Callback<GameObject>(OnButtonClick));
		Messenger.AddListener<Dictionary<string, string>>("ui_switch_dlg", new Callback<Dictionary<string, string>>(OnReqUISwitch));
		Messenger.AddListener<GameObject>("ui_close_dlg", new Callback<GameObject>(OnCloseDlg));
		Messenger.AddListener("ui_close_cur_dlg", new Callback(OnCloseCurDlg));
		Messenger.AddListener<HandResult>("show_hand_end_dlg", new Callback<HandResult>(onShowWinDlg));
		Messenger.AddListener<bool>("close_hand_end_dlg_1", new Callback<bool>(onCloseWinDlg));
		Messenger.AddListener<bool>("enable_offline_game", new Callback<bool>(onEnableOfflineGame));
		Messenger.AddListener<bool>("set_my_head_back_visible_1", new Callback<bool>(onSetMyHeadBackVisible));
		Messenger.AddListener<bool>("set_lobby_ui_visiable_1", new Callback<bool>(onSetLobbyUI));
		Messenger.AddListener<bool>("set_back_button_visible", new Callback<bool>(onSetBackButtonVisible));
		Messenger.AddListener<string, int>("server_notify_enemy_table_info_2", new Callback<string, int>(onEnemyTableInfo));
		Messenger.AddListener<TaskData>("task_data_updated_1", new Callback<TaskData>(onTaskStatusUpdate));
		Messenger.AddListener("task_complete_show_dismiss", new Callback(onTaskCompleteShowDismiss));
		Messenger.AddListener<GameObject>("task_partly_complete_show_dismiss", new Callback<GameObject>(onTaskPartlyCompleteShowDismiss));
		Messenger.AddListener("update_my_money", new Callback(onUpdateMyMoney));
		// Refreshes the total only when the label already shows it, so a table chip display is not
		// overwritten.
		Messenger.AddListener("update_my_money_if_showing", new Callback(delegate
		{
			if (isShowingMyMoney)
			{
				onUpdateMyMoney();
			}
		}));
		Messenger.AddListener("update_my_money_on_table", new Callback(onUpdateMyMoneyOnTable));
		Messenger.AddListener("update_enemy_money_on_table", new Callback(onUpdateEnemyMoneyOnTable));
		Messenger.AddListener("clear_enemy_info", new Callback(onClearEnemyInfo));
		Messenger.AddListener("init_load_done", new Callback(onInitLoadDone));
		Messenger.AddListener("update_my_name", new Callback(onUpdateMyName));
		Messenger.AddListener("show_local_enemy_info", new Callback(onShowLocalEnemyInfo));
		Messenger.AddListener<bool>("set_my_icon_collider_active", new Callback<bool>(onSetMyIconColliderActive));
		Messenger.AddListener<bool>("set_enemy_icon_collider_active", new Callback<bool>(onSetEnemyIconColliderActive));
		Messenger.AddListener("profile_data_updated", new Callback(onProfileDataUpdated));
		Messenger.AddListener("msg_anno_data_updated", new Callback(delegate
		{
			msgDlgLogic.SetNeedData();
		}));
		Messenger.AddListener<Action<bool>>("bring_modal_dlg_1", new Callback<Action<bool>>(onBringModalDlg));
		Messenger.AddListener("dismiss_modal_dlg", new Callback(onDismissModalDlg));
		Messenger.AddListener("update_my_face", new Callback(onUpdateMyFace));
	}
	/// <summary>
	/// Looks children up by fixed names and paths; a renamed or moved child makes the matching
	/// GetComponent or collider access throw.
	/// </summary>
	private void Start()
	{
		matchInfoDlgLogic = base.transform.FindChild("MatchInfoDlg").GetComponent<MatchInfoDlgLogic>();
		rankDlgLogic = base.transform.FindChild("RankDlg").GetComponent<RankDlgLogic>();
		msgDlgLogic = base.transform.FindChild("MsgDlg").GetComponent<MsgDlgLogic>();
		eventDlgLogic = base.transform.FindChild("EventDlg").GetComponent<EventDlgLogic>();
		profileDlgLogic = base.transform.FindChild("ProfileDlg").GetComponent<ProfileDlgLogic>();
		enemyProfileDlgLogic = base.transform.FindChild("EnemyProfileDlg").GetComponent<ProfileDlgLogic>();
		winningDlgLogic = base.transform.FindChild("WinningDlg").GetComponent<WinningDlgLogic>();
		shopDlgLogic = base.transform.FindChild("ShopDlg").GetComponent<ShopDlgLogic>();
		settingDlgLogic = base.transform.FindChild("SettingDlg").GetComponent<SettingDlgLogic>();
		directPurchaseDlgLogic = base.transform.FindChild("DirectPurchaseDlg").GetComponent<DirectPurchaseDlgLogic>();
		matchWinDlgLogic = base.transform.FindChild("MatchWinDlg").GetComponent<MatchWinDlgLogic>();
		matchLoseDlgLogic = base.transform.FindChild("MatchLoseDlg").GetComponent<MatchLoseDlgLogic>();
		modalDlgLogic = base.transform.FindChild("ModalDlg").GetComponent<ModalDlgLogic>();
		helpDlgObject = base.transform.FindChild("HelpDlg").gameObject;
		myHeadWidget = base.transform.FindChild("button_self_avator").GetComponent<UIWidget>();
		myBackWidget = base.transform.FindChild("MyBack").GetComponent<UIWidget>();
		cacheFillLabel = base.transform.FindChild("CacheFillLabel").GetComponent<UILabel>();
		msgButton = base.transform.FindChild("LobbyUI/button_msg").GetComponent<UIButton>();
		evtButton = base.transform.FindChild("LobbyUI/BottomRightButtonGroup/button_event").GetComponent<UIButton>();
		rankButton = base.transform.FindChild("LobbyUI/BottomRightButtonGroup/button_rank").GetComponent<UIButton>();
		shopButton = base.transform.FindChild("LobbyUI/BottomRightButtonGroup/button_shop").GetComponent<UIButton>();
		lobbyUI = base.transform.FindChild("LobbyUI").gameObject;
		backButton = base.transform.FindChild("button_back_widget").gameObject;
		enemyMoneyLabel = base.transform.FindChild("enemyBack/money").GetComponent<UILabel>();
		enemyNameLabel = base.transform.FindChild("enemyBack/userName").GetComponent<UILabel>();
		enemyIconTex = base.transform.FindChild("enemyHead/HeadIcon").GetComponent<UITexture>();
		myMoneyLabel = base.transform.FindChild("MyBack/Money").GetComponent<UILabel>();
		myNameLabel = base.transform.FindChild("MyBack/userName").GetComponent<UILabel>();
		myFaceTex = base.transform.FindChild("button_self_avator/HeadIcon").GetComponent<UITexture>();
		taskCompleteItem = base.transform.FindChild("TaskCompleteItem").GetComponent<TaskCompleteItemLogic>();
		myIconCollider = base.transform.FindChild("button_self_avator").collider;
		enemyIconCollider = base.transform.FindChild("enemyHead").collider;
		curUIDlg = null;
		// Snapshot of each scene object's state at startup, so a RestoreSceneUIActive before any
		// dialog opens has values to restore.
		sceneUIlastActiveState = new List<bool>();
		foreach (GameObject current in sceneUIObjects)
		{
			sceneUIlastActiveState.Add(current.activeSelf);
		}
		FillFontCache();
	}
	private void onUpdateMyFace()
	{
		myFaceTex.mainTexture = MiscData.Instance().myFaceTex;
	}
	private void onSetMyIconColliderActive(bool active)
	{
		myIconCollider.enabled = active;
	}
	private void onSetEnemyIconColliderActive(bool active)
	{
		enemyIconCollider.enabled = active;
	}
	private void onProfileDataUpdated()
	{
		profileDlgLogic.SetNeedProfileData();
	}
	/// <summary>
	/// A completed-task card takes priority: partly completed notifications are drained, one per
	/// frame, only while no card is shown or waiting.
	/// </summary>
	private void Update()
	{
		if (!taskCompleteShowing)
		{
			if (tasksCompletedToShow.Count > 0)
			{
				PopShowTaskComplete();
			}
			else
			{
				if (tasksPartlyCompletedToShow.Count > 0)
				{
					PopShowTaskPartlyComplete();
				}
			}
		}
		if (showFindingOpponentPrompt)
		{
			UpdateFindOpponentPrompt();
		}
	}
	private void onBringModalDlg(Action<bool> action)
	{
		modalDlgLogic.gameObject.SetActive(true);
		// The action is later invoked through modalDlgLogic.InvokeAction when the yes button is
		// clicked.
		modalDlgLogic.SetAction(action);
	}
	private void onDismissModalDlg()
	{
		modalDlgLogic.gameObject.SetActive(false);
	}
	private void onUpdateMyName()
	{
		myNameLabel.text = MiscData.Instance().Nickname;
	}
	private void onUpdateMyMoneyOnTable()
	{
		// Marks the label as showing table chips, so update_my_money_if_showing leaves it alone
		// until onUpdateMyMoney runs.
		isShowingMyMoney = false;
		myMoneyLabel.text = Strings.getStringByInt(MiscData.Instance().ChipsOnTable);
	}
	private void onUpdateEnemyMoneyOnTable()
	{
		enemyMoneyLabel.text = Strings.getStringByInt(MiscData.Instance().enemyChipsOnTable);
	}
	private void onUpdateMyMoney()
	{
		isShowingMyMoney = true;
		myMoneyLabel.text = Strings.getStringByInt(MiscData.Instance().Chips);
	}
	private void onTaskCompleteShowDismiss()
	{
		// A dismiss with no card showing is ignored, so it cannot start HideTaskCompleted and pop
		// the queue head.
		if (!taskCompleteShowing)
		{
			return;
		}
		StartCoroutine(HideTaskCompleted());
	}
	/// <summary>
	/// Only notifications this controller created and still tracks are removed and destroyed; other
	/// objects are ignored.
	/// </summary>
	private void onTaskPartlyCompleteShowDismiss(GameObject go)
	{
		for (int i = 0; i < taskPartlyCompletedShowing.Count; i++)
		{
			if (go == taskPartlyCompletedShowing[i])
			{
				taskPartlyCompletedShowing.RemoveAt(i);
				UnityEngine.Object.Destroy(go);
				return;
			}
		}
	}
	/// <summary>
	/// The task stays at the queue head and taskCompleteShowing stays true until the card
	/// dismissal, fog removal and optional lobby pause all finish, so Update cannot start the next
	/// card early.
	/// </summary>
	private IEnumerator HideTaskCompleted()
	{
		taskCompleteItem.Claim();
		yield return taskCompleteItem.StartCoroutine(taskCompleteItem.Dismiss());
		taskCompleteItem.gameObject.SetActive(false);
		yield return uiRoot3D.StartCoroutine(uiRoot3D.DisableFog());
		if (lobbyUIVisiableAfterClose)
		{
			Messenger.Broadcast<bool>("set_my_head_back_visible_1", true);
			Messenger.Broadcast<bool>("set_lobby_ui_visiable_1", true);
			yield return new WaitForSeconds(hideMiscUITime);
		}
		tasksCompletedToShow.RemoveAt(0);
		taskCompleteShowing = false;
		yield break;
	}
	private IEnumerator DisplayTaskCompleted(TaskData task)
	{
		// Hides head/back and lobby only when the lobby would otherwise come back after a dialog
		// closes.
		if (lobbyUIVisiableAfterClose)
		{
			Messenger.Broadcast<bool>("set_my_head_back_visible_1", false);
			Messenger.Broadcast<bool>("set_lobby_ui_visiable_1", false);
			// If the broadcast reaches onSetLobbyUI it clears this flag; setting it back makes
			// HideTaskCompleted restore the lobby afterwards.
			lobbyUIVisiableAfterClose = true;
		}
		if (!uiRoot3D.fogIsOn)
		{
			UnityEngine.Debug.Log("will apply fog");
			yield return uiRoot3D.StartCoroutine(uiRoot3D.ApplyFog());
		}
		else
		{
			// Waits one frame in the fog-already-on case as well, so the card always appears after
			// at least one yield.
			yield return null;
		}
		taskCompleteItem.gameObject.SetActive(true);
		taskCompleteItem.SetTaskData(task);
		yield return taskCompleteItem.StartCoroutine(taskCompleteItem.Retain());
		yield break;
	}
	/// <summary>
	/// Does not dequeue; HideTaskCompleted removes the entry once the card is gone.
	/// </summary>
	private void PopShowTaskComplete()
	{
		taskCompleteShowing = true;
		TaskData task = tasksCompletedToShow[0];
		base.StartCoroutine(DisplayTaskCompleted(task));
	}
	/// <summary>
	/// Dequeued immediately because notifications stack instead of blocking one another.
	/// </summary>
	private void PopShowTaskPartlyComplete()
	{
		TaskData task = tasksPartlyCompletedToShow[0];
		tasksPartlyCompletedToShow.RemoveAt(0);
		DisplayPartlyCompletedTask(task);
	}
	/// <summary>
	/// Existing notifications move up before the new one is placed at the bottom of the stack.
	/// </summary>
	private void DisplayPartlyCompletedTask(TaskData task)
	{
		foreach (GameObject current in taskPartlyCompletedShowing)
		{
			current.GetComponent<TaskPartlyCompletedNotifyLogic>().MoveUp();
		}
		GameObject notify = NGUITools.AddChild(base.gameObject, taskPartlyCompletedNotifyPrefab);
		UIWidget widget = notify.GetComponent<UIWidget>();
		// Measured from a centred origin, the widget's bottom edge lands margin×H above the screen
		// bottom: with H = 640, margin 0.1 and height 80, y = 64 + (80 − 640)/2 = −216, so the
		// bottom edge is at −256, which is 64 above −320.
		notify.transform.localPosition = new Vector3(0f, taskPartlyCompletedNotifyBottomMargin * SimpleUI.getActiveUIHeight() + (widget.height - SimpleUI.getActiveUIHeight()) / 2f, 0f);
		TaskPartlyCompletedNotifyLogic notifyLogic = notify.GetComponent<TaskPartlyCompletedNotifyLogic>();
		notifyLogic.SetTaskData(task);
		notifyLogic.StartFadeOut();
		taskPartlyCompletedShowing.Add(notify);
	}
	/// <summary>
	/// Null updates are dropped; for example, 3 of 3 goes to the completed queue and 2 of 3 to the
	/// partly completed queue.
	/// </summary>
	private void onTaskStatusUpdate(TaskData task)
	{
		if (task == null)
		{
			return;
		}
		if (task.curComplete >= task.maxComplete)
		{
			tasksCompletedToShow.Add(task);
		}
		else
		{
			tasksPartlyCompletedToShow.Add(task);
		}
	}
	private void onSetBackButtonVisible(bool b)
	{
		backButtonVisiable = b;
		setBackButtonVisible(b);
	}
	/// <summary>
	/// False while the alpha tween component is enabled, that is, while a show or hide is still
	/// playing.
	/// </summary>
	public bool BackButtonClickable
	{
		get
		{
			TweenAlpha component = backButton.GetComponent<TweenAlpha>();
			return backButtonVisiable && !component.enabled;
		}
	}
	/// <summary>
	/// The back button shows by playing its tween forward and hides by playing it in reverse.
	/// </summary>
	private void setBackButtonVisible(bool b)
	{
		TweenAlpha component = backButton.GetComponent<TweenAlpha>();
		if (b)
		{
			component.PlayForward();
		}
		else
		{
			component.PlayReverse();
		}
	}
	private void onSetLobbyUI(bool isVisiable)
	{
		SetLobbyUIVisiable(isVisiable);
		lobbyUIVisiableAfterClose = isVisiable;
	}
	/// <summary>
	/// The lobby tween runs the other way: showing activates the object and plays in reverse, while
	/// hiding only plays forward and leaves the object active.
	/// </summary>
	private void SetLobbyUIVisiable(bool v)
	{
		if (v)
		{
			lobbyUI.SetActive(true);
			lobbyUI.GetComponent<TweenAlpha>().PlayReverse();
		}
		else
		{
			lobbyUI.GetComponent<TweenAlpha>().PlayForward();
		}
	}
	private void FillFontCache()
	{
		StartCoroutine(fillCache());
	}
	/// <summary>
	/// Cycles the label's text through every FanEnum.Names entry, holding each for three
	/// end-of-frame waits, then deactivates the label.
	/// </summary>
	private IEnumerator fillCache()
	{
		cacheFillLabel.gameObject.SetActive(true);
		for (int i = 0; i < FanEnum.Names.Length; i++)
		{
			cacheFillLabel.text = FanEnum.Names[i];
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
		}
		cacheFillLabel.gameObject.SetActive(false);
		yield break;
	}
	private void onSetMyHeadBackVisible(bool v)
	{
		// A repeated request for the current state is ignored, so the same fade is not restarted.
		if (v == myHeadBackVisible)
		{
			return;
		}
		if (v)
		{
			StartCoroutine(RestoreMyHeadBack());
		}
		else
		{
			StartCoroutine(HideMyHeadBack());
		}
	}
	/// <summary>
	/// Activates both widgets at alpha 0 and then lerps them toward 1 over hideMiscUITime; with 0.5
	/// s, alpha is 0.5 after 0.25 s.
	/// </summary>
	private IEnumerator RestoreMyHeadBack()
	{
		myHeadWidget.alpha = 0f;
		myBackWidget.alpha = 0f;
		myHeadWidget.gameObject.SetActive(true);
		myBackWidget.gameObject.SetActive(true);
		float startTime = Time.time;
		while (Time.time < startTime + hideMiscUITime)
		{
			float alpha = Mathf.Lerp(0f, 1f, (Time.time - startTime) / hideMiscUITime);
			myHeadWidget.alpha = alpha;
			myBackWidget.alpha = alpha;
			yield return new WaitForEndOfFrame();
		}
		myHeadBackVisible = true;
		yield break;
	}
	/// <summary>
	/// Fades both widgets from 1 toward 0 and only then deactivates them.
	/// </summary>
	private IEnumerator HideMyHeadBack()
	{
		float startTime = Time.time;
		while (Time.time < startTime + hideMiscUITime)
		{
			float alpha = Mathf.Lerp(1f, 0f, (Time.time - startTime) / hideMiscUITime);
			myHeadWidget.alpha = alpha;
			myBackWidget.alpha = alpha;
			yield return new WaitForEndOfFrame();
		}
		myHeadWidget.gameObject.SetActive(false);
		myBackWidget.gameObject.SetActive(false);
		myHeadBackVisible = false;
		yield break;
	}
	private void onEnableOfflineGame(bool b)
	{
		// Offline mode disables the message, event, rank and shop buttons; going back online
		// re-enables them.
		msgButton.isEnabled = !b;
		evtButton.isEnabled = !b;
		rankButton.isEnabled = !b;
		shopButton.isEnabled = !b;
	}
	/// <summary>
	/// Reopening the current dialog does nothing. Otherwise the previous dialog closes first,
	/// restoring the scene objects and possibly the lobby, and openDlg then hides them again.
	/// </summary>
	private void switchDlg(GameObject target)
	{
		if (curUIDlg == target)
		{
			return;
		}
		if (null != curUIDlg)
		{
			closeDlg(curUIDlg);
		}
		openDlg(target);
	}
	/// <summary>
	/// Clears curUIDlg whichever object is closed, including the modal dialog.
	/// </summary>
	private void closeDlg(GameObject target)
	{
		target.SetActive(false);
		curUIDlg = null;
		RestoreSceneUIActive();
		if (lobbyUIVisiableAfterClose)
		{
			SetLobbyUIVisiable(true);
		}
	}
	private void openDlg(GameObject target)
	{
		target.SetActive(true);
		curUIDlg = target;
		SetSceneUIActive(false);
	}
	private void RestoreSceneUIActive()
	{
		for (int i = 0; i < sceneUIObjects.Count; i++)
		{
			sceneUIObjects[i].SetActive(sceneUIlastActiveState[i]);
		}
	}
	/// <summary>
	/// Records each object's state just before changing it, so the restore returns to the state
	/// from before the dialog. The null guard covers calls made before Start creates the list.
	/// </summary>
	private void SetSceneUIActive(bool b)
	{
		if (sceneUIlastActiveState == null)
		{
			return;
		}
		for (int i = 0; i < sceneUIObjects.Count; i++)
		{
			sceneUIlastActiveState[i] = sceneUIObjects[i].activeSelf;
			sceneUIObjects[i].SetActive(b);
		}
	}
	private void OnCloseDlg(GameObject go)
	{
		UnityEngine.Debug.Log(go);
		closeDlg(go);
	}
	private void OnCloseCurDlg()
	{
		// The check uses Unity's object truth test, so a destroyed dialog counts as absent.
		if (curUIDlg)
		{
			closeDlg(curUIDlg);
		}
	}
	private void onInitLoadDone()
	{
		// The task card effect runs only when the first load reports new tasks.
		if (MiscData.Instance().newTaskCount > 0)
		{
			TaskCardGroupCtrl.Instance().Prepare();
			TaskCardGroupCtrl.Instance().StartEffect();
		}
	}
	/// <summary>
	/// Local games read both chip counts from the player seats, so the money label is marked as not
	/// showing total chips.
	/// </summary>
	private void onShowLocalEnemyInfo()
	{
		enemyNameLabel.text = MiscData.Instance().dataStore.localEnemyName;
		enemyMoneyLabel.text = Strings.getStringByInt(AppGameData.getInstance().Player[LocalGame.ROBOT_SEAT].LocalChips);
		myMoneyLabel.text = Strings.getStringByInt(AppGameData.getInstance().Player[LocalGame.PLAYER_SEAT].LocalChips);
		isShowingMyMoney = false;
	}
	/// <summary>
	/// Returns true when the name was handled, and the caller then hides the lobby. Unknown names
	/// return false and log nothing to CloudStats.
	/// </summary>
	private bool UISwitch_i(string dlgName)
	{
		if ("rank" == dlgName)
		{
			switchDlg(rankDlgLogic.gameObject);
			MiscData.Instance().RefreshRankData();
		}
		else
		{
			if ("msg" == dlgName)
			{
				switchDlg(msgDlgLogic.gameObject);
			}
			else
			{
				if ("event" == dlgName)
				{
					switchDlg(eventDlgLogic.gameObject);
					MiscData.Instance().RefreshEventData();
					MiscData.Instance().RefreshShopData();
				}
				else
				{
					if ("profile" == dlgName)
					{
						switchDlg(profileDlgLogic.gameObject);
						MiscData.Instance().RefreshProfileData();
					}
					else
					{
						if ("shop" == dlgName)
						{
							switchDlg(shopDlgLogic.gameObject);
							MiscData.Instance().RefreshShopData();
						}
						else
						{
							if ("enemyProfile" == dlgName)
							{
								switchDlg(enemyProfileDlgLogic.gameObject);
							}
							else
							{
								if ("setting" == dlgName)
								{
									GameController gameController = Singleton.getInstance("GameController") as GameController;
									// In the new-settings mode no dialog opens. A static method on
									// a Java class is called through the Android bridge, and any
									// exception is logged. The method still returns true, so the
									// caller hides the lobby and the delayed broadcast shows it
									// again after one second.
									if (gameController.NewSetting)
									{
										base.StartCoroutine(Utilities.delayAction(delegate
										{
											Messenger.Broadcast<bool>("set_lobby_ui_visiable_1", true);
										}, 1f));
										try
										{
											using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("cn.lorlerio.MjChannel"))
											{
												androidJavaClass.CallStatic("enterUserCenter", new object[0]);
											}
										}
										catch (Exception e)
										{
											UnityEngine.Debug.LogException(e);
											UnityEngine.Debug.LogError(e.Message);
										}
										return true;
									}
									switchDlg(settingDlgLogic.gameObject);
								}
								else
								{
									if ("help" == dlgName)
									{
										switchDlg(helpDlgObject);
									}
									else
									{
										if ("matchlose" == dlgName)
										{
											switchDlg(matchLoseDlgLogic.gameObject);
										}
										else
										{
											if ("matchwin" == dlgName)
											{
												switchDlg(matchWinDlgLogic.gameObject);
											}
											else
											{
												if ("direct_purchase" == dlgName)
												{
													switchDlg(directPurchaseDlgLogic.gameObject);
												}
												else
												{
													if ("matchinfo" == dlgName)
													{
														switchDlg(matchInfoDlgLogic.gameObject);
													}
													else
													{
														UnityEngine.Debug.Log("unhandled dlg " + dlgName);
														return false;
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
		CloudStats.Instance().Event("ui_dlg_switch", dlgName);
		return true;
	}
	private void OnReqUISwitch(Dictionary<string, string> args)
	{
		// A missing "dlg" key throws KeyNotFoundException.
		string dlgName = args["dlg"];
		if (UISwitch_i(dlgName))
		{
			SetLobbyUIVisiable(false);
		}
	}
	private void onCloseWinDlg(bool bContinue)
	{
		winningDlgLogic.gameObject.SetActive(false);
		Messenger.Broadcast("clean_table_view");
		if (bContinue)
		{
			GameController gameController = Singleton.getInstance("GameController") as GameController;
			// Continuing online with zero or negative chips sends a back press instead of
			// restarting.
			if (!gameController.m_isOffLine && MiscData.Instance().Chips <= 0)
			{
				Messenger.Broadcast<bool>("back_button_pressed_1", false);
			}
			else
			{
				restartGame();
			}
		}
	}
	private void restartGame()
	{
		GameModel gameModel = Singleton.getInstance("GameModel") as GameModel;
		gameModel.clearData();
		// The back button is hidden only when no finding-opponent prompt is running.
		if (!showFindingOpponentPrompt)
		{
			Messenger.Broadcast<bool>("set_back_button_visible", false);
		}
		UnityEngine.Debug.Log("in MiscUICtrl restartGame will call gc.startGame");
		GameController gameController = Singleton.getInstance("GameController") as GameController;
		gameController.RestartGame();
	}
	/// <summary>
	/// The result data is set before the delay. The dialog itself appears only when the player is
	/// not in robot-trust mode and server game messages are not refused. The end-of-game broadcasts
	/// and the delayed back-button show always run.
	/// </summary>
	private IEnumerator ShowWinDlgWithDelay(HandResult r)
	{
		winningDlgLogic.SetResultData(r);
		yield return new WaitForSeconds(showWinDlgDelay);
		GameModel gm = Singleton.getInstance("GameModel") as GameModel;
		gm.m_selfTing = false;
		if (!gm.TrustRobot && !MiscData.Instance().refuseServerGameMsg)
		{
			UnityEngine.Debug.Log("show fan detail log!!!");
			GameController gc = Singleton.getInstance("GameController") as GameController;
			// The enemy label is reset to table chips only for online non-practice matches.
			if (!gc.m_isOffLine && gc.matchType != (int)MATCH_TYPE.Practice)
			{
				enemyMoneyLabel.text = Strings.getStringByInt(MiscData.Instance().enemyChipsOnTable);
			}
			onSetBackButtonVisible(true);
			MiscData.Instance().FlushSendUpdateTask();
			winningDlgLogic.gameObject.SetActive(true);
			// Unlike the check above, this schedules the table-money refresh in every case except
			// offline practice.
			if (!gc.m_isOffLine || gc.matchType != (int)MATCH_TYPE.Practice)
			{
				base.StartCoroutine(Utilities.delayAction(delegate
				{
					Messenger.Broadcast("update_my_money_on_table");
				}, 2f));
			}
		}
		Messenger.Broadcast("table_info_end");
		Messenger.Broadcast("notify_end_game");
		base.StartCoroutine(Utilities.delayAction(delegate
		{
			Messenger.Broadcast<bool>("set_back_button_visible", true);
		}, 2f));
		yield break;
	}
	private void onShowWinDlg(HandResult r)
	{
		base.StartCoroutine(ShowWinDlgWithDelay(r));
	}
	private void OnButtonClick(GameObject target)
	{
		// Clicks are ignored while the global wait is active.
		if (GlobalWaitLogic.Instance().IsWaiting)
		{
			return;
		}
		UnityEngine.Debug.Log(target.name);
		if (target.name == "button_yes")
		{
			modalDlgLogic.InvokeAction(true);
			closeDlg(modalDlgLogic.gameObject);
		}
		else if (target.name == "button_no")
		{
			Messenger.Broadcast<GameObject>("ui_close_dlg", modalDlgLogic.gameObject);
		}
		else
		{
			if (target.name == "btnYes")
			{
				Messenger.Broadcast<GameObject>("yes_button_clicked", target.transform.parent.gameObject);
			}
			else
			{
				if (target.name == "btnOK")
				{
					directPurchaseDlgLogic.onOK();
				}
				else
				{
					// Strips a seven-character prefix: "button_rank" becomes "rank",
					// "button_self_avator" becomes "self_avator" and then "profile". Any name
					// shorter than seven characters throws ArgumentOutOfRangeException.
					string dlgName = target.name.Substring(7);
					if (dlgName == "self_avator")
					{
						dlgName = "profile";
					}
					else
					{
						// "enemyHead" does not carry the prefix, so its stripped value is
						// discarded and replaced here.
						if ("enemyHead" == target.name)
						{
							dlgName = "enemyProfile";
						}
					}
					// Any other button hides the modal dialog without invoking its action.
					modalDlgLogic.gameObject.SetActive(false);
					if ("button_embedded" == target.name)
					{
						// The open dialog is closed before the embedded button's action runs.
						if (curUIDlg)
						{
							if (target.GetComponent<GUIEffect>())
							{
								target.GetComponent<GUIEffect>().closeHighLight();
							}
							Messenger.Broadcast<GameObject>("ui_close_dlg", curUIDlg);
						}
						PerformAction(target.GetComponent<EmbeddedButtonLogic>().GetButtonAction());
					}
					else
					{
						if ("button_taskcompl" == target.name)
						{
							// Broadcasts an empty JSON object as a status update.
							Messenger.Broadcast<string>("server_notify_status_update", "{}");
						}
						else
						{
							if (UISwitch_i(dlgName))
							{
								SetLobbyUIVisiable(false);
							}
						}
					}
				}
			}
		}
	}
	private void UpdateFindOpponentPrompt()
	{
		// Runs at most once a second and shows the text for two seconds, so prompts overlap; the
		// dot count cycles 1, 2, 3, 0.
		if (Time.time > findingOpponentPromptUpdateTime + 1f)
		{
			string text = Strings.getString(StringEnum.FINDING_OPPONENT);
			int addPromptTrailingDotCnt = getAddPromptTrailingDotCnt();
			for (int i = 0; i < addPromptTrailingDotCnt; i++)
			{
				text += '.';
			}
			Messenger.Broadcast<string, float>("show_prompt", text, 2f);
			findingOpponentPromptUpdateTime = Time.time;
		}
	}
	/// <summary>
	/// Chips are stored first in every case. An empty user id clears the enemy info and starts the
	/// prompt. Any other id stops the retry timer and fetches the profile.
	/// </summary>
	private void onEnemyTableInfo(string enemyUserId, int enemyChips)
	{
		onRecvEnemyChips(enemyChips);
		string previousEnemyUserId = enemyProfileDlgLogic.getEnemyUserID();
		enemyProfileDlgLogic.SetEnemyUserID(enemyUserId);
		if (string.Empty == enemyUserId)
		{
			Messenger.Broadcast("clear_enemy_info");
			Messenger.Broadcast<bool>("temp_hide_enemy_head", true);
			showFindingOpponentPrompt = true;
			findingOpponentPromptUpdateTime = Time.time;
			return;
		}
		MiscData.Instance().StopInitPlayRetryTimer();
		if (showFindingOpponentPrompt)
		{
			Messenger.Broadcast<bool>("temp_hide_enemy_head", false);
			showFindingOpponentPrompt = false;
		}
		UserDataFetcher.Instance().Fetch(enemyProfileDlgLogic.getEnemyUserID(), new Action<bool, ProfileData, string, int>(fetchEnemyDataCallback), new Action<Texture2D>(fetchEnemyFaceCallback));
		// The enemy-head scroll is stopped only when the seat's user changes.
		if (previousEnemyUserId != enemyUserId)
		{
			Messenger.Broadcast<Texture2D, bool>("stop_scroll_enemy_head_2", null, true);
		}
	}
	private void fetchEnemyFaceCallback(Texture2D tex)
	{
		// A null texture is only logged and is still assigned.
		if (null == tex)
		{
			UnityEngine.Debug.LogWarning("enemy face got null");
		}
		SetEnemyIcon(tex);
	}
	private void fetchEnemyDataCallback(bool succ, ProfileData p, string nick, int chips)
	{
		if (!succ)
		{
			UnityEngine.Debug.LogError("enemy basic data got err!");
			return;
		}
		Messenger.Broadcast<bool>("set_enemy_icon_collider_active", true);
		enemyProfileDlgLogic.SetNeedProfileData();
		SetEnemyName(nick);
	}
	private void SetEnemyName(string name)
	{
		enemyNameLabel.text = name;
	}
	private void SetEnemyIcon(Texture2D tex)
	{
		// Only the first assignment is backed up, so the restore always returns the starting
		// texture.
		if (null == enemyIconTexBackup)
		{
			enemyIconTexBackup = enemyIconTex.mainTexture;
		}
		enemyIconTex.mainTexture = tex;
	}
	private void onRecvEnemyChips(int value)
	{
		enemyMoneyLabel.text = Strings.getStringByInt(value);
		// Stored so later table refreshes and the win dialog show the same value.
		MiscData.Instance().enemyChipsOnTable = value;
	}
	private void onClearEnemyInfo()
	{
		UnityEngine.Debug.LogWarning("in Clear Enemy Info");
		enemyNameLabel.text = string.Empty;
		enemyMoneyLabel.text = string.Empty;
		showFindingOpponentPrompt = false;
		enemyProfileDlgLogic.SetEnemyUserID(string.Empty);
		if (null != enemyIconTexBackup)
		{
			enemyIconTex.mainTexture = enemyIconTexBackup;
		}
	}
	private IEnumerator PerformGetAction(string url, Dictionary<string, string> args)
	{
		// Appends "&key=value" for each pair after "?": url "a" with {x:1} gives "a?&x=1". On a
		// request error nothing further happens.
		string text = url + "?";
		foreach (KeyValuePair<string, string> current in args)
		{
			text = text + "&" + current.Key + "=" + current.Value;
		}
		UnityEngine.Debug.Log("fullURL " + text);
		WWW w = new WWW(URLs.getFullURL(text));
		yield return w;
		if (string.IsNullOrEmpty(w.error))
		{
			UnityEngine.Debug.Log("getaction got " + w.text);
			MiscData.Instance().ProcessHTTPResAction(w.text);
		}
		yield break;
	}
	/// <summary>
	/// Null and NONE actions are ignored. EXCHANGE and PURCHASE without an "id" key are ignored,
	/// and any other action type does nothing.
	/// </summary>
	private void PerformAction(ButtonAction action)
	{
		if (action == null)
		{
			return;
		}
		if (action.actionType == ButtonActionType.NONE)
		{
			return;
		}
		if (action.actionType == ButtonActionType.GET)
		{
			Dictionary<string, string> queryArgs = new Dictionary<string, string>();
			// Only keys starting with an underscore become query arguments, with the underscore
			// removed: {"url":u, "_id":"5", "t":"x"} yields {id:5}. A missing "url" key throws.
			foreach (KeyValuePair<string, string> current in action.args)
			{
				if (current.Key.StartsWith("_"))
				{
					queryArgs[current.Key.Substring(1)] = current.Value;
				}
			}
			base.StartCoroutine(PerformGetAction(action.args["url"], queryArgs));
		}
		else
		{
			if (action.actionType == ButtonActionType.EXCHANGE)
			{
				if (!action.args.ContainsKey("id"))
				{
					return;
				}
				ExchangeManager.Instance().StartExchange(action.args["id"]);
			}
			else
			{
				if (action.actionType == ButtonActionType.PURCHASE)
				{
					if (!action.args.ContainsKey("id"))
					{
						return;
					}
					// The pay-click notification goes out before the purchase starts.
					Messenger.Broadcast("notify_pay_clicked");
					PurchaseManager.Instance().StartPurchase(action.args["id"]);
				}
			}
		}
	}
}
