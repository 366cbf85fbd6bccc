//Mono belong to game proxy

using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DALROVAN.Game;

public class GameProxy : MonoBehaviour
{
	/// <summary>
	/// These are static, so the dispatcher and local agent objects are created once even if several
	/// GameProxy instances wake.
	/// </summary>
	static LocalGameAgent st_gameagent;
	static Dispatcher st_dispatcher = null;

    public enum ProxyState { Single,NetServer}
	public ProxyState pState = ProxyState.Single;
	ConfigForDebug fakeData;
    bool bAwake;    //是否初始化

	// Use this for initialization
	void Awake ()
	{ 
		fakeData = Singleton.getInstance ("ConfigForDebug") as ConfigForDebug;
		
		
		// The null check on the dispatcher alone guards both objects, so the agent is only ever
		// created together with it.
		if (st_dispatcher == null) {
			Debug.Log("will instantiate main dispatcher");
			st_dispatcher = new GameObject ("Dispatcher").AddComponent<Dispatcher> ();
			st_gameagent = new GameObject ("LocalGameAgent").AddComponent<LocalGameAgent> ();
		}
		
		registerMessageDispatcher ();
	}

    // Update is called once per frame
    void Update()
    {
		// Each frame ticks the message dispatcher before the game server; the listeners registered
		// below are called through that dispatcher.
		MessageDispatcher.Instance ().OnTick ();
		GameServer.Instance().tickUpdate();
    }

	void registerMessageDispatcher ()
	{
		// Each listener turns a server message into a Messenger broadcast; most parse a JSON
		// string payload first.
		MessageDispatcher.Instance ().RegistEventListener ("Game.Message.initcard", onInitialCards);
		MessageDispatcher.Instance ().RegistEventListener ("Game.Message.repickcard", onRepickCards);
		MessageDispatcher.Instance ().RegistEventListener ("Game.Message.nextactionc",onNextActionC);
        MessageDispatcher.Instance().RegistEventListener("Game.Message.reconnect", onReconnAction);
        //麻将网络消息
		MessageDispatcher.Instance ().RegistEventListener ("Game.Message.grab", onGrab);
        MessageDispatcher.Instance().RegistEventListener("Game.Message.onthrow", onThrow);
        MessageDispatcher.Instance().RegistEventListener("Game.Message.checkAction", onExtAction);
        MessageDispatcher.Instance().RegistEventListener("Game.Message.huangzhuang", onHuangZhuang);
        MessageDispatcher.Instance().RegistEventListener("Game.Message.connectbroken", onConnectBroken);
	}

    void onReconnAction(MessageBase mb)
    {
        ReconnectMsg reconnMsg = (ReconnectMsg)mb._messageValue;
    }

    void onConnectBroken(MessageBase mb)
    {
        Debug.Log("received on connect broken, will be forward to Messenger!!!");
        Messenger.Broadcast("trigger_reload");
    }

    void onHuangZhuang(MessageBase mb)
    {
        Messenger.Broadcast("huang_zhuang");
    }

    void onExtAction(MessageBase mb)
    {
        Debug.Log(mb._messageName + "Value:" + mb._messageValue);
        // The raw JSON string is also passed on, so listeners can read fields beyond the seat.
        IDictionary mbDatas = MiniJSON.Json.Deserialize(mb._messageValue as string) as Dictionary<string, object>;
        int seat = MJMessageHelper.parseInt32(mbDatas, "seat");
        Messenger.Broadcast("ext_check_action_2", seat, mb._messageValue as string);
    }

    void onNextActionC(MessageBase mb)
    {
        Debug.Log("onNextActionC : " + mb._messageValue);
        IDictionary mbDatas = MiniJSON.Json.Deserialize(mb._messageValue as string) as Dictionary<string, object>;
        // If the payload does not deserialize to an object with a seat key, nothing is broadcast.
        if (mbDatas != null && mbDatas.Contains("seat"))
        {
            // Seat 1 is treated as the opponent; every other seat value counts as self and is
            // passed on as GameModel.SELF_SEAT, not as the parsed number.
            if (Int32.Parse(mbDatas["seat"].ToString()) == 1)
            {
                Debug.Log(mb._messageName + "Value:" + mb._messageValue);
                // deal other
                Messenger.Broadcast("enemy_action_result_2", 1, mb._messageValue as string);
            }
            else
            {
                Debug.Log(mb._messageName + "Value:" + mb._messageValue);
                // deal self
                Messenger.Broadcast("self_action_result_2", GameModel.SELF_SEAT, mb._messageValue as string);
            }
        }
    }

    void onRepickCards (MessageBase mb)
	{
		Debug.Log (mb._messageName + "Value:" + mb._messageValue);
		//handle tile ids
		IDictionary mbDatas = MiniJSON.Json.Deserialize (mb._messageValue as string) as Dictionary<string,object>;
		List<int> ids = MJMessageHelper.parseIntList (mbDatas ["tileIDs"] as List<System.Object>);
		ArrayList tileIDs = new ArrayList (ids.ToArray ());
		int seat = MJMessageHelper.parseInt32 (mbDatas,"seat");
		// Tile touch is locked before the repick result goes out, so the result is handled with
		// input blocked.
		Messenger.Broadcast ("lock_tile_touch");
		
		Messenger.Broadcast ("repick_init_flower_result_2", tileIDs, seat);
	}

    void onGrab(MessageBase mb) {
		Debug.Log(mb._messageName + "Value:" + mb._messageValue);
		IDictionary dict = MiniJSON.Json.Deserialize(mb._messageValue as string) as Dictionary<string, object>;
		List<int> ids = MJMessageHelper.parseIntList(dict["tileIDs"] as List<System.Object>);
		ArrayList tileIDs = new ArrayList(ids.ToArray()); // pick tile id(1)
		int seat = MJMessageHelper.parseInt32(dict, "seat");

		GameModel gameModel = Singleton.getInstance("GameModel") as GameModel;
        // The model's pick seat is updated before the broadcast, so pick_tile_res_3 listeners see
        // the new seat.
        gameModel.m_curPickSeat = seat;
        Debug.Log("seat change to " + seat + " .sendmsg");
        Messenger.Broadcast("pick_tile_res_3", seat, tileIDs, mb._messageValue as string);
	}

    IEnumerator WaitSecond(float time) {
        yield return new WaitForSeconds(time);
    }

	void onThrow (MessageBase mb)
	{
		Debug.Log (mb._messageName + "Value:" + mb._messageValue);
		IDictionary dict = MiniJSON.Json.Deserialize (mb._messageValue as string) as Dictionary<string,object>;
		int tileID = MJMessageHelper.parseInt32 (dict, "tileID");
		int seat = MJMessageHelper.parseInt32 (dict, "seat");
		    // tileID and seat are read out for the listeners, and the raw JSON goes along as the
		    // third argument.
		    Messenger.Broadcast ("on_discard_tile_req_3", seat, tileID, mb._messageValue as string);
	}

	void onInitialCards (MessageBase mb)
	{
		Debug.Log (mb._messageName);
		Debug.Log (mb._messageValue);
		IDictionary dict = MiniJSON.Json.Deserialize (mb._messageValue as string) as Dictionary<string,object>;
		List<int> ids = MJMessageHelper.parseIntList (dict ["tileIDs"] as List<System.Object>);
		ArrayList tileIDs = new ArrayList (ids.ToArray ());

		GameModel gameModel = Singleton.getInstance ("GameModel") as GameModel;
		// If the dealer key is absent, neither the model flag nor the icon changes.
		string zhuang = "dealer";
		if (dict.Contains(zhuang)) {
			// The value is compared as text; a boolean true gives "True" through ToString, so a
			// JSON true passes this test.
			if(dict[zhuang].ToString() == "True") {
				gameModel.m_isZhuang = true;
				Messenger.Broadcast("show_zhuang_icon_2", GameModel.SELF_SEAT, tileIDs);
			} else {
				gameModel.m_isZhuang = false;
				// For a non-dealer the icon goes to seat 1, the opponent; the tile ids are passed
				// in both cases.
				Messenger.Broadcast("show_zhuang_icon_2", 1, tileIDs);
			}
		}
	}

	public  void Reinit ()
	{
        GameModel gameModel = Singleton.getInstance("GameModel") as GameModel;
        gameModel.clearData();
        AppGameData.getInstance().reset();

		// Any exception from readyPlay, including a missing current game or match, is swallowed;
		// the model and data are cleared first in any case.
		try {
			DALROVAN.Game.Game.current.activeMatch.readyPlay();
		} catch {
		}
	}

	public  void quitPlay ()
	{
        GameModel gameModel = Singleton.getInstance("GameModel") as GameModel;
        gameModel.clearData();
        AppGameData.getInstance().reset();

		try {
			DALROVAN.Game.Game.current.activeMatch.quitPlay();
		} catch {
		}
	}

	/// <summary>
	/// Inits the handsTile,game table is the core of logic
	/// </summary>
	public void initHandsTile (int seat, bool isOffLine)
	{
        GameModel gameModel = Singleton.getInstance("GameModel") as GameModel;
        gameModel.clearData();
		// clearData runs just before this check, so this return fires only if clearing still left
		// tiles in the seat.
		if (gameModel.haveTileOfSeat(seat))
		{
			Debug.LogError("Not clear hands in seat"+seat);
			return;
		}
		Debug.Log("Call Init Game");
		// The table view is cleaned before the game server is told to start a round.
		Messenger.Broadcast ("clean_table_view");
		
        //notify game server, to fire a new round game
		GameServer.Instance().initGame(isOffLine);

        bAwake = true;
	}
}
