/*
 * Translates between JSON game events and MessageBase messages for a two-seat tile game, and keeps
 * the local game model in step with them. Inbound events enter through SseGameEvent2ClientJson, or
 * through onActionDisconnectGoBack after a reconnect; they update AppGameData and
 * LocalGameAgent.main, then emit client messages through SendMessage or sendAction, both of which
 * call GameServer.pushMessage. combineRelationAction is the shared rule check: it asks
 * LocalGameAgent which of hu, double, ting, gang, chi and peng the local seat may take, and
 * appends each option to a list that becomes an action menu. In the other direction,
 * MessageBase2ReqPlayAction applies the local player's chosen action to the model and wraps it as
 * a ReqPlayAction, while sendPassToServer and sendActionToServer push requests through
 * GameServer.pushServerMessage. Two seat schemes meet here: mySeat and anotherSeat index the event
 * data, while GameModel.SELF_SEAT and the literal 1 index AppGameData.Player.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using MiniJSON;
using mj;

/// <summary>
/// Holds no fields of its own. All state it reads or writes lives in the AppGameData instance,
/// LocalGameAgent.main, the GameController from Singleton, and MiscData.
/// </summary>
public class MJMessageHelper{

    //  user clicked a button , prepared for send a message to server  
    public static void sendPassToServer(string actionType)
    {
        // Builds the JSON {"type":"nextactionc","actions":[{"type":actionType}]}, so the action
        // carries no tiles. It is pushed with pushServerMessage, not the pushMessage used by
        // SendMessage.
        MessageBase messageBase = new MessageBase();
        messageBase._messageName = "Game.Message.nextactionc";
        System.Collections.Generic.Dictionary<string,object> value = new System.Collections.Generic.Dictionary<string, object>();
        value.Add("type","nextactionc");
        
        System.Collections.Generic.Dictionary<string,object> action = new System.Collections.Generic.Dictionary<string, object>();
       
        action.Add("type",actionType);

        System.Collections.Generic.List<object> actions = new System.Collections.Generic.List<object>();
        // The payload always wraps exactly one action dictionary in the "actions" list, matching
        // the shape that MessageBase2ReqPlayAction reads back through listData[0].
        actions.Add(action);

        value.Add("actions",actions);
        messageBase._messageValue = Json.Serialize(value);

        Debug.Log ("mini json output(sendPassToServer) :"+messageBase._messageValue);

        //  send clientMsg to controller
        GameServer.Instance().pushServerMessage(messageBase);
    }

    //  user clicked a button , prepared for send a message to server
    public static void sendActionToServer(string actionType, ArrayList tileIDs)
    {
        // Same envelope as sendPassToServer, but the action also carries the chosen tiles, in one
        // of two key forms picked below.
        MessageBase messageBase = new MessageBase();
        messageBase._messageName = "Game.Message.nextactionc";
        System.Collections.Generic.Dictionary<string, object> value = new System.Collections.Generic.Dictionary<string, object>();
        value.Add("type", "nextactionc");

        System.Collections.Generic.Dictionary<string, object> action = new System.Collections.Generic.Dictionary<string, object>();

        action.Add("type", actionType);

        // One tile is sent as a scalar "tileID", unless the action is GANG. GANG, and any count
        // other than one, use a "tileIDs" list. Example: THROW with [12] gives "tileID":12; GANG
        // with [12] gives "tileIDs":[12]; GRAB with an empty ArrayList gives "tileIDs":[].
        if (tileIDs.Count == 1&&actionType!=LocalGameAgent.GANG) {
            action.Add("tileID",(int)tileIDs[0]);
        }else{
            List<int> listIntTiles = new List<int>();

            for (int i = 0; i < tileIDs.Count; i++) {
                // The (int) cast unboxes, so every element of tileIDs must be a boxed int. A boxed
                // long or other numeric type throws InvalidCastException here.
                listIntTiles.Add((int)tileIDs[i]);
            }
            action.Add("tileIDs", listIntTiles);
        }

        System.Collections.Generic.List<object> actions = new System.Collections.Generic.List<object>();
        actions.Add(action);

        value.Add("actions", actions);
        try{
            messageBase._messageValue = Json.Serialize(value);
        }catch(Exception e){
            Debug.Log ("Exception :mini json output(sendActionToServer) : "+e.StackTrace);
            Debug.Log ("Exception :mini json output(sendActionToServer) : "+e.Message);
        }

        Debug.Log("mini json output(sendActionToServer) : " + messageBase._messageValue);

        //  send clientMsg to controller

        GameServer.Instance().pushServerMessage(messageBase);
    }

    //  send a clientevent to controller for repick cards
    public static void sendRepick(string actionType,  ArrayList tileIDs, int seat)
    {
        // Sends a "Game.Message.repickcard" message through SendMessage. seat is written as given,
        // so callers pass GameModel.SELF_SEAT or 1 rather than a server seat.
        MessageBase msg = new MessageBase();
        msg._messageName = "Game.Message.repickcard";
        System.Collections.Generic.Dictionary<string, object> d = new System.Collections.Generic.Dictionary<string, object>();
        d.Add("type", actionType);
        d.Add("seat", seat);  // who send this request 
        List<int> tilesids = new List<int>();
        for (int i = 0; i < tileIDs.Count; i++)
        {
            // Unboxes each entry, which has the same boxed-int requirement as sendActionToServer.
            tilesids.Add((int)tileIDs[i]);
        }
        d.Add("tileIDs", tilesids);

        msg._messageValue = Json.Serialize(d);
        Debug.Log("mini json output(sendRepick) : " + msg._messageValue);
        // send a client msg to Controller
        SendMessage(msg);
    }

    public static MessageBase ResPlayAction2ClientJson(ResPlayAction rpa)
    {
        // Returns a message with only its name set. rpa is not read and _messageValue stays unset.
        MessageBase messageBase = new MessageBase();
        messageBase._messageName = "Game.Message.initcard";
        return messageBase;
    }

    public static List<int> parseIntList(List<object> objectList)
    {
        // Each element goes through ToString and Int32.Parse, so the boxed integers that MiniJSON
        // produces convert, while a fractional number throws FormatException. A null list throws
        // NullReferenceException when Count is read.
        List<int> intList = new List<int>();
        for (int i = 0; i < objectList.Count; i++)
        {
            intList.Add(Int32.Parse(objectList[i].ToString()));
        }
        return intList;
    }
    public static int parseInt32(IDictionary dic, string key)
    {
        try
        {
            // On a Dictionary seen through the non-generic IDictionary, a missing key yields null,
            // so a missing key surfaces as a NullReferenceException from ToString. Non-integer
            // text throws FormatException.
            return Int32.Parse(dic[key].ToString());
        }catch(Exception e) {
            Debug.Log(e.Message);
            Debug.Log(e.StackTrace);
            // A bare throw rethrows with the original stack trace after logging, so callers still
            // get the failure.
            throw;
        }
    }
    // received gameview sse event, deal tiles
    public static void SseGameEvent2InitCard(IDictionary sgeData)
    {
        // Clears the previous round's model before anything is recorded. The game stays in
        // LOCAL_INIT until the final line switches it to GAMING.
        AppGameData.getInstance().reset();
        AppGameData.getInstance()._gameState = GAME_STATE.LOCAL_INIT;
        GameController gameController = Singleton.getInstance("GameController") as GameController;
        if(gameController.matchType == (int)MATCH_TYPE.ThreeMatch)
        {
            Messenger.Broadcast("match_stage_init_card");
        }

        MessageBase initCardMsgBase = new MessageBase();
        // "value" is a list of per-seat dictionaries indexed by server seat, so mySeat and
        // anotherSeat must both be valid indexes into it.
        List<object> seatsData = sgeData["value"] as List<object>;
        Debug.Log("myseat : " + AppGameData.getInstance().mySeat.ToString());
        Debug.Log("seatDAta : " + Json.Serialize(seatsData));
        Dictionary<string, object> mySeatData = seatsData[AppGameData.getInstance().mySeat] as Dictionary<string, object>;
        Dictionary<string, object> anotherSeatData = seatsData[AppGameData.getInstance().anotherSeat] as Dictionary<string, object>;

        // cardsInHand is treated as a list of counts indexed by tile index: the loops below sum
        // its entries and expand each index count times.
        List<int> mydealTiles = parseIntList(mySeatData["cardsInHand"] as List<object>);
        List<int> myflowerTiles = parseIntList(mySeatData["cardsFlower"] as List<object>);
        List<int> anotherFlowerTiles = parseIntList(anotherSeatData["cardsFlower"] as List<object>);

        // Appends two zero-count slots. The flower loop below writes mydealTiles[flower], so every
        // flower index must be below the new Count or that write throws.
        mydealTiles.Add(0);
        mydealTiles.Add(0);
        //  out put for deal tiles on screen
        List<int> myDealTilesAndFlowers = Utilities.parseTileIndexs2Tiles(mydealTiles);
        myDealTilesAndFlowers.ForEach(data =>
        {
            AppGameData.getInstance().showOnTable(data, true);
        });

        // The list is emptied here and reused further down as the tile list sent in the initcard
        // message.
        myDealTilesAndFlowers.Clear();
        if (myflowerTiles != null && myflowerTiles.Count > 0)
        {
            myflowerTiles.ForEach(data => 
            {
                AppGameData.getInstance().Player[GameModel.SELF_SEAT].FlowerTiles.Add(data);
            });

            foreach (int flower in myflowerTiles)
            {
                AppGameData.getInstance().showOnTable(flower, true);
                // Assigns 1 rather than adding to the count, so a flower index that already held a
                // count ends at 1.
                mydealTiles[flower] = 1;
            }
            // Rebuilds myflowerTiles from the first flowerCount indexes, in ascending order, whose
            // count is positive, taking one from each. Example: counts [0,2,1,...] with two
            // flowers gives myflowerTiles [1,2] and counts [0,1,0,...].
            int flowerCount = myflowerTiles.Count;
            myflowerTiles.Clear();
            for (int i = 0; i < mydealTiles.Count; i++)
            {
                if (mydealTiles[i] > 0)
                {
                    myflowerTiles.Add(i);
                    mydealTiles[i] = mydealTiles[i] - 1;
                    flowerCount--;
                }
                if (flowerCount == 0)
                {
                    break;
                }
            }
        }

        // Sums only the positive counts left after the flower slots were taken out.
        int tileCount = 0;
        foreach (int count in mydealTiles)
        {
            if (count > 0)
            {
                tileCount += count;
            }
        }
        initCardMsgBase._messageName = "Game.Message.initcard";
        Dictionary<string, object> value = new Dictionary<string, object>();
        value.Add("type", "initcard");
        value.Add("seat", 0);  // this must be zero

        int dealerSeat = AppGameData.getInstance().mySeat;
        // A 14-tile hand marks this seat as dealer and takes 13 off NoDealCount. Any other total
        // marks the other seat as dealer and takes 14.
        if (tileCount == 14)
        {
            value.Add("dealer", true);
            AppGameData.getInstance().NoDealCount -= 13;
        }
        else
        {
            value.Add("dealer", false);
            // (seat + 1) % 2 swaps 0 and 1. Example: mySeat 1 gives dealerSeat 0.
            dealerSeat = (dealerSeat + 1) % 2;
            AppGameData.getInstance().NoDealCount -= 14;
        }
        
        // Expands counts back into tile indexes. Example: counts [0,2,1] add 1, 1, 2 to the list
        // sent as "tileIDs".
        for (int i = 0; i < mydealTiles.Count; i++)
        {
            int count = mydealTiles[i];
            if (count > 0)
            {
                for (int j = 0; j < count; j++)
                {
                    myDealTilesAndFlowers.Add(i);
                }
            }
        }

		value.Add("tileIDs", myDealTilesAndFlowers);

        initCardMsgBase._messageValue = Json.Serialize(value);
        Debug.Log("mini json ouput(SseGameEvent2InitCard) " + initCardMsgBase._messageValue);

        // The initcard message is queued before startGame and before the repick and action
        // messages below, so listeners receive the dealt hand first.
        SendMessage(initCardMsgBase);

        Utilities.outputIntList(AppGameData.getInstance().NoDealTileIndexs);

        // startGame receives the count list without the slots taken out for flowers, the rebuilt
        // flower indexes, and the dealer in server-seat numbering.
        AppGameData.getInstance().startGame(new ArrayList(mydealTiles.ToArray()), new ArrayList(myflowerTiles.ToArray()), dealerSeat);

        if (myflowerTiles.Count > 0)
        {
            // A repick is only requested when this seat had flowers, using local seat numbering.
            sendRepick("repickcard", new ArrayList(myflowerTiles.ToArray()),GameModel.SELF_SEAT);
        }
        if (anotherFlowerTiles.Count > 0)
        {
            // The other seat's flowers are recorded on Player[1] and drawn face up before its
            // repick message is sent.
            anotherFlowerTiles.ForEach(data=> { 
                AppGameData.getInstance().Player[1].FlowerTiles.Add(data);
                AppGameData.getInstance().showOnTable(data, true);
            });
            sendRepick("repickcard", new ArrayList(anotherFlowerTiles.ToArray()), 1);
        }

        // The turn defaults to seat 1 and moves to the local seat only when it is the dealer, in
        // which case its opening options are checked as if it had just drawn (inTile true).
        AppGameData.getInstance()._currentSeat = 1;
        if (dealerSeat == AppGameData.getInstance().mySeat)
        {
            Debug.Log("I am dealer, so send check and send action!");
            AppGameData.getInstance()._currentSeat = GameModel.SELF_SEAT;
            checkAndSendAction(GameModel.SELF_SEAT, -1, true);
        }
        Utilities.outputIntList(AppGameData.getInstance().NoDealTileIndexs);
        // Only after this does onActionBadNews accept events, because it ignores any state other
        // than GAMING.
        AppGameData.getInstance()._gameState = GAME_STATE.GAMING;
    }

    public static void onHuangZhuang()
    {
        // Carries no _messageValue, and it is pushed directly rather than through SendMessage,
        // which logs _messageValue.ToString().
        MessageBase messageBase = new MessageBase();
        messageBase._messageName = "Game.Message.huangzhuang";
        GameServer.Instance().pushMessage(messageBase);
    }

    public static void onActionDisconnectGoBack(IDictionary dicInfo)
    {
        // Rebuilds both seats from a reconnect snapshot. It draws hand, flower, thrown and combo
        // tiles, restores Ting and doubles, works out which actions to offer again, sends a
        // reconnect message, and broadcasts both seats' table data.
        AppGameData.getInstance().reset();
        List<object> seats = dicInfo["seats"] as List<object>;
        // The dealer, turn and lastActionPos values are in server-seat numbering and are compared
        // with mySeat below.
        AppGameData.getInstance().DealerSeat = parseInt32(dicInfo, "dealer");
        int curTurn = parseInt32(dicInfo, "turn");
        int lastActionPos = parseInt32(dicInfo, "lastActionPos");
        IDictionary mySeatData = seats[AppGameData.getInstance().mySeat] as Dictionary<string, object>;
        IDictionary anotherSeatData = seats[AppGameData.getInstance().anotherSeat] as Dictionary<string, object>;

        // The local hand arrives as per-index counts, as in SseGameEvent2InitCard, and is expanded
        // into tile values for display.
        List<int> mydealTiles = parseIntList(mySeatData["cardsInHand"] as List<object>);
        List<int> myDealTilesAndFlowers = Utilities.parseTileIndexs2Tiles(mydealTiles);
        AppGameData.getInstance().showOnTable(myDealTilesAndFlowers, true, true);

        List<int> myFlowerTiles = parseIntList(mySeatData["cardsFlower"] as List<object>);
        AppGameData.getInstance().showOnTable(myFlowerTiles, true, true);

        List<int> myThrowTiles = parseIntList(mySeatData["cardsThrown"] as List<object>);
        // The thrown list is copied with cloneIntList, passing true, before it is drawn and later
        // stored in ReConnData.tableTile.
        myThrowTiles = Utilities.cloneIntList(myThrowTiles, true);

        AppGameData.getInstance().showOnTable(myThrowTiles, false, true);

        // The as string cast yields null for any value that is not a string, so only the string
        // "true" marks the seat as Ting.
        if ((mySeatData["isTing"]) as string == "true")
        {
            AppGameData.getInstance().Player[GameModel.SELF_SEAT].Ting = true;
        }
        AppGameData.getInstance().Player[GameModel.SELF_SEAT].Double = parseInt32(mySeatData, "doubles");
        List<object> combineActions = mySeatData["cardsCombo"] as List<object>;
        List<int> mySeatCombineActions = new List<int>();
        // Each combo is turned into a (type, signed first tile) pair appended to a flat list that
        // toArrayGroup expands. Types: 0 for three different tiles, 1 for three equal tiles, 2 for
        // four tiles where the first or second entry is positive, 3 for four tiles where neither
        // is.
        foreach (object objMyCombineActionTiles in combineActions) {
            List<int> myCombineActionTiles = parseIntList(objMyCombineActionTiles as List<object>);
            if (myCombineActionTiles.Count == 4) {
                if (myCombineActionTiles[0] > 0 || myCombineActionTiles[1] > 0) {
                    mySeatCombineActions.Add(2);
                    AppGameData.getInstance().showOnTable(myCombineActionTiles, true, true);
                }
                else {
                    mySeatCombineActions.Add(3);
                    // A type-3 combo is drawn through the (tile, 4) overload using the absolute
                    // value of its first tile, not through the list overload used for the other
                    // types.
                    AppGameData.getInstance().showOnTable(Math.Abs(myCombineActionTiles[0]), 4);
                }
                mySeatCombineActions.Add(myCombineActionTiles[0]);
                continue;
            } else if (myCombineActionTiles.Count == 3) {
                // Equality is tested on absolute values, so a sign difference between the first
                // two tiles still counts as a three-equal combo.
                if (Math.Abs(myCombineActionTiles[0]) == Math.Abs(myCombineActionTiles[1])) {
                    mySeatCombineActions.Add(1);
                    AppGameData.getInstance().showOnTable(myCombineActionTiles, true, true);
                } 
                else {
                    mySeatCombineActions.Add(0);
                    AppGameData.getInstance().showOnTable(myCombineActionTiles, true, true);
                }
                mySeatCombineActions.Add(myCombineActionTiles[0]);
            }
            else {
                // A combo of any length other than 3 or 4 adds nothing to the pair list, which
                // keeps the list's pairs aligned.
                Debug.LogError("combo type is error!!!");
            }
        }

        // Called after the local seat's hand, flowers and combos are all parsed, and before the
        // other seat is processed.
        AppGameData.getInstance().startGameGoBack(
            mydealTiles, myFlowerTiles, mySeatCombineActions);


        List<int> anotherSeatHandCards = parseIntList(anotherSeatData["cardsInHand"] as List<object>);

        // For the other seat only cardsInHand[0] is read, as a tile count. It is taken off
        // NoDealCount and shown as that many 0 placeholders. Example: 13 gives thirteen zeros in
        // anotherReConnData.hands.
        AppGameData.getInstance().NoDealCount -= anotherSeatHandCards[0];
        List<int> handCardTableShow = new List<int>();
        for (int i = 0; i < anotherSeatHandCards[0]; i++)
        {
            handCardTableShow.Add(0);
        }
        List<int> anotherSeatFlowerTiles = parseIntList(anotherSeatData["cardsFlower"] as List<object>);

        AppGameData.getInstance().showOnTable(anotherSeatFlowerTiles, true, true);

        List<int> anotherSeatThrowTiles = parseIntList(anotherSeatData["cardsThrown"] as List<object>);

        AppGameData.getInstance().showOnTable(anotherSeatThrowTiles, false, true);
        
        if ((anotherSeatData["isTing"]) as string == "true")
        {
            AppGameData.getInstance().Player[1].Ting = true;
        }
        AppGameData.getInstance().Player[1].Double = parseInt32(anotherSeatData, "doubles");

        List<object> combineAnotherActions = anotherSeatData["cardsCombo"] as List<object>;
        List<int> anotherSeatCombineActions = new List<int>();
        foreach (object objCombineTiles in combineAnotherActions)
        {
            List<int> combineTiles = parseIntList(objCombineTiles as List<object>);
            
            if (combineTiles.Count == 4)
            {
                if (combineTiles[0] > 0 || combineTiles[1] > 0)
                {
                    anotherSeatCombineActions.Add(2);
                    AppGameData.getInstance().showOnTable(combineTiles, true, true);
                }
                else
                {
                    anotherSeatCombineActions.Add(3);
                    // A type-3 combo of the other seat is not drawn; instead its four tiles are
                    // taken off NoDealCount.
                    AppGameData.getInstance().NoDealCount -= 4;

                }
                anotherSeatCombineActions.Add(combineTiles[0]);
                continue;
            }
            else if (combineTiles.Count == 3)
            {
                if (Math.Abs(combineTiles[0]) == Math.Abs(combineTiles[1]))
                {
                    anotherSeatCombineActions.Add(1);
                    AppGameData.getInstance().showOnTable(combineTiles, true, true);
                }
                else
                {
                    anotherSeatCombineActions.Add(0);
                    AppGameData.getInstance().showOnTable(combineTiles, true, true);
                }
                anotherSeatCombineActions.Add(combineTiles[0]);
            }
            else
            {
                Debug.LogError("combo type is error!!!");
            }
        }

        // Starts as a pick state for seat 1 with no tile; the branches below overwrite these
        // fields for the cases they recognise.
        ReConnCommonData reconnState = new ReConnCommonData();
        reconnState.state = ThreadState.pick;
        reconnState.m_curPickSeat = 1;
        reconnState.m_curPickTile = -1;
        reconnState.lastDiscardTile = -1;

        MessageBase reconnectMsgBase = new MessageBase();
        reconnectMsgBase._messageName = "Game.Message.reconnect";
        ReconnectMsg reconnectMsg = new ReconnectMsg();
        // seat stays -1, and type and values stay unset, when it is not the local turn or
        // lastActionPos is -1.
        reconnectMsg.seat = -1;
        bool hasActions = false;
        if (curTurn == AppGameData.getInstance().mySeat)
        {
            IDictionary lastAction = null;
            // lastActionPos equal to the turn means the local seat acted last, so its own
            // lastAction decides what is offered again.
            if (lastActionPos == curTurn)
            {
                reconnectMsg.seat = GameModel.SELF_SEAT;
                lastAction = mySeatData["lastAction"] as Dictionary<string, object>;
                string lastActionType = lastAction["type"] as string;
                reconnectMsg.type = lastActionType;
                List<int> lastActionTiles = parseIntList(lastAction["value"] as List<object>);
                reconnectMsg.values = lastActionTiles;
                switch (lastActionType)
                {
                    // After a grab the local seat is offered self-drawn options (inTile true). The
                    // last discard falls back to -1 when the other seat has thrown nothing.
                    case LocalGameAgent.GRAB:
                        hasActions = checkAndSendAction(GameModel.SELF_SEAT, -1, true, true);
                        reconnState.state = ThreadState.pick;
                        reconnState.m_curPickSeat = GameModel.SELF_SEAT;
                        reconnState.m_curPickTile = lastActionTiles[0];
                        reconnState.lastDiscardTile = anotherSeatThrowTiles.Count > 0 ? anotherSeatThrowTiles[anotherSeatThrowTiles.Count - 1] : -1;
                        break;
                    case LocalGameAgent.CHI:
                        // checkAndSendAction always evaluates the local seat; the 1 here only
                        // fills the message's "seat" field. Here inTile is false with hu and
                        // double checked.
                        hasActions = checkAndSendAction(1, -1, false, true);
                        reconnState.state = ThreadState.discard;
                        reconnState.m_curPickSeat = 1;
                        reconnState.m_curPickTile = lastActionTiles[0];
                        // Reads the other seat's last thrown tile without a count check, so this
                        // case expects at least one thrown tile.
                        reconnState.lastDiscardTile = anotherSeatThrowTiles[anotherSeatThrowTiles.Count - 1];
                        break;
                    case LocalGameAgent.PENG:
                        hasActions = checkAndSendAction(1, -1, false, true);
                        reconnState.state = ThreadState.discard;
                        reconnState.m_curPickSeat = GameModel.SELF_SEAT;
                        reconnState.m_curPickTile = lastActionTiles[0];
                        reconnState.lastDiscardTile = anotherSeatThrowTiles[anotherSeatThrowTiles.Count - 1];
                        break;
                    case LocalGameAgent.DOUBLE:
                        // Hu and double are not re-offered here (checkHUAndDouble false).
                        hasActions = checkAndSendAction(GameModel.SELF_SEAT, -1, false, false);
                        // Hand size modulo 3 decides the phase. Example: 14 tiles gives 14 % 3 =
                        // 2, a pick state; 13 tiles gives 1, a discard state.
                        if (myDealTilesAndFlowers.Count % 3 == 2)
                        {
                            reconnState.state = ThreadState.pick;
                        }
                        else
                        {
                            reconnState.state = ThreadState.discard;
                        }
                        reconnState.m_curPickSeat = GameModel.SELF_SEAT;
                        reconnState.m_curPickTile = lastActionTiles[0];
                        reconnState.lastDiscardTile = anotherSeatThrowTiles.Count > 0 ? anotherSeatThrowTiles[anotherSeatThrowTiles.Count - 1] : -1;
                        break;
                    case LocalGameAgent.GANG:
                        // No action menu is rebuilt after a gang. If LocalGameAgent reports a draw
                        // is still due, a grab request with an empty tile list goes straight to
                        // the server.
                        reconnState.state = ThreadState.discard;
                        reconnState.m_curPickSeat = GameModel.SELF_SEAT;
                        reconnState.m_curPickTile = lastActionTiles[0];
                        reconnState.lastDiscardTile = anotherSeatThrowTiles.Count > 0 ? anotherSeatThrowTiles[anotherSeatThrowTiles.Count - 1] : -1;
                        if (LocalGameAgent.main.checkCanGrab(GameModel.SELF_SEAT))
                        {
                            sendActionToServer(LocalGameAgent.GRAB, new ArrayList());
                            hasActions = true;
                        }
                        break;
                }
            }
            else if (lastActionPos == -1)
            {
                // -1 is read as no action yet this round, so nothing is offered.
                Debug.Log("lastActionPos is -1, no actions");
            }
            else
            {
                // Any other position is taken to be the other seat, whose lastAction is read
                // instead.
                reconnectMsg.seat = 1;
                Debug.Log("lastActionPos : " + lastActionPos);
                lastAction = anotherSeatData["lastAction"] as Dictionary<string, object>;
                string lastActionType = lastAction["type"] as string;
                reconnectMsg.type = lastActionType;
                reconnectMsg.values = parseIntList(lastAction["value"] as List<object>);
                List<int> lastActionTiles = parseIntList(lastAction["value"] as List<object>);
                if (lastActionType == LocalGameAgent.THROW || lastActionType == LocalGameAgent.TING)
                {
                    reconnState.state = ThreadState.discard;
                    reconnState.m_curPickTile = -1;
                    reconnState.lastDiscardTile = anotherSeatThrowTiles[anotherSeatThrowTiles.Count - 1];
                    // Thrown tiles are compared by absolute value with the announced tile. The
                    // local seat is offered claims on that tile (inTile false) only when they
                    // match.
                    if (Math.Abs(anotherSeatThrowTiles[anotherSeatThrowTiles.Count - 1]) == lastActionTiles[0])
                    {
                        hasActions = checkAndSendAction(1, lastActionTiles[0], false, true);
                    }
                }
            }
        }
        // Here _messageValue holds the ReconnectMsg object itself rather than a JSON string.
        reconnectMsgBase._messageValue = reconnectMsg;
        SendMessage(reconnectMsgBase);

        ReConnData myReConnData = new ReConnData();
        myReConnData.hands = new ArrayList(myDealTilesAndFlowers.ToArray());
        myReConnData.flower = new ArrayList(myFlowerTiles.ToArray());
        myReConnData.tableTile = new ArrayList(myThrowTiles.ToArray());
        // Melds are rebuilt from the (type, tile) pairs collected above.
        myReConnData.meld = toArrayGroup(mySeatCombineActions);

        ReConnData anotherReConnData = new ReConnData();
        anotherReConnData.hands = new ArrayList(handCardTableShow.ToArray());
        anotherReConnData.flower = new ArrayList(anotherSeatFlowerTiles.ToArray());
        anotherReConnData.tableTile = new ArrayList(anotherSeatThrowTiles.ToArray());
        anotherReConnData.meld = toArrayGroup(anotherSeatCombineActions);

        // Both seats' snapshots go out in one broadcast, the local seat first.
        Messenger.Broadcast<ReConnData, ReConnData>("reset_table_state_2", myReConnData, anotherReConnData);
    }

    // combo list is pairs of (combo type, tile)
    private static ArrayList toArrayGroup(List<int> listCombolTiles)
    {
        // Consumes the flat (type, tile) pair list built in onActionDisconnectGoBack. Type 0 gives
        // a run tile, tile+1, tile+2; type 1 gives three copies; type 2 four; type 3 five. Tiles
        // use their absolute value. Example: [0,-5,2,7] gives [[5,6,7],[7,7,7,7]].
        ArrayList groups = new ArrayList();
        Debug.LogWarning("purse the combol");
        Utilities.outputIntList(listCombolTiles);
        // Stopping at Count - 1 ignores a trailing odd element, so i + 1 is always in range. An
        // empty list gives no groups.
        for (int i = 0; i < listCombolTiles.Count - 1; i += 2)
        {
            int comboType = listCombolTiles[i];
            int tile = Math.Abs(listCombolTiles[i + 1]);
            ArrayList tiles = new ArrayList();
            if (comboType == 0)
            {
                for (int j = 0; j < 3; j++)
                {
                    tiles.Add(tile + j);
                }
            }
            else if (comboType == 1)
            {
                for (int j = 0; j < 3; j++)
                {
                    tiles.Add(tile);
                }
            }
            else if (comboType == 2)
            {
                for (int j = 0; j < 4; j++)
                {
                    tiles.Add(tile);
                }
            }
            else if (comboType == 3)
            {
                for (int j = 0; j < 5; j++)
                {
                    tiles.Add(tile);
                }
            }
            // A type outside 0 to 3 still adds a group, but an empty one.
            groups.Add(tiles);
        }
        return groups;
    }


    public static void onActionResult(IDictionary sgeData)
    {
        // "value" must be a dictionary. Any other value, or none, makes data null and the method
        // returns without doing anything.
        IDictionary data = sgeData["value"] as Dictionary<string, object>;
        Debug.Log("onActionResult : " + Json.Serialize(data));
        if (data != null)
        {
            try
            {
                Debug.Log("1");
                AppGameData.getInstance().HuData.Seat = parseInt32(data, "winner");
                // A winner of -1 ends the round as a draw: only the huangzhuang message is sent
                // and no other result fields are read.
                if(AppGameData.getInstance().HuData.Seat == -1)
                {
                    onHuangZhuang();
                    return;
                }
                Debug.Log("2");
                AppGameData.getInstance().HuData.Chips = parseInt32(data, "chips");
                Debug.Log("3");
                AppGameData.getInstance().HuData.Double = parseInt32(data, "doubles");
                Debug.Log("4");

                AppGameData.getInstance().HuData.Hu = new LocalGameAgent.HUDATA();
                Debug.Log("5");
                AppGameData.getInstance().HuData.Hu.nFan = parseInt32(data, "fannum");
                AppGameData.getInstance().HuData.HuCardId = parseInt32(data, "huCardId");
                Debug.Log("6");
                AppGameData.getInstance().HuData.Hu.fanDetail = parseIntList(data["handType"] as List<object>);

                Debug.Log("7");
                List<int> fangangTiles = new List<int>();
                // Only comboCards entries whose "type" is 3 contribute their "id" to fangangTiles,
                // which is sent as comboCards with the other seat's hu.
                if (data.Contains("comboCards"))
                {
                    IList gangTiles = data["comboCards"] as List<object>;
                    for(int i = 0;i < gangTiles.Count;i++)
                    {
                        Dictionary<string, object> tileInfo = gangTiles[i] as Dictionary<string,object>;
                        int type = parseInt32(tileInfo,"type");
                        if (type == 3)
                        {
                            fangangTiles.Add(parseInt32(tileInfo, "id"));
                        }
                    }
                }

                Debug.Log("7.5");
                List<int> handCards = parseIntList(data["handCards"] as List<object>);
                // handCards arrive as per-index counts and are expanded into tile values, both for
                // HuData and for the hu message.
                AppGameData.getInstance().HuData.HandCards = Utilities.parseTileIndexs2Tiles(handCards);
                Debug.Log("8,  handCards : " + Json.Serialize(AppGameData.getInstance().HuData.HandCards));
                Debug.Log("lastSeat : " + AppGameData.getInstance().LastActionSeat + ", mySeat : " + AppGameData.getInstance().mySeat);
                ArrayList handCardsAL = new ArrayList((AppGameData.getInstance().HuData.HandCards).ToArray());
                AppGameData.getInstance().HuData.SelfDraw = false;
                // The winner is compared in server seats (mySeat), while LastActionSeat uses local
                // seats (SELF_SEAT or 1). A win counts as self-drawn when the winner was also the
                // last to act.
                if (AppGameData.getInstance().HuData.Seat == AppGameData.getInstance().mySeat)
                {
                    AppGameData.getInstance().HuData.Flowers = AppGameData.getInstance().Player[GameModel.SELF_SEAT].FlowerTiles;
                    if (AppGameData.getInstance().LastActionSeat == GameModel.SELF_SEAT)
                    {
                        AppGameData.getInstance().HuData.SelfDraw = true;
                    }
                    Debug.Log(" It 's your hu!!!!!");
                }
                else
                {
                    AppGameData.getInstance().HuData.Flowers = AppGameData.getInstance().Player[1].FlowerTiles;
                    if(AppGameData.getInstance().LastActionSeat == 1)
                    {
                        AppGameData.getInstance().HuData.SelfDraw = true;
                        // For the other seat's self-drawn win, the winning tile is appended to the
                        // hand list sent in the hu message.
                        handCardsAL.Add(AppGameData.getInstance().HuData.HuCardId);
                    }
                    // geneActionMessageBase's HU branch expects exactly this shape: element 0 is
                    // the hand ArrayList and element 1 the combo ids.
                    ArrayList wholeData = new ArrayList();
                    wholeData.Add(handCardsAL);
                    wholeData.Add(fangangTiles);
                    // The hu message is only sent here for the other seat's win; a local win only
                    // fills HuData.
                    sendAction(1, LocalGameAgent.HU, wholeData);
                }
            }catch(Exception e)
            {
                Debug.Log("onPlayAction Error" + MiniJSON.Json.Serialize(data));
                Debug.Log("onPlayAction Error " + e.StackTrace + " msg " + e.Message);
            }
        }
    }

    public static Dictionary<string, object> makeActionItemDic(string actionType,List<int> tileList)
    {
        // Stores the caller's list itself under "tileIDs", so the two-number parameter lists used
        // for hu and double travel under that key as well.
        Dictionary<string, object> d = new Dictionary<string, object>();
        d.Add("type", actionType);
        d.Add("tileIDs", tileList);

        Debug.Log("makeAction : " + Json.Serialize(tileList));
        return d;
    }
    public static int combineRelationAction(int seat,int tile,List<object> actions,bool inTile,bool checkHUAndDouble = true)
    {
        // Appends every action the local model allows for seat on tile to actions and returns how
        // many were added. inTile true means the tile was just drawn by this seat; false means it
        // was discarded by the other seat. Checks run in order hu, ting, concealed gang, then chi,
        // peng and gang, and a possible hu returns early.
        int actionCount = 0;
        Debug.Log("==========> start checkHu, seat : "+ seat);
        /// Check Hu Start
        if (checkHUAndDouble && LocalGameAgent.main.checkHu(seat,tile))
        {
            Debug.Log("can hu");

            // Replaces HuData.Hu with fresh hu info before the bonus fan below is added, so
            // repeated calls do not stack the bonuses.
            AppGameData.getInstance().HuData.Hu = LocalGameAgent.main.getHUInfo(seat);
            // Ting adds fan: 32 with TIAN_TING when TTing is also set, otherwise 1 with TING. A
            // self-drawn tile adds one more.
            if (AppGameData.getInstance().Player[seat].Ting)
            {
                if (AppGameData.getInstance().Player[seat].TTing)
                {
                    AppGameData.getInstance().HuData.Hu.fanDetail.Add(FanEnum.TIAN_TING);
                    AppGameData.getInstance().HuData.Hu.nFan += 32;
                }
                else
                {
                    AppGameData.getInstance().HuData.Hu.fanDetail.Add(FanEnum.TING);
                    AppGameData.getInstance().HuData.Hu.nFan += 1;
                }
            }

            if (inTile)
            {
                AppGameData.getInstance().HuData.Hu.fanDetail.Add(FanEnum.SELF_DRAW);
                AppGameData.getInstance().HuData.Hu.nFan += 1;
            }
            
            AppGameData.getInstance().checkTDRHu(inTile);

            AppGameData.getInstance().HuData.Flowers = AppGameData.getInstance().Player[seat].FlowerTiles;
            AppGameData.getInstance().HuData.Double = AppGameData.getInstance().Player[seat].Double;

            AppGameData.getInstance().Player[seat].Fan = AppGameData.getInstance().HuData.Hu.nFan;
            AppGameData.getInstance().HuData.SelfDraw = inTile;

            List<int> param = new List<int>();

            // Local copies are adjusted for scoring only. A prior double adds one to the exponent
            // and a prior fan adds 5 fan, while HuData.Double and Hu.nFan keep their values.
            int actionDouble = AppGameData.getInstance().HuData.Double;
            int huFan = AppGameData.getInstance().HuData.Hu.nFan;
            if (AppGameData.getInstance().Player[seat].hasDouble())
            {
                actionDouble += 1;
            }

            if (AppGameData.getInstance().Player[seat].hasFan())
            {
                huFan = huFan + 5;
            }

            GameController gameController = Singleton.getInstance("GameController") as GameController;
            // The BaseBet formula applies unless the game is both offline and a practice match;
            // only that combination uses BASE_CHIPS_PERFAN and the robot's LocalChips.
            if (!gameController.m_isOffLine ||gameController.matchType != (int)MATCH_TYPE.Practice)
            {
                // Chips = BaseBet * fan * 2^doubles, capped by the loser's chips on the table.
                // Example: BaseBet 10, huFan 3, actionDouble 2 gives 10 * 3 * 4 = 120; with 100
                // enemy chips on the table it becomes 100.
                AppGameData.getInstance().HuData.Chips = gameController.BaseBet* huFan * (int)Math.Pow(2, actionDouble);
                if (seat == GameModel.SELF_SEAT)
                {
                    // i win , and the enemys chips is not enough
                    if (AppGameData.getInstance().HuData.Chips > MiscData.Instance().enemyChipsOnTable)
                    {
                        AppGameData.getInstance().HuData.Chips = MiscData.Instance().enemyChipsOnTable;
                    }
                }
                else
                {
                    if (AppGameData.getInstance().HuData.Chips > MiscData.Instance().ChipsOnTable)
                    {
                        AppGameData.getInstance().HuData.Chips = MiscData.Instance().ChipsOnTable;
                    }
                }

            }
            else
            {
                AppGameData.getInstance().HuData.Chips = LocalGame.BASE_CHIPS_PERFAN * huFan * (int)Math.Pow(2, actionDouble);
                if (AppGameData.getInstance().HuData.Chips > AppGameData.getInstance().Player[LocalGame.ROBOT_SEAT].LocalChips)
                {
                    AppGameData.getInstance().HuData.Chips = AppGameData.getInstance().Player[LocalGame.ROBOT_SEAT].LocalChips;
                }
            }

            // The hu option shows the multiplied fan: with huFan 3 and actionDouble 2, the action
            // carries 12.
            huFan = huFan * (int)Math.Pow(2, actionDouble);
            Debug.Log("hufan : " + huFan);
            // HU parameters are [next double level, multiplied fan].
            param.Add(AppGameData.getInstance().HuData.Double + 1);
            param.Add(huFan);
            actions.Add(makeActionItemDic(LocalGameAgent.HU,param));
            actionCount++;


            Debug.Log("double Dount : " + AppGameData.getInstance().HuData.Double);
            // Once the next double level would exceed 6, only hu is offered. Example: Double 6
            // gives 7 > 6, returning 1.
            if (AppGameData.getInstance().HuData.Double + 1 > 6)
            {
                Debug.Log("double times is more than 6, will be hu only");
                return actionCount;
            }

            Utilities.outputIntList(AppGameData.getInstance().NoDealTileIndexs);

            // check ting state 
            if(AppGameData.getInstance().Player[seat].Ting)
            {
                // A Ting seat may double only if at least one of its TingTiles indexes still has a
                // positive count in NoDealTileIndexs; otherwise only hu is offered.
                bool hasTingTiles = false;
                foreach (int tileIndexInNoDealMap in AppGameData.getInstance().Player[seat].TingTiles)
                {
                    Debug.Log("ting Data : " + tileIndexInNoDealMap + ", count :" + AppGameData.getInstance().NoDealTileIndexs[tileIndexInNoDealMap]);
                    if (AppGameData.getInstance().NoDealTileIndexs[tileIndexInNoDealMap] > 0)
                    {
                        hasTingTiles = true;
                        break;
                    }
                }
                if (!hasTingTiles)
                {
                    return actionCount;
                }
            }
            
            Debug.Log("No Deal Count : " + AppGameData.getInstance().NoDealCount+ ", inTile : "+inTile);
            // Fewer than two undealt tiles also blocks doubling on a self-drawn tile.
            if (AppGameData.getInstance().NoDealCount < 2 && inTile)
            {
                return actionCount;
            }

            Debug.Log("======> double");
            List<int> listDouble = new List<int>();
            
            // The double option carries twice the multiplied fan. Example: huFan 12 gives 24.
            int moneyBaseForDouble = huFan * 2;
            listDouble.Add(AppGameData.getInstance().HuData.Double + 1);
            listDouble.Add(moneyBaseForDouble);
            actions.Add(makeActionItemDic(LocalGameAgent.DOUBLE, listDouble));
            actionCount++;

            return actionCount;
        }

        // Checks the local seat's Ting flag whatever seat was passed; a Ting player is offered
        // nothing beyond hu. actionCount is still 0 here.
        if (AppGameData.getInstance().Player[GameModel.SELF_SEAT].Ting)
        {
            Debug.Log("has ting, no need continue check!!!!!!!!!!!!!!!!!!!!!!!!!!!");
            return actionCount;
        }

        /// Check Ting Start
        Debug.Log("==========> start checkTing");
        // Ting is not checked on the other seat's discard while the seat still has a draw pending.
        bool canTingState = true;
        if(!inTile && LocalGameAgent.main.checkCanGrab(seat))
        {
            canTingState = false;
        }

        if (canTingState)
        {
            // Only a drawn tile is passed to checkTing; for a discard, -1 is passed.
            int checkTile = inTile ? tile : -1;
            int count = 0;
            if (LocalGameAgent.main.checkTing(seat, checkTile, ref count))
            {
                if (seat == GameModel.SELF_SEAT)
                {
                    AppGameData.getInstance().CountTing = count;
                }
                // Each call entry is a tile whose discard leads to ting, with callFans indexed by
                // tile index the same way as NoDealTileIndexs.
                List<LocalGameAgent.CallData> listCallData = LocalGameAgent.main.getCallDataInfo(seat, count);
                Dictionary<string, object> tingAction = new Dictionary<string, object>();
                tingAction.Add("type", LocalGameAgent.TING);
                List<object> tileIDs = new List<object>();
                bool hasTingTilesValid = false;

                for (int i = 0; i < listCallData.Count; i++)
                {
                    LocalGameAgent.CallData data = listCallData[i];
                    bool hasLeft = false;
                    Debug.Log("==>will out put ting data info :");
                    Utilities.outputIntList(data.callFans);
                    Utilities.outputIntList(AppGameData.getInstance().NoDealTileIndexs);
                    // An entry is kept only if some winning index (callFans > 0) still has undealt
                    // tiles. The ting action is added only if at least one entry is kept.
                    for (int m = 0; m < data.callFans.Count; m++)
                    {
                        if (data.callFans[m] > 0)
                        {
                            Debug.Log("CallFan : " + data.callFans[m]+", Count : "+ AppGameData.getInstance().NoDealTileIndexs[m]);
                            if (AppGameData.getInstance().NoDealTileIndexs[m] > 0)
                            {
                                hasLeft = true;
                                hasTingTilesValid = true;
                                break;
                            }
                        }
                    }

                    if (!hasLeft)
                    {
                        continue;
                    }

                    Dictionary<string, object> item = new Dictionary<string, object>();
                    item.Add("tileId", data.tileId);
                    item.Add("callTileCount", data.callTileCount);
                    item.Add("callFans", data.callFans);
                    tileIDs.Add(item);
                }
                if (hasTingTilesValid)
                {
                    tingAction.Add("tileIDs", tileIDs);
                    actions.Add(tingAction);
                    actionCount++;
                }

            }else
            {
                if(seat == GameModel.SELF_SEAT)
                { 
                    // Clears the stored ting count for the local seat when ting is not possible.
                    AppGameData.getInstance().CountTing = 0;
                }
            }
        }
        Debug.Log("==========> start combineRelationAction");
        /// Check AnGang Start
        if (inTile)
        {
            Debug.Log("==========> start checkAnGang : "+ seat);
            // Concealed gang is only checked on a drawn tile.
            List<int> listGangTiles = LocalGameAgent.main.checkAnGang(seat);
            if (listGangTiles != null && listGangTiles.Count > 0)
            {
                Debug.Log("has anGang tiles");
                List<List<int>> gangTiles = new List<List<int>>();
                ArrayList handCards = LocalGameAgent.main.getHandCards(seat);
                for (int i = 0; i < listGangTiles.Count; i++)
                {
                    int tileIndex = listGangTiles[i];
                    List<int> tiles = new List<int>();
                    Debug.Log("an gang tile count : " + handCards[tileIndex].ToString());
                    // Each gang group repeats the tile index as many times as the hand holds it,
                    // according to getHandCards.
                    for (int j = 0; j < (int)handCards[tileIndex]; j++)
                    {
                        tiles.Add(tileIndex);
                    }
                    gangTiles.Add(tiles);
                }
            
                Dictionary<string, object> gangAction = new Dictionary<string, object>();
                gangAction.Add("type", LocalGameAgent.GANG);
                gangAction.Add("tileGroup", gangTiles);
                actions.Add(gangAction);
                actionCount++;
            }
        }

        // Chi, peng and exposed gang are only checked against the other seat's discard.
        if (!inTile)
        {
            ArrayList listChiTiles = new ArrayList();
            Debug.Log("==========> start checkChi");
            if (LocalGameAgent.main.checkChi(seat,tile, listChiTiles))
            {
                Debug.Log("can chi");
                Dictionary<string, object> chiAction = new Dictionary<string, object>();
                List<List<int>> chiTiles = new List<List<int>>();
                for (int i = 0; i < listChiTiles.Count; i++)
                {
                    List<int> tiles = new List<int>();
                    Debug.Log("chi data : " + listChiTiles[i].ToString());
                    // checkChi fills listChiTiles with the lowest tile of each possible run; each
                    // becomes start, start+1, start+2. Example: 4 gives [4,5,6].
                    tiles.Add((int)listChiTiles[i]);
                    tiles.Add((int)listChiTiles[i] + 1);
                    tiles.Add((int)listChiTiles[i] + 2);
                    chiTiles.Add(tiles);
                }
                chiAction.Add("type", LocalGameAgent.CHI);
                chiAction.Add("tileGroup", chiTiles);
                actions.Add(chiAction);
                actionCount++;
            }


            Debug.Log("seat:"+seat.ToString()+", tile:"+tile.ToString());
            Debug.Log("==========> start checkPeng");
            if (LocalGameAgent.main.checkPeng(seat,tile))
            {
                Debug.Log("can peng");
                List<int> tilesPeng = new List<int>();
                tilesPeng.Add(tile);
                tilesPeng.Add(tile);
                tilesPeng.Add(tile);
                actions.Add(makeActionItemDic(LocalGameAgent.PENG,tilesPeng));
                actionCount++;
            }

            List<List<int>> gangTiles = new List<List<int>>();
            ArrayList handCards = LocalGameAgent.main.getHandCards(seat);

            Debug.Log("==========> start checkGang");
            // The tile is passed negated to checkGang here.
            if (LocalGameAgent.main.checkGang(seat,-tile))
            {
                for (int i = 0; i < handCards.Count; i++)
                {
                    // A group is built only when the hand holds exactly three of the discarded
                    // tile.
                    if (i == tile && (int)handCards[i] == 3)
                    {
                        List<int> tiles = new List<int>();
                        for (int j = 0; j < (int)handCards[i]; j++)
                        {
                            tiles.Add(i);
                        }
                        gangTiles.Add(tiles);
                    }
                }
                
                Debug.Log("can gang");
                Dictionary<string, object> gangAction = new Dictionary<string, object>();
                gangAction.Add("type", LocalGameAgent.GANG);
                gangAction.Add("tileGroup", gangTiles);
                // The gang action is appended whenever checkGang passes, even if the loop above
                // built no group.
                actions.Add(gangAction);
                actionCount++;
            }

        }
        Debug.Log("actions : " + actionCount.ToString());
        return actionCount;
    }

    public static void onActionThrow(IDictionary sgeData)
    {
        Utilities.outputIntList(AppGameData.getInstance().NoDealTileIndexs);

        // The other seat is recorded as having just acted and the turn passes to the local seat;
        // these assignments happen even if the value list turns out to be empty below.
        AppGameData.getInstance().LastActionSeat = 1;
        AppGameData.getInstance().LastGrabSeat = -1;
        AppGameData.getInstance()._currentSeat = GameModel.SELF_SEAT;
        MessageBase messageBase = new MessageBase();
        messageBase._messageName = "Game.Message.onthrow";
        Dictionary<string, object> value = new Dictionary<string, object>();
        value.Add("type", "onthrow");
        value.Add("seat", 1);

        Debug.Log("value : " + sgeData["value"].ToString());
        List<int> valueList = parseIntList(sgeData["value"] as List<object>);
        if (valueList.Count == 0)
        {
            Debug.Log("no throw tile!!!");
            return;
        }
        // Only the first value is used as the discarded tile; the whole list is echoed in
        // "tileIDs".
        int thrownTile = valueList[0];
        AppGameData.getInstance().showOnTable(thrownTile, false);
        AppGameData.getInstance().put2Table(thrownTile);
        Debug.Log("tile :" + thrownTile.ToString());
        value.Add("tileID", thrownTile);
        value.Add("tileIDs", valueList);
        
        AppGameData.getInstance()._lastThrowTile = thrownTile;
        AppGameData.getInstance()._lastThrowSeat = 1;

        List<object> actions = new List<object>();
        // Claims on the discard are evaluated for the local seat with inTile false, and the
        // "actions" key is present only when there is at least one.
        int actionCount = combineRelationAction(GameModel.SELF_SEAT,thrownTile, actions, false);
        if (actionCount != 0)
        {
            value.Add("actions", actions);
        }

        messageBase._messageValue = Json.Serialize(value);
        Debug.Log("mini json ouput(onActionThrow) : " + messageBase._messageValue);

        SendMessage(messageBase);

        Utilities.outputIntList(AppGameData.getInstance().NoDealTileIndexs);

        // With no claim available, a grab request is sent to the server right after the onthrow
        // message, so the local seat draws without user input.
        if (actionCount == 0 && LocalGameAgent.main.checkCanGrab(GameModel.SELF_SEAT))
        {
            sendActionToServer(LocalGameAgent.GRAB, new ArrayList());
        }
    }

    /// <summary>
    /// this api for check the action , show up the menu actions that the user can to do。 
    /// </summary>
    public static bool checkAndSendAction(int seat, int tile, bool inTile, bool checkHUAndDouble = true)
    {
        // combineRelationAction always runs for GameModel.SELF_SEAT; seat only fills the message's
        // "seat" field. Returns true exactly when a checkAction message was sent.
        List<object> actions = new List<object>();
        int actionCount = combineRelationAction(GameModel.SELF_SEAT, tile,actions, inTile, checkHUAndDouble);
        

        Debug.Log("count : " + actionCount.ToString() + ", actions:" + Json.Serialize(actions));
        if (actionCount > 0)
        {
            MessageBase msg = new MessageBase();
            msg._messageName = "Game.Message.checkAction";
            Dictionary<string, object> d = new Dictionary<string, object>();
            d.Add("type", "nextactions");
            d.Add("seat", seat);
            List<int> tilesids = new List<int>();

            // A single -1 fills "tileIDs".
            tilesids.Add(-1);
            d.Add("tileIDs", tilesids);

            d.Add("actions", actions);

            msg._messageValue = Json.Serialize(d);
            //  tileIDs are invalid in the message 

            Debug.Log("mini json output(checkAndSendAction) : " + msg._messageValue);
            SendMessage(msg);
            return true;
        }
        return false;
    }
    public static void onActionChi(IDictionary sgeData)
    {
        Debug.Log("==> onActionChi");
        Utilities.outputIntList(AppGameData.getInstance().NoDealTileIndexs);
        // value holds the other seat's own chi tiles; the discarded tile is added from
        // LastThrowTile to complete the meld.
        List<int> valueList = parseIntList(sgeData["value"] as List<object>);

        ArrayList meldTiles = new ArrayList(valueList.ToArray());
        AppGameData.getInstance().showOnTable(valueList, true, false);
        meldTiles.Add(AppGameData.getInstance().LastThrowTile);
        // Sorting puts the run in ascending order before it is sent. Example: [5,6] plus discard 4
        // gives [4,5,6].
        meldTiles.Sort();

        sendAction(1, LocalGameAgent.CHI, meldTiles);

        Utilities.outputIntList(AppGameData.getInstance().NoDealTileIndexs);
    }
    public static void onActionPeng(IDictionary sgeData)
    {
        Debug.Log("==> onActionPeng");
        Utilities.outputIntList(AppGameData.getInstance().NoDealTileIndexs);
        List<int> valueList = parseIntList(sgeData["value"] as List<object>);

        ArrayList meldTiles = new ArrayList(valueList.ToArray());
        AppGameData.getInstance().showOnTable(valueList, true, false);
        // The discard is appended after the other seat's two tiles, with no sorting.
        meldTiles.Add(AppGameData.getInstance().LastThrowTile);
        sendAction(1, LocalGameAgent.PENG, meldTiles);

        Utilities.outputIntList(AppGameData.getInstance().NoDealTileIndexs);
    }
    public static void onActionGang(IDictionary sgeData)
    {
        Debug.Log("==> onActionGang");
        Utilities.outputIntList(AppGameData.getInstance().NoDealTileIndexs);
        List<int> valueList = parseIntList(sgeData["value"] as List<object>);
        ArrayList meldTiles = new ArrayList(valueList.ToArray());
        // Groups of fewer than four tiles are drawn on the table; a four-tile group is sent
        // without showOnTable.
        if (meldTiles.Count < 4)
        {
            AppGameData.getInstance().showOnTable(valueList, true, false);
        }

        sendAction(1, LocalGameAgent.GANG, meldTiles);

        Utilities.outputIntList(AppGameData.getInstance().NoDealTileIndexs);
    }

    public static void onActionTing(IDictionary sgeData)
    {
        /*
        data	{
     * "value" : [23],	<List<int>>
     * "seat":0,	<number>
     * "type":"ting"	<string>
     * }
        */
        List<int> valueList = parseIntList(sgeData["value"] as List<object>);
        ArrayList meldTiles = new ArrayList(valueList.ToArray());

        List<object> actions = new List<object>();
        // Evaluates the local seat against the announced tile as a discard. Its action list is not
        // used here; this step only updates what combineRelationAction writes to AppGameData, such
        // as CountTing.
        combineRelationAction(GameModel.SELF_SEAT, (int)meldTiles[0], actions, false);
        sendAction(1, LocalGameAgent.TING, meldTiles);

        // The ting message goes out first, then the same event is handled as a throw of the same
        // tile.
        onActionThrow(sgeData);
    }
    public static void onActionHu(IDictionary sgeData)
    {

    }
    public static void onActionDouble(IDictionary sgeData)
    {
        // Chips here are 2^doubles * fan with no base bet. Example: doubles 2 and fan 3 give 4 * 3
        // = 12.
        IDictionary data = sgeData["value"] as Dictionary<string, object>;
        int doublesData = parseInt32(data, "doubles");
        int fanData = parseInt32(data, "fannum");
        AppGameData.getInstance().Player[1].Double = doublesData;
        AppGameData.getInstance().Player[1].Fan = fanData;
        ArrayList actionDoubleTiles = new ArrayList();
        actionDoubleTiles.Add(doublesData);
        int chips =  (int)Math.Pow(2, doublesData) * fanData;
        actionDoubleTiles.Add(chips);
        sendAction(1, LocalGameAgent.DOUBLE, actionDoubleTiles);
    }
    public static void onActionBadNews(IDictionary sgeData)
    {
        // Ignored until SseGameEvent2InitCard has set GAMING, which also covers events arriving
        // during a reset.
        if(AppGameData.getInstance()._gameState != GAME_STATE.GAMING)
        {
            Debug.LogError("current state is not gaming : " + AppGameData.getInstance()._gameState);
            return;
        }
        IDictionary data = sgeData["value"] as Dictionary<string, object>;
        int doublesData = parseInt32(data, "doubles");
        int fanData = parseInt32(data, "fannum");
        // if enemy had double
        if (AppGameData.getInstance().Player[1].hasDouble())
        {
            // A prior double raises the exponent by one and a prior fan adds 5, the same
            // adjustments combineRelationAction uses for the local seat.
            doublesData += 1;
        }
        //  if enemy had fan 
        if (AppGameData.getInstance().Player[1].hasFan())
        {
            fanData = fanData + 5;
        }
        AppGameData.getInstance().Player[1].Double = doublesData;
        AppGameData.getInstance().Player[1].Fan = fanData;

        ArrayList param = new ArrayList();
        GameController gameController = Singleton.getInstance("GameController") as GameController;
        // Money = 2^doubles * fan * BaseBet, capped by ChipsOnTable. Example: doubles 1 becomes 2,
        // fan 4 becomes 9, BaseBet 10 gives 4 * 9 * 10 = 360.
        int money = (int)Math.Pow(2, doublesData) * fanData * gameController.BaseBet;
        // can not pay more than chips on table
        if( money > MiscData.Instance().ChipsOnTable)
        {
            money = MiscData.Instance().ChipsOnTable;
        }
        param.Add(doublesData);
        param.Add(money);
        sendAction(1, LocalGameAgent.BADNEWS, param);
    }


    /// <summary>
    /// this api for parse the messagebase to ReqPlayAction 
    /// </summary>
    public static ReqPlayAction MessageBase2ReqPlayAction(MessageBase messageBase)
    {
        // Parses the local player's chosen action, applies it to LocalGameAgent and AppGameData,
        // and returns the server request. Returns null to drop an action the model rejects.
        Utilities.outputIntList(AppGameData.getInstance().NoDealTileIndexs);
        LocalGameAgent.main.getHandCards(GameModel.SELF_SEAT);
        Debug.Log("==> MessageBase2SseGameEvent");
        IDictionary data = Json.Deserialize(messageBase._messageValue as string) as Dictionary<string, object>;
        Debug.Log("data : " + Json.Serialize(data));

        // Only the first entry of "actions" is read. With an empty list the request carries only
        // an empty "value" and no "type".
        List<object> listData = data["actions"] as List<object>;
        int tile = 0;
        Dictionary<string, object> value = new Dictionary<string, object>();
        List<int> valueList = new List<int>();
        int seat = GameModel.SELF_SEAT;
        if (listData.Count > 0)
        {
            {

                IDictionary itemData = listData[0] as Dictionary<string, object>;
                string actionType = itemData["type"].ToString();
               
                switch(actionType)
                {
                    case LocalGameAgent.THROW :
                        // A throw is refused while the local seat still has a draw pending.
                        if (LocalGameAgent.main.checkCanGrab(GameModel.SELF_SEAT))
                        {
                            Debug.Log("zhe zhong zhuangkuang buneng zai dapai !");
                            return null;
                        }
                        tile = Int32.Parse(itemData["tileID"].ToString());
                        // playAction takes tile by ref, so the value recorded afterwards is
                        // whatever playAction leaves in it.
                        LocalGameAgent.main.playAction(GameModel.SELF_SEAT, PLAERACTIONTYPE.THROW, ref tile, 0);
                        valueList.Add(tile);
                        AppGameData.getInstance()._lastThrowTile = tile;
                        AppGameData.getInstance().put2Table(tile);
                        AppGameData.getInstance()._currentSeat = 1;
                        AppGameData.getInstance().LastActionSeat = GameModel.SELF_SEAT;
                        break;
                    case LocalGameAgent.CHI:
                        Utilities.playFemaleSoundEffect(enumGenderAction.chi, 0);
                        valueList = parseIntList(itemData["tileIDs"] as List<object>);
                        // A failed chi check is only logged; the meld is still applied.
                        if (!LocalGameAgent.main.checkChi(seat, AppGameData.getInstance()._lastThrowTile, new ArrayList(valueList.ToArray())))
                        {
                            Debug.Log("client sent a invalid CHI message!");
                        }

                        for (int k = 0; k < valueList.Count; k++)
                        {
                            AppGameData.getInstance().put2Table(valueList[k]);
                        }
                        // The smaller of the discard and the first chosen tile is passed as the
                        // run's lowest tile. Example: discard 4 with chosen [5,6] gives 4.
                        tile = (AppGameData.getInstance()._lastThrowTile < valueList[0]) ? AppGameData.getInstance()._lastThrowTile : valueList[0];
                        LocalGameAgent.main.playAction(seat, PLAERACTIONTYPE.CHI, ref AppGameData.getInstance()._lastThrowTile, tile);
                        LocalGameAgent.main.getHandCards(GameModel.SELF_SEAT);
                        // After a chi the local seat is offered follow-up options as if holding a
                        // drawn tile, with hu and double skipped.
                        checkAndSendAction(1, -1,true, false);
                        break;
                    case LocalGameAgent.PENG:
                        if (!LocalGameAgent.main.checkPeng(seat, AppGameData.getInstance()._lastThrowTile))
                        {
                            Debug.Log("client sent a invalid peng message!");
                        }
                        Utilities.playFemaleSoundEffect(enumGenderAction.peng, 0);

                        valueList = parseIntList(itemData["tileIDs"] as List<object>);
                        // Two copies of the chosen tile go to the table for a peng, and the local
                        // seat becomes the last thrower.
                        AppGameData.getInstance().put2Table(valueList[0]);
                        AppGameData.getInstance().put2Table(valueList[0]);
                        AppGameData.getInstance()._lastThrowSeat = GameModel.SELF_SEAT;
                        LocalGameAgent.main.playAction(seat, PLAERACTIONTYPE.PENG, ref AppGameData.getInstance()._lastThrowTile, 0);
                        LocalGameAgent.main.getHandCards(GameModel.SELF_SEAT);
                        checkAndSendAction(1, -1,true, false);
                        break;
                    case LocalGameAgent.GANG :
                        valueList = parseIntList(itemData["tileIDs"] as List<object>);
                        Debug.Log("gang tiles count: " + valueList.Count+", tile :"+ valueList[0].ToString());
                        if (!LocalGameAgent.main.checkGang(seat, valueList[0]))
                        {
                            Debug.Log("client sent a invalid GANG message!");
                        }
                        Utilities.playFemaleSoundEffect(enumGenderAction.gang, 0);

                        tile = valueList[0];
                        // The tile count picks the gang kind: 1 or 3 tiles give MINGGANG, with one
                        // or two table placements; 4 give ANGANG. Any other count calls no
                        // playAction.
                        if (valueList.Count == 1)
                        {
                            AppGameData.getInstance().put2Table(valueList[0]);
                            LocalGameAgent.main.playAction(seat, PLAERACTIONTYPE.MINGGANG, ref tile, 0);
                        }
                        else if(valueList.Count == 3)
                        {
                            AppGameData.getInstance().put2Table(valueList[0]);
                            AppGameData.getInstance().put2Table(valueList[0]);
                            LocalGameAgent.main.playAction(seat, PLAERACTIONTYPE.MINGGANG, ref tile, 0);
                        }
                        else if(valueList.Count == 4)
                        {
                            LocalGameAgent.main.playAction(seat, PLAERACTIONTYPE.ANGANG, ref tile, 0);
                        }

                        LocalGameAgent.main.getHandCards(GameModel.SELF_SEAT);
                        // LastGrabSeat is reset just before the check, so the follow-up grab
                        // request is sent whenever LocalGameAgent reports a draw is due.
                        AppGameData.getInstance().LastGrabSeat = -1;
                        if (LocalGameAgent.main.checkCanGrab(seat)&& AppGameData.getInstance().LastGrabSeat != seat)
                        {
                            AppGameData.getInstance().LastGrabSeat = seat;
                            sendActionToServer("grab", new ArrayList());
                        }
                            
                        break;
                    case LocalGameAgent.HU :
                        Utilities.playFemaleSoundEffect(enumGenderAction.hu, 0);
                        {
                            // When no draw is due the hu is checked on the current hand (-1); when
                            // a draw is due the last discard is checked and added to the request
                            // value.
                            tile = AppGameData.getInstance()._lastThrowTile;
                            if(!LocalGameAgent.main.checkCanGrab(seat))
                            {
                                tile = -1;
                            }else
                            {
                                valueList.Add(tile);
                            }
                            
                            if (!LocalGameAgent.main.checkHu(seat, tile))
                            {
                                Debug.Log("client sent a ZHAHU message!");
                                return null;
                            }
                        }
                        break;
                    case LocalGameAgent.DOUBLE:
                        {
                            // Double uses the same tile choice as hu and is refused unless hu is
                            // currently possible.
                            tile = AppGameData.getInstance()._lastThrowTile;
                            if (!LocalGameAgent.main.checkCanGrab(seat))
                            {
                                tile = -1;
                            }
                            if (!LocalGameAgent.main.checkHu(seat,tile))
                            {
                                Debug.Log("client senta zha hu message!");
                                return null;
                            }

                            // The double count is raised before the sound is chosen, so the effect
                            // name ends in the new level.
                            AppGameData.getInstance().Player[seat].Double += 1;
                            Utilities.playFemaleSoundEffect(enumGenderAction.adouble, AppGameData.getInstance().Player[seat].Double);
                            string doubleEffect = FanEnum.doublePre + AppGameData.getInstance().Player[seat].Double;
                            Debug.Log("double follow sound " + doubleEffect);
                            SoundManager.sharedInstance.concurrentPlayEffect(doubleEffect);
                        }
                        break;
                    case LocalGameAgent.TING:
                        {
                            Debug.Log("action : " + Json.Serialize(itemData));
                            tile = Int32.Parse(itemData["tileID"].ToString());
                            valueList = new List<int>();
                            valueList.Add(tile);
                            int count = 0;
                            // The declared tile must be among the call entries from
                            // getCallDataInfo. The seat is then marked Ting, the tile is thrown,
                            // the TING action played, and every winning index is saved in
                            // TingTiles.
                            if (LocalGameAgent.main.checkTing(seat, tile, ref count))
                            {
                                List<LocalGameAgent.CallData> listCallData = LocalGameAgent.main.getCallDataInfo(seat, count);
                                for (int m = 0; m < listCallData.Count; m++)
                                {
                                    if (listCallData[m].tileId == tile)
                                    {
                                        AppGameData.getInstance().Player[seat].Ting = true;
                                        if (AppGameData.getInstance().checkTTing(seat))
                                        {
                                            AppGameData.getInstance().Player[seat].TTing = true;
                                        }

                                        LocalGameAgent.main.playAction(seat, PLAERACTIONTYPE.THROW, ref tile, 0);
                                        AppGameData.getInstance()._lastThrowTile = tile;
                                     
                                        AppGameData.getInstance().LastActionSeat = GameModel.SELF_SEAT;
                                        LocalGameAgent.main.playAction(seat, PLAERACTIONTYPE.TING, ref tile, 0);
                                        for (int ll = 0; ll < listCallData[m].callFans.Count; ll++)
                                        {
                                            if (listCallData[m].callFans[ll] > 0)
                                            {
                                                Debug.Log("ting tiles :" + ll);
                                                AppGameData.getInstance().Player[seat].TingTiles.Add(ll);
                                            }
                                        }
                                        break;
                                    }
                                }
                            }else
                            {
                                // A failed ting check drops the action. A tile that passes
                                // checkTing but matches no call entry still produces a request,
                                // but nothing is applied.
                                Debug.Log("client senta zha ting message!");
                                return null;
                            }
                        }
                        break;
                    case LocalGameAgent.PASS :
                        // Pass and grab both turn into GRAB when a draw is due and this seat has
                        // not already grabbed. Otherwise the original type is kept. When no draw
                        // is due, the action is dropped.
                        if (LocalGameAgent.main.checkCanGrab(seat))
                        {
                            if (AppGameData.getInstance().LastGrabSeat != seat)
                            {
                                AppGameData.getInstance().LastGrabSeat = seat;
                                actionType = LocalGameAgent.GRAB;
                            }
                        }else
                        {
                            return null;
                        }
                        break;
                    case LocalGameAgent.GRAB :
                        if (LocalGameAgent.main.checkCanGrab(seat))
                        {
                            if (AppGameData.getInstance().LastGrabSeat != seat)
                            {
                                AppGameData.getInstance().LastGrabSeat = seat;
                                actionType = LocalGameAgent.GRAB;
                            }
                        }else
                        {
                            return null;
                        }
                        break;
                }
                // Uses the possibly rewritten actionType, so PASS can leave here as GRAB.
                value.Add("type", actionType);
            }
        }
        value.Add("value", valueList);

        ReqPlayAction reqPlayAction = new ReqPlayAction();
        // instId ties the request to the current game instance held in AppGameData.
        reqPlayAction.instId = AppGameData.getInstance()._instId;
        reqPlayAction.data = Json.Serialize(value);
        LocalGameAgent.main.getHandCards(GameModel.SELF_SEAT);
        Debug.Log("inst_id:" + AppGameData.getInstance()._instId + ",mini json Data : " + reqPlayAction.data);
        return reqPlayAction;
    }

    public static void onActionGrab(IDictionary sgeData)
    {
        Debug.Log("==> onActionGrab seat is robot");
        Utilities.outputIntList(AppGameData.getInstance().NoDealTileIndexs);
        MessageBase messageBase = new MessageBase();
        messageBase._messageName = "Game.Message.grab";
        Dictionary<string, object> value = new Dictionary<string, object>();
        value.Add("type", "nextactions");
        value.Add("seat", 1);

        Dictionary<string, object> action = new Dictionary<string, object>();
        action.Add("type", "grab");


        // The value list holds flower tiles drawn with the grab. When it is non-empty, a grab
        // action is added to the message.
        List<int> gangFlowers = parseIntList(sgeData["value"] as List<object>);
        if (gangFlowers.Count > 0)
        {
            List<object> actions = new List<object>();
            actions.Add(action);
            value.Add("actions", actions);
            foreach (int flower in gangFlowers)
            {
                // Only indexes within 0 to MAX_TILE_TYPE - 1 are recorded on Player[1] and drawn,
                // but every value is still echoed in "tileIDs".
                if (flower >= 0 && flower < LocalGameAgent.MAX_TILE_TYPE)
                {
                    AppGameData.getInstance().Player[1].FlowerTiles.Add(flower);
                    AppGameData.getInstance().showOnTable(flower, true);
                }
            }
        }
        else
        {
            // With no flowers, "tileIDs" is [-1].
            gangFlowers.Add(-1);
        }

        // Each grab by the other seat takes one tile off the undealt count and marks that seat as
        // both last grabber and last actor.
        AppGameData.getInstance().NoDealCount -= 1;
        AppGameData.getInstance().LastGrabSeat = 1;
        AppGameData.getInstance().LastActionSeat = 1;
        value.Add("tileIDs", gangFlowers);

        messageBase._messageValue = Json.Serialize(value);

        Debug.Log("mini json output(onActionGrab) : " + messageBase._messageValue);

        SendMessage(messageBase);
        Utilities.outputIntList(AppGameData.getInstance().NoDealTileIndexs);
    }
  

    public static void onActionEvent(IDictionary sgeData)
    {
        Debug.Log("==> onActionEvent");
        // Action events nest their payload under "data", and most handlers receive that inner
        // dictionary.
        IDictionary tmpData = sgeData["data"] as Dictionary<string, object>;
        if (tmpData["type"].ToString() == LocalGameAgent.THROW)
        {
            onActionThrow(tmpData);
        }
        else if (tmpData["type"].ToString() == LocalGameAgent.CHI)
        {
            onActionChi(tmpData);
        }
        else if (tmpData["type"].ToString() == LocalGameAgent.PENG)
        {
            onActionPeng(tmpData);
        }
        else if(tmpData["type"].ToString() == LocalGameAgent.GANG)
        {
            onActionGang(tmpData);
        }
        else if (tmpData["type"].ToString() == LocalGameAgent.TING)
        {
            onActionTing(tmpData);
        }
        else if (tmpData["type"].ToString() == LocalGameAgent.GRAB)
        {
            onActionGrab(tmpData);
        }
        else if (tmpData["type"].ToString() == LocalGameAgent.DOUBLE)
        {
            onActionDouble(tmpData);
        }
        else if (tmpData["type"].ToString() == LocalGameAgent.HU)
        {
            // The hu branch passes the outer event rather than tmpData, unlike every other branch.
            onActionHu(sgeData);
        }
        else
        {
            Debug.Log("error: onActionEvent, not found action! action : " + tmpData["type"].ToString());
        }

    }

    public static void SseGameEvent2ClientJson(SseGameEvent sge)
    {
        Debug.Log("==> SseGameEvent2ClientJson , data : " + sge.data);
        // The top-level "type" selects the handler. Types not listed fall through the switch with
        // no effect.
        IDictionary sgeData = Json.Deserialize(sge.data) as Dictionary<string, object>;
        switch(sgeData["type"].ToString())
        {
            case LocalGameAgent.DEAL :
                SseGameEvent2InitCard(sgeData);
                break;
            case LocalGameAgent.THROW :
                onActionThrow(sgeData);
                break;
            case LocalGameAgent.ACTION:
                onActionEvent(sgeData);
                break;
            case LocalGameAgent.RESULT:
                onActionResult(sgeData);
                break;
            case LocalGameAgent.BADNEWS:
                onActionBadNews(sgeData);
                break;
            
        }
    }


    public static void SendMessage(MessageBase mb)
    {
        // Logs _messageValue.ToString() before pushing, so every message sent through here must
        // have a non-null value.
        Debug.LogWarning("Message : "+mb._messageName+", value"+mb._messageValue.ToString());
        GameServer.Instance().pushMessage(mb);
    }

    public static MessageBase geneActionMessageBase(int seat,string actionType, ArrayList tileIDs)
    {
        Debug.Log(" geneActionMessageBase : 1");
        MessageBase messageBase = new MessageBase();
        // Builds the "nextactions" payload for seat, with the seat written as a string, then picks
        // per action type where the tiles go.
        messageBase._messageName = "Game.Message.nextactionc";
        Debug.Log(" geneActionMessageBase : 2");
        System.Collections.Generic.Dictionary<string, object> value = new System.Collections.Generic.Dictionary<string, object>();
        value.Add("type", "nextactions");
        value.Add("seat", seat.ToString());
        Debug.Log(" geneActionMessageBase : 3");
        System.Collections.Generic.Dictionary<string, object> action = new System.Collections.Generic.Dictionary<string, object>();
        action.Add("type", actionType);
        List<int> listIntTiles  = new List<int>();
        Debug.Log(" geneActionMessageBase : 4");
        System.Collections.Generic.List<object> actions = new System.Collections.Generic.List<object>();

        if (actionType == LocalGameAgent.GRAB)
        {
            Debug.Log(" geneActionMessageBase : 5");
            messageBase._messageName = "Game.Message.grab";
            // A grab becomes a "Game.Message.grab" message: the last entry of tileIDs is treated
            // as the drawn tile and checked with inTile true. Its tiles go at the top level, and
            // the action dictionary carries only its type.
            combineRelationAction(GameModel.SELF_SEAT,(int)tileIDs[tileIDs.Count - 1], actions, true);
            value.Add("tileIDs", Utilities.parseArrayList2IntList(tileIDs));

            Debug.Log(" geneActionMessageBase : 6");
        }else if(actionType == LocalGameAgent.TING)
        {
            action.Add("tileIDs", Utilities.parseArrayList2IntList(tileIDs));
            Debug.Log(" geneActionMessageBase : 7");
        }else if(actionType == LocalGameAgent.GANG)
        {
            action.Add("tileIDs",Utilities.parseArrayList2IntList(tileIDs));
            Debug.Log(" geneActionMessageBase : 8");
        }else if(actionType == LocalGameAgent.DOUBLE)
        {
            action.Add("tileIDs",Utilities.parseArrayList2IntList(tileIDs));
            Debug.Log(" geneActionMessageBase : 9");
        }else if(actionType == LocalGameAgent.HU)
        {
            // Hu expects tileIDs[0] to be an ArrayList of hand tiles and an optional tileIDs[1]
            // holding the combo ids, as built in onActionResult.
            action.Add("tileIDs", Utilities.parseArrayList2IntList(tileIDs[0] as ArrayList));
            if(tileIDs.Count > 1)
            {
                action.Add("comboCards", tileIDs[1]);
            }
            
            Debug.Log(" geneActionMessageBase : 10");
        } else
        {
            //  BADNEWS LocalGameAgent.CHI, LocalGameAgent.PENG、、 LocalGameAgent.PASS
            if (tileIDs.Count == 1)
            {
                // Remaining types use the same rule as sendActionToServer: one tile gives
                // "tileID", other counts give a "tileIDs" list. Example: BADNEWS with [doubles,
                // money] uses "tileIDs".
                action.Add("tileID", (int)tileIDs[0]);
            }
            else
            {
                for (int i = 0; i < tileIDs.Count; i++)
                {
                    listIntTiles.Add((int)tileIDs[i]);
                }
                action.Add("tileIDs", listIntTiles);
            }
            Debug.Log(" geneActionMessageBase : 11");
        }
        Debug.Log(" geneActionMessageBase : 12");
        actions.Add(action);

        value.Add("actions", actions);
        messageBase._messageValue = Json.Serialize(value);

        Debug.Log("mini json output : " + messageBase._messageValue);
        return messageBase;
    }

    public static void sendAction(int seat, string actionType, ArrayList tileIDs)
    {
        Debug.Log("111");
        //  send clientMsg to controller
        MessageBase msg = geneActionMessageBase(seat,actionType, tileIDs);
        // Goes to pushMessage, the same path as SendMessage, but without its log line.
        GameServer.Instance().pushMessage(msg);
    }
}
