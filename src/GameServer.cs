// The game's server side as the table sees it: offline it is LocalGame (the robot), online the game server over a Connection.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DALROVAN.Network;
using mj;

public class GameServer
{
	static GameServer _instance;
	/// <summary>
	/// Starts true, so until startGame(false) runs, table messages go to LocalGame.
	/// </summary>
	bool isOffLine = true;
	Connection connection;
	DeliverData deliver;
	volatile int linkState;	// set on socket threads: 1 connected, 2 broken, 3 not reached; handled in tickUpdate
	bool pendingInit;	// a table asked for before the connection was up

	public static GameServer Instance()
	{
		if (_instance == null) {
			_instance = new GameServer();
		}
		return _instance;
	}

	/// <summary>
	/// Offline, this only records the mode. Online, it drops any earlier connection, registers the
	/// ping, heartbeat and retry listeners, and connects to the first entry of the server list. The
	/// connect result arrives on a socket thread and is only stored in linkState for tickUpdate.
	/// </summary>
	public void startGame(bool isOffLine)
	{
		this.isOffLine = isOffLine;
		if (isOffLine) {
			return;
		}
		close();
		// These send nothing until a deliver exists, because send checks for it.
		Messenger.AddListener("trigger_match_ping", () => send((int)GameMsgId.MSGID_REQ_PING, null));
		Messenger.AddListener("trigger_match_timer", () => send((int)GameMsgId.MSGID_HEARTBEAT, null));
		Messenger.AddListener("init_play_retry", () => initGame(false));
		IDictionary server = (AppGameData.getInstance().serverList as List<object>)[0] as IDictionary;
		Connection c = new Connection(server["host"].ToString(), Int32.Parse(server["port"].ToString()));
		connection = c;
		// Both callbacks compare against the connection they were created for. A late callback
		// from a closed connection therefore leaves linkState alone.
		c.connectBroken += (sender, e) => { if (connection == c) linkState = 2; };
		c.connect((ok) => { if (connection == c) linkState = ok ? 1 : 3; });
	}

	/// <summary>
	/// Clears the field before disposing, so callbacks from the old connection no longer match. It
	/// also drops the verified session.
	/// </summary>
	void close()
	{
		if (connection != null) {
			Connection c = connection;
			connection = null;
			if (deliver != null) {
				deliver.Dispose();
			}
			deliver = null;
			c.Dispose();
		}
		linkState = 0;
		pendingInit = false;
		DALROVAN.Game.Game.current = null;
	}

	bool send(int messageType, object data)
	{
		// Returns false while there is no deliver, otherwise the result of sendRequest.
		return deliver != null && deliver.sendRequest(messageType, data);
	}

	public void initGame(bool isOffLine)
	{
		this.isOffLine = isOffLine;
		if (!isOffLine) {
			GameController gc = Singleton.getInstance("GameController") as GameController;
			// Without a deliver, send drops this request; pendingInit makes tickUpdate send it
			// again once connected. A null instanceId is sent as an empty room id.
			pendingInit = deliver == null;
			send((int)GameMsgId.MSGID_REQ_INIT_PLAY, new ReqInitPlay { roomId = gc.instanceId ?? "" });
			return;
		}
		LocalGame.main.startGame();
	}

	// client -> server
	public void pushServerMessage(MessageBase mb)
	{
		if (!isOffLine) {
			// A message the helper cannot convert (null) is not sent.
			ReqPlayAction req = MJMessageHelper.MessageBase2ReqPlayAction(mb);
			if (req != null) {
				send((int)GameMsgId.MSGID_REQ_PLAY_ACTION, req);
			}
			return;
		}
		LocalGame.main.onMsg(mb);
	}

	// server -> client
	public void pushMessage(MessageBase mb)
	{
		MessageDispatcher.Instance().pushMessage(mb);
	}

	public void tickUpdate()
	{
		// Runs on the main thread. Resetting state 1 to 0 makes the fork, the verify and any
		// pending init happen once per connection.
		if (linkState == 1 && connection != null) {
			linkState = 0;
			deliver = connection.fork();
			deliver.dataArrived += onData;
			// Verify goes out on the new deliver before any pending init request.
			send((int)GameMsgId.MSGID_REQ_VERIFY, new ReqVerify { uid = MiscData.Instance().getUid(), skey = MiscData.Instance().getSessionKey() });
			if (pendingInit) {
				initGame(false);
			}
		} else if (linkState == 3) {
			Debug.Log("game server not reached");
			// An unreached server closes quietly. A lost link below also posts a "connectbroken"
			// message to the table through the dispatcher.
			close();
		} else if (linkState == 2) {
			Debug.Log("game server connection lost");
			close();
			MessageBase mb = new MessageBase();
			mb._messageName = "Game.Message.connectbroken";
			mb._messageValue = "";
			pushMessage(mb);
		}
	}

	/// <summary>
	/// Each payload is an mj.Message whose body is read as T. A missing body is read as an empty
	/// array.
	/// </summary>
	static T read<T>(byte[] body) where T : class
	{
		mj.Message message = NetworkHelper.readMessage<mj.Message>(body);
		return NetworkHelper.readMessage<T>(message.body ?? new byte[0]);
	}

	void onData(object sender, DataArrivedEventArgs e)
	{
		switch ((GameMsgId)e.messageType) {
		case GameMsgId.MSGID_RES_VERIFY:
			// Only a successful verify creates the session with a Match bound to this deliver; a
			// failed one leaves Game.current null.
			if (read<ResVerify>(e.message).ret == (int)GameRetCode.SUCCESS) {
				DALROVAN.Game.Game.current = new DALROVAN.Game.Game { activeMatch = new DALROVAN.Game.Match(deliver) };
			}
			break;
		case GameMsgId.MSGID_SSE_TABLE_INFO:
			SseTableInfo table = read<SseTableInfo>(e.message);
			AppGameData.getInstance()._instId = table.instId;
			GameController gc = Singleton.getInstance("GameController") as GameController;
			if (gc.curState == GameCtrlState.BackPlay) {	// back to a hand after a restart
				gc.curState = GameCtrlState.VsPlayer;
				gc.instanceId = table.roomId;
				gc.roomData = MiscData.Instance().getRoomData(table.roomId);
				gc.matchType = 0;
				Messenger.Broadcast("table_info_init");
			}
			string uid = MiscData.Instance().getUid();
			// Seats follow the order of table.players. If the own uid is at index 1, mySeat is 1
			// and anotherSeat is (1 + 1) % 2 = 0.
			for (int i = 0; i < table.players.Count; i++) {
				if (table.players[i].userId == uid) {
					AppGameData.getInstance().mySeat = i;
					AppGameData.getInstance().anotherSeat = (i + 1) % 2;
					MiscData.Instance().ChipsOnTable = table.players[i].chips;
					Messenger.Broadcast("update_my_money_on_table");
				} else {
					MiscData.Instance().enemyChipsOnTable = table.players[i].chips;
					Messenger.Broadcast<string, int>("server_notify_enemy_table_info_2", table.players[i].userId, table.players[i].chips);
				}
			}
			break;
		case GameMsgId.MSGID_RES_INIT_PLAY:
			ResInitPlay init = read<ResInitPlay>(e.message);
			if (init.ret == (int)GameRetCode.ERR_NO_CHIPS) {	// entry refused: told on the notice bar, back to the lobby
				Messenger.Broadcast<string, float>("show_prompt", Strings.getString(StringEnum.NO_CHIPS), 5f);
				Messenger.Broadcast<bool>("back_button_pressed_1", true);
			}
			// A successful reply with data means a hand is already running: the table is restored
			// from it and the state set to GAMING. Empty data changes nothing here.
			if (init.ret == (int)GameRetCode.SUCCESS && init.data != "") {
				MJMessageHelper.onActionDisconnectGoBack(MiniJSON.Json.Deserialize(init.data) as IDictionary);
				AppGameData.getInstance()._gameState = GAME_STATE.GAMING;
			}
			break;
		case GameMsgId.MSGID_RES_PLAY_ACTION:
			ResPlayAction res = read<ResPlayAction>(e.message);
			// Only a reply that carries tiles is handled as the answer to our grab.
			if (res.data != "") {
				onOwnGrab(MJMessageHelper.parseIntList(MiniJSON.Json.Deserialize(res.data) as List<object>));
			}
			break;
		case GameMsgId.MSGID_SSE_GAME_EVENT:
			MJMessageHelper.SseGameEvent2ClientJson(read<SseGameEvent>(e.message));
			break;
		case GameMsgId.MSGID_SSE_MATCH_INFO:
			Messenger.Broadcast<SseMatchInfo>("match_info_update", read<SseMatchInfo>(e.message));
			break;
		case GameMsgId.MSGID_SSE_MATCH_RESULT:
			Messenger.Broadcast<SseMatchResult>("match_result_update", read<SseMatchResult>(e.message));
			break;
		case GameMsgId.MSGID_SSE_STATUS_UPDATE:
			Messenger.Broadcast<string>("server_notify_status_update", read<SseNotify>(e.message).data);
			break;
		case GameMsgId.MSGID_SSE_BCAST:
			Messenger.Broadcast<string>("server_notify_trigger", read<SseNotify>(e.message).data);
			break;
		case GameMsgId.MSGID_RES_PING:
			MiscData.Instance().GotResPing();
			break;
		}
	}

	// the server's answer to our grab: the drawn flowers, then the tile kept (as LocalGame's actionGrab for seat 0)
	void onOwnGrab(List<int> tiles)
	{
		AppGameData data = AppGameData.getInstance();
		// Each drawn tile leaves the wall and counts as seen. Flowers (faces 16 and up) are also
		// kept by seat 0 and laid through the rules library.
		foreach (int tile in tiles) {
			data.NoDealCount--;
			data.NoDealTileIndexs[tile]--;
			if (tile >= 16) {
				data.Player[LocalGame.PLAYER_SEAT].FlowerTiles.Add(tile);
				data.layFlower(tile);
			}
		}
		// The last tile is the one kept. For [17, 3], flower 17 is laid and 3 goes into the hand.
		// The list must not be empty.
		int kept = tiles[tiles.Count - 1];
		// As in startGame, seat 0 becomes the last actor, so a win on this tile counts as a
		// self-draw.
		data.LastActionSeat = LocalGame.PLAYER_SEAT;
		data._currentSeat = LocalGame.PLAYER_SEAT;
		LocalGameAgent.main.addPai(LocalGame.PLAYER_SEAT, kept);
		// The whole list, flowers included, is passed on as seat 0's GRAB action.
		MJMessageHelper.sendAction(LocalGame.PLAYER_SEAT, LocalGameAgent.GRAB, new ArrayList(tiles));
	}
}
