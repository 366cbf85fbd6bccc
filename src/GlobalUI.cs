/*
 * Moves a head panel and its extInfo companion between lobby, search and game layouts. Each layout
 * position is a Vector2 ratio that getLocalPosFromRatio scales by the active UI size. Transitions
 * drive the TweenPosition and TweenScale on this object, then coroutines wait the configured
 * durations before showing extInfo again and broadcasting Messenger events. The seat field picks
 * the path: the self seat moves and scales its own panel, while any other seat pops in after a
 * delay, starts the head scroller, initialises the game and shows the two animated models.
 * searchToLobby cancels pending coroutines before returning.
 */
using UnityEngine;
using System.Collections;

public class GlobalUI : MonoBehaviour {

	public GameObject				V_Model;
	public GameObject				S_Model;
	public GameObject				extInfo;
	
	
	public 	Vector2					lobbyExtPosition;
	public 	Vector2					gameExtPosition;
	public 	Vector2					lobbyPosition;
	public 	Vector2					searchPosition;
	public 	Vector2					gamePosition;
	
	public Vector3				normalScale;
	public Vector3				bigScale;
	
	public int					seat = 0;
	public float 				lobbyToSearchTime = 1.0f;
	public float 				searchToBattleTime = 1.0f;
	public float 				lobbyToBattleTime = 1.0f;
	public float 				battleToLobbyTime = 1.0f;
	public float 				searchToLobbyTime = 1.0f;

	/// <summary>
	/// Scales the ratio by the active UI size, with z always 0. For example, r = (0.5, -0.25) with
	/// a 1280x720 UI gives (640, -180, 0).
	/// </summary>
	public Vector3 getLocalPosFromRatio(Vector2 r)
	{
		return new Vector3(r.x * SimpleUI.getActiveUIWidth(), r.y * SimpleUI.getActiveUIHeight(), 0);
	}
	
	void Awake()
	{
		// Listeners are registered in Awake, which runs before any Start, so broadcasts sent from
		// other objects' Start methods are already heard.
		Messenger.AddListener("show_vs_icon", hideVS);
		Messenger.AddListener<bool>("temp_hide_enemy_head", onTempHideEnemyHead);
	}
	
	IEnumerator InitPosition()
	{
		yield return new WaitForSeconds(0.2f);
	}

	void Start () {
		extInfo.transform.localPosition = getLocalPosFromRatio(lobbyExtPosition);
		transform.localPosition = getLocalPosFromRatio(lobbyPosition);
	}
	
	void hideExtInfo()
	{
		// Plays the alpha tween forward, and showExtInfo plays the same tween in reverse, so the
		// two are opposites whose look depends on the tween's from and to values set on the
		// object.
		extInfo.GetComponent<TweenAlpha>().PlayForward();
	}
	void showExtInfo(Vector3 pos)
	{
		// The object is activated before the reverse tween so the tween can run. The Vector3
		// argument is narrowed back to a Vector2 in getLocalPosFromRatio, which drops z.
		extInfo.SetActive(true);
		extInfo.transform.localPosition = getLocalPosFromRatio(pos);
		extInfo.GetComponent<TweenAlpha>().PlayReverse();
	}
	
	public void showVS()
	{
		// Both models are activated, then their animator flags are set to idle and show with hide
		// cleared. hideVS sets the mirror image of these flags.
		V_Model.SetActive(true);
		S_Model.SetActive(true);
		S_Model.GetComponent<Animator>().SetBool("idle", true);
		V_Model.GetComponent<Animator>().SetBool("idle", true);
		S_Model.GetComponent<Animator>().SetBool("s_hide", false);
		V_Model.GetComponent<Animator>().SetBool("v_hide", false);
		S_Model.GetComponent<Animator>().SetBool("s_show", true);
		V_Model.GetComponent<Animator>().SetBool("v_show", true);
	}
	
	public void hideVS()
	{
		Debug.LogWarning("HideVS");
		S_Model.GetComponent<Animator>().SetBool("idle", false);
		V_Model.GetComponent<Animator>().SetBool("idle", false);
		S_Model.GetComponent<Animator>().SetBool("s_show", false);
		V_Model.GetComponent<Animator>().SetBool("v_show", false);
		S_Model.GetComponent<Animator>().SetBool("s_hide", true);
		V_Model.GetComponent<Animator>().SetBool("v_hide", true);
	}

	bool isExtElement(GameObject obj)
	{
		return obj.tag == "GlobalUiExt";
	}

	public void lobbyToSearch()
	{
		if(seat == GameModel.SELF_SEAT)
		{
			playMoveAnimation(getLocalPosFromRatio(lobbyPosition), getLocalPosFromRatio(searchPosition), lobbyToSearchTime);
			playScaleAnimation(normalScale, bigScale, lobbyToSearchTime);
			
			// Clicks on the icon stay off during search. They come back on in moveShowInfo,
			// moveBack or breakBack.
			Messenger.Broadcast("set_my_icon_collider_active", false);
		}
		else
		{
			StartCoroutine(showEnemyHead());	

			Messenger.Broadcast("set_enemy_icon_collider_active", false);
		}
		hideExtInfo();
	}

	void playMoveAnimation(Vector3 from, Vector3 to, float durTime)
	{
		TweenPosition tp = gameObject.GetComponent<TweenPosition>();
		// Resetting first makes each call start from the new from value instead of continuing a
		// previous run of the same tween.
		tp.ResetToBeginning();
		tp.from = from;
		tp.to = to;
		tp.duration = durTime;
		tp.Play();
	}

	void playScaleAnimation(Vector3 from, Vector3 to, float durTime)
	{
		TweenScale tp = gameObject.GetComponent<TweenScale>();
		tp.ResetToBeginning();
		tp.from = from;
		tp.to = to;
		tp.duration = durTime;
		tp.Play();
	}
	
	void onTempHideEnemyHead(bool hide)
	{
		if(hide)
		{
			hideEnemyHead();
		}
		else
		{
			restoreEnemyHead();
		}
	}
	
	void hideEnemyHead()
	{
		// Only non-self seats respond to the temporary hide and restore.
		if(seat == GameModel.SELF_SEAT)
			return;
		
		hideExtInfo();
		// Deactivating the GameObject also stops any coroutine this component is running.
		gameObject.SetActive(false);
	}
	
	void restoreEnemyHead()
	{
		if(seat == GameModel.SELF_SEAT)
			return;
		
		showExtInfo(gameExtPosition);
		gameObject.SetActive(true);
	}
	
	IEnumerator showEnemyHead()
	{
		// Timeline with default times: wait 1.8 s, snap to the search position, grow from zero to
		// bigScale over 1.0 s, then start the head scroller, initialise the game and show the
		// models, about 2.8 s after the call.
		yield return new WaitForSeconds(1.8f);
		gameObject.transform.localPosition = getLocalPosFromRatio(searchPosition);
		playScaleAnimation(new Vector3(0, 0, 0), bigScale, lobbyToSearchTime);
		yield return new WaitForSeconds(lobbyToSearchTime);
		Messenger.Broadcast("scroll_enemy_head");
		GameController gc = Singleton.getInstance("GameController") as GameController;
		gc.InitGame();
		showVS();
	}
	
	public void searchToGame()
	{
		StartCoroutine(moveShowInfo());
	}
	
	IEnumerator moveShowInfo()
	{
		playMoveAnimation(getLocalPosFromRatio(searchPosition), getLocalPosFromRatio(gamePosition), searchToBattleTime);
		playScaleAnimation(bigScale, normalScale, searchToBattleTime);
		// The extra 0.1 s lets the tweens finish before extInfo appears. The icon collider returns
		// 0.5 s later, about 1.6 s in with default times.
		yield return new WaitForSeconds(searchToBattleTime + 0.1f);
		showExtInfo(gameExtPosition);
		yield return new WaitForSeconds(0.5f);
		Messenger.Broadcast("set_my_icon_collider_active", true);
	}

	public void lobbyToGame()
	{
		StartCoroutine(moveUpInfo());
	}
	
	IEnumerator moveUpInfo ()
	{
		// Lobby to game moves the panel without changing its scale, and hides extInfo while it
		// moves.
		playMoveAnimation(getLocalPosFromRatio(lobbyPosition), getLocalPosFromRatio(gamePosition), lobbyToBattleTime);
		hideExtInfo();
		yield return new WaitForSeconds(lobbyToBattleTime);
		showExtInfo(gameExtPosition);
	}
	/// <summary>
	/// The seat parameter shadows the field, and moveBack checks the parameter. The object is
	/// reactivated first because StartCoroutine cannot run on an inactive GameObject, and a
	/// non-self head may have been deactivated earlier.
	/// </summary>
	public void gameToLobby(int seat)
	{
		if(!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}
		
		StartCoroutine(moveBack(seat));
	}
	
	IEnumerator moveBack(int seat)
	{
		playMoveAnimation(getLocalPosFromRatio(gamePosition), getLocalPosFromRatio(lobbyPosition), battleToLobbyTime);
		hideExtInfo();
		// The null texture and false flag tell scrollerHead to finish its cycle without moving the
		// camera.
		Messenger.Broadcast<Texture2D, bool>("stop_scroll_enemy_head_2", null, false);
		yield return new WaitForSeconds(battleToLobbyTime);
		if(seat == GameModel.SELF_SEAT)
		{
			Messenger.Broadcast("set_my_icon_collider_active", true);
			showExtInfo(lobbyExtPosition);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	public void searchToLobby(int seat)
	{
		// Cancels a pending showEnemyHead or moveShowInfo so neither can initialise the game or
		// reposition the panel after leaving search.
		StopAllCoroutines();
		StartCoroutine(breakBack(seat));
	}  

	IEnumerator breakBack(int seat)
	{
		playMoveAnimation(getLocalPosFromRatio(searchPosition), getLocalPosFromRatio(lobbyPosition), searchToLobbyTime);
		playScaleAnimation(bigScale, normalScale, searchToLobbyTime);
		Messenger.Broadcast<Texture2D, bool>("stop_scroll_enemy_head_2", null, false);
		
		yield return new WaitForSeconds(searchToLobbyTime);
		if(seat == GameModel.SELF_SEAT)
		{
			hideVS();
			Messenger.Broadcast("set_my_icon_collider_active", true);
			showExtInfo(lobbyExtPosition);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
	
	public void reConnMove()
	{
		// Snaps straight to the game layout without tweens.
		extInfo.transform.localPosition = getLocalPosFromRatio(gameExtPosition);
		gameObject.transform.localPosition = getLocalPosFromRatio(gamePosition);
	}
}
