// The game table view: turns the game's table events into the two players' tile animations
// and sends the player's choices (discard, chi/peng/gang, ting, hu, double, pass) back to the game server.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TableView : MonoBehaviour
{
	public GameObject selfPlayer;
	public GameObject otherPlayer;

	private PlayerInfo self;
	private PlayerInfo other;

	void Awake()
	{
		self = selfPlayer.GetComponent<PlayerInfo>();
		other = otherPlayer.GetComponent<PlayerInfo>();

		Messenger.AddListener("clean_table_view", cleanTable);
		Messenger.AddListener<int, ArrayList>("show_zhuang_icon_2", dealTiles);
		Messenger.AddListener<ArrayList, int>("repick_init_flower_result_2", repickFlowers);
		Messenger.AddListener<int, ArrayList, string>("pick_tile_res_3", pickTile);
		Messenger.AddListener<int, int, string>("on_discard_tile_req_3", otherDiscard);
		Messenger.AddListener<int, string>("ext_check_action_2", extAction);
		Messenger.AddListener<int, string>("enemy_action_result_2", enemyAction);
		Messenger.AddListener<int, string>("self_action_result_2", selfAction);
		Messenger.AddListener("huang_zhuang", drawGame);
		Messenger.AddListener<GameObject, int, string>("discard_tile_req_3", discardTile);
		Messenger.AddListener<int, GameObject>("do_action_request_2", doAction);
		Messenger.AddListener<int, int>("self_ting_action_2", selfTing);
		Messenger.AddListener<ReConnData, ReConnData>("reset_table_state_2", resumeHand);
		Messenger.AddListener<int, GameObject>("do_ui_choose_request_2", chooseClaim);
	}

	GameModel model()
	{
		return Singleton.getInstance("GameModel") as GameModel;
	}

	PlayerInfo player(int seat)
	{
		// Every seat other than SELF_SEAT maps to the robot.
		return seat == GameModel.SELF_SEAT ? self : other;
	}

	// the animations that follow end with PlayerInfo.pauseFinsh, which lets the next message through
	void pause()
	{
		MessageDispatcher.Instance().startMove();
	}

	// the player's claim: a move, and a hold on the messages until its tiles are laid in the player's melds; the count alone
	// does not hold it, as a claim TileChooseView makes is not counted and a continueMsg that ends a pause takes a move off
	void claim()
	{
		pause();
		// The count is taken before the meld is laid. With 6 tiles laid, the hold ends once 7 or
		// more are.
		int laid = meldTiles();
		MessageDispatcher.Instance().holdClaim(() => meldTiles() > laid);
	}

	int meldTiles()
	{
		int tiles = 0;
		foreach (GameObject meld in self.tableMeldTile) {
			tiles += meld.transform.childCount;
		}
		return tiles;
	}

	// a chi or kong chosen among several groups (TileChooseView makes it)
	void chooseClaim(int seat, GameObject btn)
	{
		// Only buttons from the choice row count as a claim.
		if (GetComponent<TileChooseView>().uiChoose.Contains(btn)) {
			claim();
		}
	}

	void cleanTable()
	{
		foreach (PlayerInfo p in new PlayerInfo[] { self, other }) {
			// Coroutines are stopped first so no running animation touches tiles after their melds
			// are destroyed.
			p.StopAllCoroutines();
			foreach (GameObject meld in p.tableMeldTile) {
				Destroy(meld);
			}
			p.resetPosition();
		}
		Messenger.Broadcast("clear_action_btn");
		Messenger.Broadcast("clear_ui_choose_btn");
		Messenger.Broadcast("hide_ting_info");
	}

	// the deal: the player's tiles face down in a row, the robot's backs, then both turn them up in fours
	void dealTiles(int dealerSeat, ArrayList tileIDs)
	{
		// Server game messages are accepted again from the deal on.
		MiscData.Instance().refuseServerGameMsg = false;
		pause();
		ArrayList backs = new ArrayList();
		// The robot gets 14 backs when seat 1 deals and 13 otherwise, since i runs from 0 or 1 up
		// to 13.
		for (int i = dealerSeat == 1 ? 0 : 1; i < 14; i++) {
			backs.Add(-1);
		}
		createHand(self, tileIDs);
		createHand(other, backs);
		self.runInitTile();
		other.runInitTile(false);
		Messenger.Broadcast("init_tile_result_2", dealerSeat, tileIDs);
	}

	// a hand resumed after a reconnect: both seats laid out as the server keeps them; the player's keys
	// start as after a deal, on the last tile when it is the player's turn to discard
	void resumeHand(ReConnData mine, ReConnData enemy)
	{
		GameModel gm = model();
		ReConnData[] seats = { mine, enemy };
		for (int seat = 0; seat < 2; seat++) {
			ArrayList thrown = new ArrayList();
			foreach (int face in seats[seat].tableTile) {
				// Negative faces are not discards and are dropped.
				if (face >= 0) {
					thrown.Add(face);
				}
			}
			player(seat).reConnHands(seats[seat].hands);
			player(seat).reConnFlower(seats[seat].flower);
			player(seat).reConnTableTile(thrown);
			player(seat).reConnMeld(seats[seat].meld);
			if (thrown.Count > 0) {
				// The last discard is taken as the last object in m_totalContainer once both seats
				// are laid.
				gm.m_lastDiscardTile = gm.m_totalContainer[gm.m_totalContainer.Count - 1] as GameObject;
			}
		}
		AppGameData data = AppGameData.getInstance();
		gm.m_isZhuang = data.DealerSeat == data.mySeat;
		gm.m_selfTing = data.Player[0].Ting;
		gm.m_otherTing = data.Player[1].Ting;
		self.tingObj.SetActive(gm.m_selfTing);
		other.tingObj.SetActive(gm.m_otherTing);
		MiscData.Instance().refuseServerGameMsg = false;
		Messenger.Broadcast("init_tile_result_2", gm.m_isZhuang ? 0 : 1, mine.hands);
		// A count of 2 mod 3 means the player must discard. For example 14 or 11 tiles, against 13
		// or 10 while waiting.
		if (mine.hands.Count % 3 == 2) {
			gm.m_threadState = ThreadState.pick;
			gm.m_curPickTile = gm.getHands(GameModel.SELF_SEAT)[mine.hands.Count - 1] as GameObject;
			Messenger.Broadcast("unlock_tile_touch");
			Messenger.Broadcast("notify_select_last_tile");
		} else {
			gm.m_threadState = ThreadState.discard;
			Messenger.Broadcast("lock_tile_touch");
		}
	}

	void createHand(PlayerInfo p, ArrayList ids)
	{
		Vector3 first = p.firstObject.transform.localPosition;
		for (int i = 0; i < ids.Count; i++) {
			// Tile i sits i tileOffsets to the right of firstObject.
			model().createTile(first + Vector3.right * p.tileOffset * i, (int)ids[i], p.seat);
		}
	}

	// dealt flowers go out and are replaced: the player's by the tiles given, the robot's (the flowers given) by backs
	void repickFlowers(ArrayList tileIDs, int seat)
	{
		ArrayList flowers = new ArrayList();
		ArrayList targets = new ArrayList();
		foreach (GameObject tile in model().getHands(seat)) {
			// The scan stops once every given id has a tile.
			if (flowers.Count == tileIDs.Count) {
				break;
			}
			// For the robot the first N tiles are taken whatever their face, and are turned to the
			// flower faces given.
			if (seat == 1) {
				Global.changeFace(tile, (int)tileIDs[flowers.Count]);
				targets.Add(-1);
			} else if (tile.GetComponent<TileObj>().tileFace >= 16) {
				targets.Add(tileIDs[flowers.Count]);
			} else {
				continue;
			}
			flowers.Add(tile);
		}
		pause();
		player(seat).initRepickFlower(flowers, targets);
	}

	void pickTile(int seat, ArrayList tileIDs, string message)
	{
		Messenger.Broadcast("table_left_tiles_2", seat, tileIDs.Count);
		pause();
		// More than one id means flowers were drawn along with their replacements.
		if (tileIDs.Count > 1) {
			player(seat).pickFlowers(tileIDs, message);
		} else {
			player(seat).pickTile((int)tileIDs[0], message);
		}
	}

	// the robot discards the tile it drew, else one from its hand, turned to the face the server names
	void otherDiscard(int seat, int tileID, string message)
	{
		GameModel gm = model();
		ArrayList hands = gm.getHands(seat);
		// Without its drawn tile in hand, the robot throws the middle one: with 13 tiles, index 6.
		GameObject tile = hands.Contains(gm.m_curPickTile) ? gm.m_curPickTile : hands[hands.Count / 2] as GameObject;
		Global.changeFace(tile, tileID);
		pause();
		player(seat).throwTile(tile, message);
	}

	void extAction(int seat, string message)
	{
		self.extAction(seat, message);
	}

	static IDictionary firstAction(string message, out ArrayList tileIDs)
	{
		IDictionary dict = MiniJSON.Json.Deserialize(message) as Dictionary<string, object>;
		// Only the first action is read. tileIDs is empty when the action has none.
		IDictionary action = (dict["actions"] as List<object>)[0] as Dictionary<string, object>;
		tileIDs = new ArrayList();
		if (action.Contains("tileIDs")) {
			tileIDs.AddRange(MJMessageHelper.parseIntList(action["tileIDs"] as List<object>));
		}
		return action;
	}

	void enemyAction(int seat, string message)
	{
		ArrayList ids;
		string type = firstAction(message, out ids)["type"].ToString();
		GameModel gm = model();
		pause();
		switch (type) {
		case "chi":
			// The claimed discard's face is removed so only the robot's own tiles are melded.
			ids.Remove(gm.m_lastDiscardTile.GetComponent<TileObj>().tileFace);
			other.makeGroup3(type, ids);
			break;
		case "peng":
			// One id is dropped, leaving the two faces from the hand, as the player's peng passes.
			ids.RemoveAt(0);
			other.makeGroup3(type, ids);
			break;
		case "gang":
			other.makeGroup4(type, ids);
			break;
		case "ting":
			gm.m_otherTing = true;
			other.tingAction(null);
			break;
		case "double":
			other.otherDouble();
			Messenger.Broadcast("other_double_dlg_1", (int)ids[1]);
			break;
		case "hu":
			ArrayList hands = gm.getHands(seat);
			// Only as many tiles are turned up as there are both tiles and ids.
			for (int i = 0; i < hands.Count && i < ids.Count; i++) {
				Global.changeFace(hands[i] as GameObject, (int)ids[i]);
			}
			Messenger.Broadcast("lock_tile_touch");
			Messenger.Broadcast("show_win_dlg_1", seat);
			other.finishGame();
			break;
		default:
			// An unknown type starts no animation, so the messages are released here instead.
			MessageDispatcher.Instance().continueMsg();
			break;
		}
	}

	void selfAction(int seat, string message)
	{
		ArrayList ids;
		string type = firstAction(message, out ids)["type"].ToString();
		// Only a double is animated. Other types are ignored without a pause.
		if (type == "double") {
			pause();
			self.doubleAction((int)ids[1], (int)ids[0]);
			Messenger.Broadcast("double_game_3", seat, (int)ids[1], (int)ids[0]);
		}
	}

	void drawGame()
	{
		Messenger.Broadcast("lock_tile_touch");
		HandResult result = new HandResult();
		// An empty fan list for a drawn hand.
		result.fanList = new List<FanItem>();
		Messenger.Broadcast<HandResult>("show_hand_end_dlg", result);
	}

	void discardTile(GameObject tile, int seat, string message)
	{
		// A request for a tile no longer in that seat's hand does nothing, so a repeat is
		// harmless.
		if (tile != null && model().getHands(seat).Contains(tile)) {
			player(seat).throwTile(tile, message);
		}
	}

	// the player discards with a ting: the server gets the ting (it discards the tile too); the tiles drawn after it
	// go by auto play
	void selfTing(int face, int seat)
	{
		GameModel gm = model();
		Global.autoPlay(true, GameModel.SELF_SEAT);
		foreach (LocalGameAgent.CallData data in gm.m_tingInfo) {
			// If several entries match, the last one wins.
			if (data.tileId == face) {
				gm.m_huData = data;
			}
		}
		gm.m_selfTing = true;
		self.tingObj.SetActive(true);
		ArrayList ids = new ArrayList();
		ids.Add(face);
		MJMessageHelper.sendActionToServer("ting", ids);
	}

	void doAction(int seat, GameObject actionObj)
	{
		ActionInfo info = actionObj.GetComponent<ActionInfo>();
		GameModel gm = model();
		ArrayList ext = info.extInfo;
		switch (info.actionType) {
		case "qi":
			if (gm.m_threadState == ThreadState.preTingSelect) {
				Global.lightAllHands();
				gm.m_threadState = ThreadState.pick;
			}
			// On the discard state a pass is sent. Otherwise the player keeps the turn with the
			// last tile selected.
			if (gm.m_threadState == ThreadState.discard) {
				Global.judgeSendPass();
			} else {
				Messenger.Broadcast("unlock_tile_touch");
				Messenger.Broadcast("notify_select_last_tile");
			}
			self.qiAction();
			break;
		case "chi":
		case "gang":
			// With more than one group the player chooses first, and the claim comes later through
			// chooseClaim.
			if (ext.Count > 1) {
				if (info.actionType == "gang") {
					Messenger.Broadcast<bool>("multi_gang_select_lock", true);
				}
				Messenger.Broadcast<ArrayList, GameObject, string>("add_ui_choose_3", ext, info.thrownTile, info.actionType);
				break;
			}
			// Copied so removing a face leaves ext unchanged.
			ArrayList tiles = new ArrayList(ext[0] as ArrayList);
			claim();
			Global.lightAllHands();
			if (info.actionType == "chi") {
				tiles.Remove(gm.m_lastDiscardTile.GetComponent<TileObj>().tileFace);
				self.makeGroup3("chi", tiles);
			} else {
				Messenger.Broadcast("lock_tile_touch");
				self.makeGroup4("gang", tiles);
			}
			// For a chi the server gets the two faces left after the discard's face is removed.
			MJMessageHelper.sendActionToServer(info.actionType, tiles);
			break;
		case "peng":
			// A peng is the discard's face twice.
			int face = gm.m_lastDiscardTile.GetComponent<TileObj>().tileFace;
			ArrayList pair = new ArrayList();
			pair.Add(face);
			pair.Add(face);
			claim();
			self.makeGroup3("peng", pair);
			MJMessageHelper.sendActionToServer("peng", pair);
			break;
		case "ting":
			gm.m_threadState = ThreadState.tingSelect;
			Messenger.Broadcast("lock_tile_touch");
			Messenger.Broadcast<ArrayList>("ting_button_clicked_1", ext);
			break;
		case "hu":
			Messenger.Broadcast("finish_game_1", GameModel.SELF_SEAT);
			Messenger.Broadcast("show_win_dlg_1", GameModel.SELF_SEAT);
			MJMessageHelper.sendPassToServer("hu");
			self.finishGame();
			break;
		case "double":
			// The state from before the double offer is restored.
			gm.m_threadState = gm.lastStateBeforeDouble;
			MJMessageHelper.sendPassToServer("double");
			break;
		}
	}
}
