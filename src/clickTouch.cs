/*
 * Turns finger input on the player's own hand tiles into selection and discard: a first touch
 * raises a tile, a release on that same tile can discard it, and touching another tile moves the
 * raise. dragObject and touchCount track the one raised tile, while _lockUp and receiveMouseTouch
 * decide whether a release may discard. Messenger events lock or unlock discarding, reset state,
 * and sync hover or touch-down from other handlers. Ting info is shown for a raised tile whose
 * face matches an entry in the game model's ting list.
 */
using System.Collections;
using System;
using UnityEngine;

public class clickTouch : MonoBehaviour
{
	public float tileHeigh = 4;
	public float tileWideOffset = 1;
	public float tapOffset = 0.45f;

	private bool receiveMouseTouch = false;		// 是否响应鼠标点击
	private Vector3 move;
	public float baseLineY;
	private Vector3 beginPosition;
	private bool showTingInfo = false;
	private bool needLockBackAfterTingSelect = false;
	/// <summary>
	/// 0 when no tile is raised, 1 while dragObject is raised; no other value is set.
	/// </summary>
	private int touchCount = 0;
	/// <summary>
	/// Set when a finger down has just raised a tile, so the matching release does not discard it;
	/// a second press on the same tile clears it and that release discards.
	/// </summary>
	private bool _lockUp;
	/// <summary>
	/// While true, selecting a tile skips the ting-selection lookup.
	/// </summary>
	private bool multiGangSelectLock = false;

	private void lockTileTouch()
	{
		receiveMouseTouch = false;
	}

	private void unlockTileTouch()
	{
		receiveMouseTouch = true;
	}

	private void Awake()
	{
		Messenger.AddListener("lock_tile_touch", new Callback(lockTileTouch));
		Messenger.AddListener("unlock_tile_touch", new Callback(unlockTileTouch));
		Messenger.AddListener("clean_touch_state", new Callback(recoverTileSelect));
		Messenger.AddListener<int>("show_win_dlg_1", new Callback<int>(onWinDlg));
		Messenger.AddListener<GameObject>("check_sort_hover_1", new Callback<GameObject>(onCheckHover));
		Messenger.AddListener<GameObject>("check_touch_down_1", new Callback<GameObject>(onCheckTouchDown));
		Messenger.AddListener<bool>("multi_gang_select_lock", delegate(bool l)
		{
			multiGangSelectLock = l;
		});
	}

	void onWinDlg(int seat)
	{
		if (showTingInfo)
		{
			Messenger.Broadcast("hide_ting_info");
			showTingInfo = false;
		}
	}

	GameObject dragObject = null;
	void onCheckTouchDown(GameObject obj)
	{
		// Only re-raises the tile already being dragged with a single touch; other objects are
		// ignored.
		if (dragObject != null && obj == dragObject && touchCount == 1)
		{
			Global.selectTile(obj, true);
		}
	}

	void checkSelected()
	{
		GameModel gm = Singleton.getInstance("GameModel") as GameModel;
		ArrayList hands = gm.getHands(GameModel.SELF_SEAT);
		foreach (GameObject tile in hands)
		{
			TileObj tObj = tile.GetComponent<TileObj>();
			// Every other hand tile that has moved more than 0.2 from its original height or is
			// flagged selected is lowered, so only dragObject stays raised.
			if (tObj && tile != dragObject)
			{
				Vector3 t = tile.transform.localPosition;
				if (Math.Abs(t.y - tObj.originPos.y) > 0.2f || tObj.Select == SelectedState.SELECTED)
				{
					Global.selectTile(tile, false);
				}
			}
		}
	}

	void onCheckHover(GameObject realUp)
	{
		// Hovering onto a different tile while dragging moves the raise to it, and touchCount
		// becomes 1 if it was 0.
		if (realUp != dragObject && dragObject != null)
		{
			Debug.Log("onCheckHover==>DragObject : " + dragObject.GetInstanceID() + ", realUp : " + realUp.GetInstanceID());
			if(dragObject)
			{
				Global.selectTile(dragObject, false);
			}
			dragObject = realUp;
			Global.selectTile(dragObject, true);

			if (touchCount == 0)
			{
				touchCount = 1;
			}
		}

		checkSelected();
	}

	void selectTile(GameObject tile)
	{
		dragObject = tile;
		beginPosition = dragObject.transform.localPosition;
		Global.selectTile(tile, true);								// 主角的牌
		Utilities.playSoundEffect("鼠标滑过牌");
		touchCount = 1;

		GameModel gm = Singleton.getInstance("GameModel") as GameModel;
		if (!multiGangSelectLock)
		{
			// In ting or pre-ting selection, a tile whose face matches a ting entry shows that
			// entry's info and unlocks discarding for the release.
			if (gm.m_threadState == ThreadState.tingSelect || gm.m_threadState == ThreadState.preTingSelect)
			{
				int tileFace = tile.GetComponent<TileObj>().tileFace;
				for (int i = 0; i < gm.m_tingInfo.Count; i++)
				{
					LocalGameAgent.CallData data = gm.m_tingInfo[i] as LocalGameAgent.CallData;
					if (data.tileId == tileFace)
					{
						Messenger.Broadcast<LocalGameAgent.CallData>("show_ting_info_1", data);
						showTingInfo = true;
						unlockTileTouch();
					}
				}
			}
		}
		// When the player is already ting, gm.m_huData is shown for any raised tile.
		if (gm.m_selfTing)
		{
			Messenger.Broadcast<LocalGameAgent.CallData>("show_ting_info_1", gm.m_huData);
			showTingInfo = true;
		}

		checkSelected();
	}

	void downSelectTile()
	{
		Global.selectTile(dragObject, false);
		dragObject = null;
		touchCount = 0;
		// Lowering a tile that showed ting info also locks discarding again, unlike
		// recoverTileSelect, which leaves the lock as it is.
		if (showTingInfo)
		{
			Messenger.Broadcast("hide_ting_info");
			lockTileTouch();
			showTingInfo = false;
		}

		checkSelected();
	}

	void recoverTileSelect()
	{
		if (dragObject)
		{
			Global.selectTile(dragObject, false);
		}
		dragObject = null;
		touchCount = 0;
		if (showTingInfo)
		{
			Messenger.Broadcast("hide_ting_info");
			showTingInfo = false;
		}

		checkSelected();
	}

	void throwSelectTile()
	{
		GameModel gm = Singleton.getInstance("GameModel") as GameModel;
		if (gm.m_threadState == ThreadState.tingSelect || gm.m_threadState == ThreadState.preTingSelect)
		{
			Global.lightAllHands();

		}
		// In ting selection the ting action is broadcast with the tile face before the discard
		// request.
		if (gm.m_threadState == ThreadState.tingSelect)
		{
			Messenger.Broadcast<int, int>("self_ting_action_2", dragObject.GetComponent<TileObj>().tileFace, GameModel.SELF_SEAT);

		}
		if (gm.m_threadState == ThreadState.tingSelect || gm.m_threadState == ThreadState.preTingSelect)
		{
			dragObject.GetComponent<TileObj>().lightTile();
		}
		Messenger.Broadcast<GameObject, int, string>("discard_tile_req_3", dragObject, GameModel.SELF_SEAT, string.Empty);
		Messenger.Broadcast("hide_action_btn");
		if (showTingInfo)
		{
			Messenger.Broadcast("hide_ting_info");
			showTingInfo = false;
		}
		// Discarding locks touch until an unlock_tile_touch broadcast, so a further release cannot
		// throw another tile.
		lockTileTouch();
		dragObject = null;
		touchCount = 0;
	}

	// 按下开始 整张牌的高亮已经可以选中 的状态
	// 这里根据点击到的物体是否是本人牌的tag来显示牌上凸显的状态(高亮,牌被选中,竖着移动)
	void OnFingerDown(FingerDownEvent e)
	{

		Messenger.Broadcast("user_action_random");

		Debug.Log("OnFingerDown 1");

		GameModel gm = Singleton.getInstance("GameModel") as GameModel;

		// First touch raises a tile; touching another tile while one is raised swaps the raise;
		// touching the raised tile again clears _lockUp so its release discards.
		if (e.Selection && e.Selection.tag == "MyTile")
		{
			Debug.Log("OnFingerDown 2 :" + touchCount);
			if (touchCount == 0)
			{
				Debug.Log("OnFingerDown 3");
				Debug.Log("=========> e.Selection : " + e.Selection.GetInstanceID());
				selectTile(e.Selection);
				_lockUp = true;
			}
			else
			{
				Debug.Log("OnFingerDown 4.0");
				Debug.Log("=========> e.Selection : " + e.Selection.GetInstanceID() + ", dragObejct : " + dragObject.GetInstanceID());
				if (e.Selection == dragObject)
				{
					Debug.Log("OnFingerDown 4.1");
				}
				else
				{
					Debug.Log("OnFingerDown 4.2");
				}

				if (!receiveMouseTouch)
				{
					Debug.Log("OnFingerDown 4.3");
				}
				else
				{
					Debug.Log("OnFingerDown 4.4");
				}

				_lockUp = false;
				if (e.Selection != dragObject)
				{
					Debug.Log("OnFingerDown 4.5");
					downSelectTile();
					selectTile(e.Selection);
					_lockUp = true;
				}
			}

			// Touching a tile turns off auto play unless the player is ting.
			if (gm.m_isAutoPlay)
			{
				if (!gm.m_selfTing)
				{
					Debug.Log("OnFingerDown 5");
					Global.autoPlay(false, GameModel.SELF_SEAT);
				}
			}

			Debug.Log("OnFingerDown 6");
		}
		else
		{
			// Touching anything that is not a hand tile lowers a raised tile.
			Debug.Log("OnFingerDown 7");
			if (touchCount == 1)
			{
				Debug.Log("OnFingerDown 8");
				downSelectTile();
			}
			_lockUp = true;
		}
	}

	// 松手开始做正式的牌被打出(播放打出动画+声音等处理)
	void OnFingerUp(FingerUpEvent e)
	{
		// A release discards only when a tile is raised, _lockUp is clear and discarding is
		// unlocked. Example: the first tap raises (lockUp true, release ignored); a second tap on
		// the same tile sets lockUp false, and its release calls throwSelectTile.
		if (touchCount == 0 || _lockUp || !receiveMouseTouch)
		{
			Debug.Log("OnFingerUp touchCount is 0, will be return");
			return;
		}

		Debug.Log("OnFingerUp 1  : " + touchCount);
		GameModel gm = Singleton.getInstance("GameModel") as GameModel;
		if (e.Selection && e.Selection.tag == "MyTile")
		{
			Debug.Log("OnFingerUp 2");
			if (dragObject != null)
			{
				Debug.Log("OnFingerUp 3 : " + touchCount);
				if (touchCount == 1)
				{
					Debug.Log("OnFingerUp 3.1");
					if (dragObject == e.Selection && dragObject != null)
					{
						Debug.Log("OnFingerUp 3.2");
						throwSelectTile();
						_lockUp = true;
					}
					else
					{
						Debug.Log("OnFingerUp 3.3");
						downSelectTile();
						selectTile(e.Selection);
						_lockUp = false;
					}
					Debug.Log("OnFingerUp 4");
				}
			}
		}
		else if (e.Selection && e.Selection.tag == "Untagged")
		{
			Debug.Log("OnFingerUp 12");
			if (dragObject != null)
			{
				Debug.Log("OnFingerUp 13");
				downSelectTile();

			}

			_lockUp = true;
		}
	}

	void OnFingerHover(FingerHoverEvent e)
	{
		if (e.Selection && e.Selection.tag == "MyTile")
		{
			if (dragObject != null && e.Selection != dragObject)
			{
				if (e.Phase == FingerHoverPhase.Enter)
				{
					Debug.Log("HOver");
				}
				else if (e.Phase == FingerHoverPhase.Exit)
				{
				}
			}
		}
	}
}
