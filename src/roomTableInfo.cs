/*
 * Drives the table's room label, tiles-left readout and per-turn countdown, all through Messenger
 * events registered in Awake. A round-start event restarts a countdown that ticks once a second.
 * When time runs out on the player's own turn, the player is switched to robot auto play, and
 * runTime acts for them by GameModel's thread state: discarding, passing or finishing the game.
 * curTime, curCards and the room strings are shared by all handlers, and StopAllCoroutines runs
 * before each restart so only one countdown is active. gc is fetched in Start, so handlers that
 * read it need Start to have run.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Text;


public class roomTableInfo : MonoBehaviour {
	[SerializeField]
	GameObject roomLevel;
	[SerializeField]
	GameObject roomRate;
	[SerializeField]
	GameObject roomTotal;
	[SerializeField]
	GameObject timeNum;
	[SerializeField]
	GameObject timeTotal;

	[SerializeField]
	int limitTime=5;
	[SerializeField]
	int cardLimit = 22;
	[SerializeField]
	GameObject tableObject;
	/// <summary>
	/// The readout shows totalCards minus curCards; with 25 counted it shows "  14".
	/// </summary>
	int totalCards = 39;
	int curCards;
	bool timeBreak = false;
	int curTime = 0;
	/// <summary>
	/// Fallback countdown length; initInfo replaces it with the room's round time.
	/// </summary>
	int totalTime = 15;
	string roomName;
	string rate;
	
	/// <summary>
	/// Seat whose turn started last; runTime acts only when this is the player's own seat.
	/// </summary>
	int curRoundPlayer;
	/// <summary>
	/// Starts at 0, so a request for type 0 before any change returns without touching the
	/// material.
	/// </summary>
	int _tableType;
	// 0 : 正常棋盘 1 : 比赛
	private Texture[] _tableTextures = new Texture[2];
	void Awake(){
		// When a hand ends while the robot is playing, the back button is pressed automatically
		// and the tips are hidden.
		Messenger.AddListener<HandResult>("show_hand_end_dlg", delegate(HandResult next) {
				GameModel gm = Singleton.getInstance("GameModel") as GameModel;
				Debug.Log("SHOW_HAND_END_DLG will be return; : " + gm.TrustRobot);
				if (gm.TrustRobot) {
						Messenger.Broadcast("back_button_pressed_1", true);
						Messenger.Broadcast("control_tv_tips", 0);
            Debug.Log("SHOW_HAND_END_DLG will be return;   1");
				} return;
		});

		Messenger.AddListener("user_action_random",userActionRandom);
		Messenger.AddListener("table_info_init"	, initInfo);
		Messenger.AddListener("table_info_waiting_for_ready", setRoomWaitingInfo);
        Messenger.AddListener<int, int>("table_round_begin_1", startRound);
        Messenger.AddListener<int, int>("table_left_tiles_2", leftTiles);
		Messenger.AddListener("table_round_finish",finishRound);
		Messenger.AddListener("table_info_end",endInfo);
		Messenger.AddListener<string,string>("table_info_init_2", initInfo2);
		Messenger.AddListener<int>("change_table_texture", onChangeTableTexture);

		// Both textures are loaded once here; onChangeTableTexture indexes this array, so only
		// types 0 and 1 are valid.
		String[] arr = new string[]{"zhuozi","bisai"};
		String rscRoot = "Model/Texture/Diffuse/";
		String path = rscRoot + arr[0];
		_tableTextures[0] = Resources.Load<Texture>(path);
		path = rscRoot + arr[1];
		_tableTextures[1] = Resources.Load<Texture>(path);
	}

	GameController gc;
	// Use this for initialization
	void Start () {
		gc = Singleton.getInstance("GameController") as GameController;
	}
	
	void setWords(GameObject obj,string words){
		obj.GetComponent<TextMesh>().text = words;
	}

	void onChangeTableTexture(int tableType) {
		// Skips the material write when the type has not changed.
		if (_tableType == tableType) {
			return;
		}
		tableObject.renderer.materials[0].mainTexture = _tableTextures[tableType];
		_tableType = tableType;
	}
	void endInfo(){
		// Stops any countdown first, so a running runTime cannot act after the table is cleared.
		StopAllCoroutines();
		setWords(roomLevel,string.Empty);
		setWords(roomRate,string.Empty);

		// resetPreRound below sets curTime to totalTime again, so that is the value left after
		// endInfo.
		resetCurTime();
		curCards = 0;
		resetPreRound();
		roomTotal.SetActive(false);
	}

	void finishRound(){
		StopAllCoroutines();
		updateInfo();
	}

	public void initInfo2(string name,string info){
		roomName = name;
		rate = info;
		setRoomInfo();
	}

	void resetCurTime(){
		// Chooses the countdown length from the game state; for example, in roundGame with a room
		// round time of 15, curTime becomes 15; any other state falls back to totalTime.
		if(AppGameData.getInstance().GameState == GameState.initGame){
			//waiting for game init
			curTime = gc.NextWaitTime;
		}else if(AppGameData.getInstance().GameState == GameState.roundGame){
			//when playing game
			curTime = gc.RoundTime;
		}else if(AppGameData.getInstance().GameState == GameState.vistor){
			//when gameing begin
			curTime = gc.InitWaitTime;
		}else{
			curTime = totalTime;
		}
	}

	void updateInfo(){
		roomTotal.SetActive(true);
		resetPreRound();
		// When more tiles than cardLimit have been counted, the label shows tiles left instead of
		// the room name and rate.
		if(notEnoughTile()){
			setLeftCards();
		}else{
			setRoomInfo();
		}
	}

    void startRound(int seat, int type) {
        // While server game messages are refused, round starts leave the timer and labels
        // untouched.
        if (MiscData.Instance().refuseServerGameMsg) {
            return;
        }
        Debug.Log("seat : " + seat + ", type : " + type);
        curRoundPlayer = seat;
		StopAllCoroutines();
		// updateInfo calls resetPreRound, which sets curTime to totalTime and hides the countdown
		// before the new count starts.
		updateInfo ();
		GameModel gm = Singleton.getInstance ("GameModel") as GameModel;
        switch (type) {
			// A pick turn clears robot play so runTime's countdown loop can run; with the robot
			// still on, that loop would end at once.
			case (int)ThreadState.pick:
				if (gm.TrustRobot) {
					gm.TrustRobot = false;
				}
				runLeftTime ();
				break;
			case (int)ThreadState.discard:
				runLeftTime ();
				break;
			case (int)ThreadState.preTingSelect:
				// preTingSelect recomputes curTime from the game state, replacing the totalTime
				// set by updateInfo.
				resetCurTime ();
				runLeftTime ();
				break;
			// winOrDouble starts no countdown.
			case (int)ThreadState.winOrDouble:
				break;
        }
    }

	void userActionRandom(){
		if (MiscData.Instance().refuseServerGameMsg) {
			return;
		}
		//this function is triggered when user sends actions
		GameModel gm = Singleton.getInstance("GameModel") as GameModel;
		// Any user action takes control back from the robot; auto play is switched off unless the
		// player's Ting flag is set.
		if(gm.TrustRobot){
			gm.TrustRobot = false;
			if(!AppGameData.getInstance().Player[GameModel.SELF_SEAT].Ting)
				Global.autoPlay(false,GameModel.SELF_SEAT);
		}
		// A timed-out countdown gets a fresh length here, but no new countdown coroutine is
		// started.
		if(curTime <= 0)
			resetCurTime();
	}

    void leftTiles(int seat, int nCards) {
        // Counts add up across events until initInfo, setRoomWaitingInfo or endInfo set them back
        // to zero.
        curCards += nCards;
    }

	void setRoomInfo(){
		roomTotal.SetActive(true);
		setWords(roomLevel,roomName);
		setWords(roomRate,rate);
	}

	void setRoomWaitingInfo(){
		StopAllCoroutines();
        resetCurTime();
        roomTotal.SetActive(true);
		setWords(roomLevel,roomName);
		setWords(roomRate,FanEnum.waitingForReady);
		curCards = 0;
	}

	bool notEnoughTile(){
		// The test is strictly greater: at exactly 22 counted, the room info still shows.
		return curCards > cardLimit;
	}

	public void initInfo(){
		// gc.Name is read before the practice check, so the room or field data must exist even in
		// practice.
		roomName = gc.Name;
		StringBuilder stringBuilder = new StringBuilder();
		// Practice shows the practice label with the free text; other match types show the per-fan
		// text followed by the base bet.
		if(gc.matchType == (int)MATCH_TYPE.Practice){
			roomName = FanEnum.prcticeWords;
			stringBuilder.Append(FanEnum.freeWords);
		}else{
			stringBuilder.Append(FanEnum.oneFanWords);
			stringBuilder.Append(gc.BaseBet);
		}
		rate = stringBuilder.ToString();
		// The room's round time becomes the fallback length used by resetPreRound and
		// resetCurTime.
		totalTime = gc.RoundTime;
		resetPreRound();
		setRoomInfo();
		curCards = 0;
	}

	public void resetPreRound(){
		timeBreak = false;
		curTime = totalTime;
		timeTotal.SetActive(false);
	}

	void runLeftTime(){
		StartCoroutine (runTime ());
	}

	void setLeftCards(){
		string cards = "  "+(totalCards - curCards);
		setWords(roomLevel,FanEnum.leftWords);
		setWords(roomRate,cards);
	}

	IEnumerator runTime(){
		GameModel gm = Singleton.getInstance("GameModel") as GameModel;
		// Counts down one second per step until time runs out or the robot takes over.
		while(curTime > 0 && !gm.TrustRobot){
			yield return StartCoroutine(timeCounter());
		}
		Debug.Log("ruanTime ======================> 1, curTime : " + curTime);
		// Falls through to automatic action when time is up, the robot is already playing, or auto
		// play is on.
		if(curTime <= 0 || gm.TrustRobot || gm.m_isAutoPlay){
			Debug.Log("ruanTime ======================> 2 : curRoundPlayer : " + curRoundPlayer);
			if(curRoundPlayer == GameModel.SELF_SEAT){
				if(gm.TrustRobot){
					// If the robot was already active, waits two seconds before acting.
					yield return StartCoroutine(WaitSecond(2.0f));
				}
                // A timeout turns on robot play, resets the timer and starts auto play before the
                // state-specific action below.
                if (curTime <= 0) {
                    Global.ClearActionColorPrompt();
                    gm.TrustRobot = true;
                    resetCurTime();
                    Messenger.Broadcast("control_tv_tips", 1);

                    Global.autoPlay(true, GameModel.SELF_SEAT);
                    Messenger.Broadcast("notify_auto_play_begin");
                }
                // In ting with auto play on but no robot, a pending winOrDouble becomes discard
                // when the last grab came from seat 1 and pick otherwise, so one of those branches
                // below runs.
                if (gm.m_isAutoPlay && gm.m_selfTing && !gm.TrustRobot) {
                    Debug.Log("thread ting state : " + gm.m_threadState);
                    if (gm.m_threadState == ThreadState.winOrDouble) {
                        if (AppGameData.getInstance().LastGrabSeat == 1) {
                            gm.m_threadState = ThreadState.discard;
                        } else {
                            gm.m_threadState = ThreadState.pick;
                        }
                        Debug.Log("gm.lastStateBeforeDouble =" + gm.lastStateBeforeDouble);
                    }
                }
                Debug.Log("ruanTime ======================> 3");
                Debug.Log("state: " + gm.m_threadState);
                Debug.Log("ruanTime ======================> 4");
				Messenger.Broadcast("clear_ui_choose_btn");
				Messenger.Broadcast("hide_action_btn");
				Messenger.Broadcast("hide_ting_info");
                Debug.Log("=>>>>>>>gm.m_threadState : " + gm.m_threadState.ToString());
                Debug.Log("ruanTime ======================> 5 : curPickSeat :" + gm.m_curPickSeat);
                if (gm.m_threadState == ThreadState.pick) {
                    Debug.Log("ruanTime ======================> 6");
                    // In pick state, the held picked tile is discarded automatically if there is
                    // one.
                    if (gm.m_curPickTile != null) {
                        Debug.Log("ruanTime ======================> 7");
						Messenger.Broadcast("hide_action_btn");
						Global.lightTile(gm.m_curPickTile);
						Messenger.Broadcast("discard_tile_req_3", gm.m_curPickTile, GameModel.SELF_SEAT, string.Empty);
					}
					hideTimeCounter();
                } else if (gm.m_threadState == ThreadState.discard) {
                    Debug.Log("ruanTime ======================> 8");
                    // A second choice adds one to seat 1's discard count and clears the highlight
                    // on the last discard before passing.
                    if (gm.m_secondChoose) {
                        Debug.Log("ruanTime ======================> 8.01");
                        gm.m_lastDiscardTile.GetComponent<TileObj>().clearPromptColor();
                        gm.setDiscardCount(gm.getDiscardCount(1) + 1, 1);
                        MessageDispatcher.Instance().continueMsg();
                        Global.judgeSendPass();
                        gm.m_secondChoose = false;
                    } else {
                        Global.judgeSendPass();
                        MessageDispatcher.Instance().continueMsg();
                    }
                } else if (gm.m_threadState == ThreadState.preTingSelect) {
                    Debug.Log("ruanTime ======================> 8.1");
					ArrayList hands = gm.getHands(GameModel.SELF_SEAT);
					// Discards the last tile in the hand, which assumes the hand holds at least
					// one tile.
					GameObject tile = hands[hands.Count-1] as GameObject;
					tile.GetComponent<TileObj>().lightTile();
					Messenger.Broadcast("discard_tile_req_3", tile, GameModel.SELF_SEAT, string.Empty);
                } else if (gm.m_threadState == ThreadState.tingSelect) {
                    Debug.Log("ruanTime ======================> 8.2");
					ArrayList hands = gm.getHands(GameModel.SELF_SEAT);
					GameObject tile = hands[hands.Count-1] as GameObject;
					tile.GetComponent<TileObj>().lightTile();
					// tingSelect also moves the thread state to pick before discarding.
					gm.m_threadState = ThreadState.pick;
                    Messenger.Broadcast("discard_tile_req_3", tile, GameModel.SELF_SEAT, string.Empty);
                } else if (gm.m_threadState == ThreadState.init) {
                    Debug.Log("ruanTime ======================> 9");
					ArrayList hands = gm.getHands(GameModel.SELF_SEAT);
					GameObject tile = hands[hands.Count-1] as GameObject;
					Global.lightTile(tile);
                    Messenger.Broadcast("discard_tile_req_3", tile, GameModel.SELF_SEAT, string.Empty);
					hideTimeCounter();
                } else if (gm.m_threadState == ThreadState.winOrDouble) {
                    Debug.Log("III=>thread state : " + gm.m_threadState + ", last : " + gm.lastStateBeforeDouble);
					// Restores the state saved before the double choice; after 0.1 s it finishes
					// the game for the player's own seat and sends "hu" to the server, and 3 s
					// later it presses back.
					gm.m_threadState = gm.lastStateBeforeDouble;
                    Debug.Log("ruanTime ======================> 10");
					yield return StartCoroutine(this.doActionFunc(delegate()
					{
						Messenger.Broadcast("control_tv_tips", 0);
						Messenger.Broadcast("finish_game_1", GameModel.SELF_SEAT);
						MJMessageHelper.sendPassToServer("hu");
                    }, 0.1f));
					yield return StartCoroutine(this.doActionFunc(delegate(){
						Messenger.Broadcast("back_button_pressed_1",true);
					},3.0f));
                }
            }
		}
	}

    private IEnumerator WaitSecond(float time) {
        yield return new WaitForSeconds(time);
    }

    /// <summary>
    /// Waits for the end of the frame, then the given seconds, then runs the action; runTime waits
    /// on it, so its steps stay in order.
    /// </summary>
    private IEnumerator doActionFunc(Action action, float time = 0.1f) {
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(time);
        action();
    }


	void updateTimeCounter(){
		setWords(timeNum,string.Empty+curTime);
	}

	void hideTimeCounter(){
		timeTotal.SetActive(false);
	}

	IEnumerator timeCounter(){
		// curTime drops before the wait; starting from 6, it becomes 5, then after one second
		// equals limitTime, so the panel shows "5" with a tick, and the count ends at "0".
		curTime--;
		yield return new WaitForSeconds(1f);
		// At exactly limitTime the countdown panel replaces the room panel; after that, each
		// second plays a sound and updates the number.
		if(curTime == limitTime){
			//show
			timeTotal.SetActive(true);
			roomTotal.SetActive(false);
		}
		if(curTime <= limitTime){
			Utilities.playSoundEffect("倒计时 1秒");
			updateTimeCounter();
		}
	}
}
