/*
 * Runs a two-seat mahjong round locally, with seat 0 for the human player and seat 1 for a robot
 * driven by LocalGameAgent's AI. startGame deals both hands, and InitCards then picks the dealer,
 * gives the dealer an extra tile, sends the player's hand as an initcard message and replaces
 * flowers for both seats. After that, player moves arrive as JSON through onMsg and robot moves
 * come from NotifyRobot. Each side's throw, grab, meld or win leads straight into the other side's
 * turn through actionThrow, actionGrab, actionOthers and onHu. Shared state lives in the
 * AppGameData singleton (seats, last thrown tile, NoDealTileIndexs counts, hu scoring) and in this
 * class's tile fields, which are passed by ref into LocalGameAgent.playAction. Because delayAction
 * runs its callback at once, a whole exchange of turns can unfold inside one call chain.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using MiniJSON;
public class LocalGame
{
    /// <summary>
    /// Chips per fan in a robot win: the final nFan is multiplied by this, so 5 fan gives 50000
    /// before doubling or capping.
    /// </summary>
    public const int BASE_CHIPS_PERFAN = 10000;

    public const int ROBOT_SEAT = 1; // 服务器位置
    /// <summary>
    /// Seat index of the human; onHu finds the losing seat as (seat+1)%2, so only seats 0 and 1 fit
    /// that arithmetic.
    /// </summary>
    public const int PLAYER_SEAT = 0;

    /// <summary>
    /// Created on the first read of main; the constructor does no setup, so all round state comes
    /// from startGame.
    /// </summary>
    static LocalGame _instance;

    /// <summary>
    /// Tile being discarded; it is passed by ref to playAction for THROW.
    /// </summary>
    int _throwTile = 0;
    /// <summary>
    /// Last flower-replacement result, handed as the final argument to every playAction GRAB and
    /// THROW; only checkHuaTile assigns it.
    /// </summary>
    int _buHuaTile = 0;
    /// <summary>
    /// Receives by ref the tile drawn by each playAction GRAB and is read right after each draw.
    /// </summary>
    int _latestGrabTile = 0;


    public LocalGame()
    {
    }
    //使用这个属性
    public static LocalGame main
    {
        // Lazily creates the single shared instance on first access.
        get
        {
            if (_instance == null)
            {
                _instance = new LocalGame();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Seat of the last hu, -1 before any win; InitCards makes that seat the next dealer.
    /// </summary>
    int _lastWinSeat = -1;
    /// <summary>
    /// Handles a player message whose JSON holds an "actions" array. Entries run in order and each
    /// entry's "type" picks the handler. Nothing happens unless Gaming is set and the state is
    /// GAME_STATUS_GAMING.
    /// </summary>
    public void onMsg(MessageBase mb)
    {
        Debug.Log("onMsg....");

        if (!AppGameData.getInstance().Gaming)
            return;
        Debug.Log("onMsg.... 1");

        LocalGameAgent.main.getHandCards(PLAYER_SEAT);

        Debug.Log(" (onNextActionC) : " + mb._messageValue);
        if (AppGameData.getInstance()._gameState != AppGameData.GAME_STATUS_GAMING)
        {
            Debug.Log("--game state is not gaming, you must start game first!----"); 
            return;
         }
        Debug.Log("onMsg.... 2");

        // Expects _messageValue to be a JSON string with an "actions" list of objects, each
        // carrying a "type" key.
        IDictionary dict = Json.Deserialize(mb._messageValue as string) as Dictionary<string, object>;
        List<object> actions = (List<object>)dict["actions"];

        Debug.Log("mini json output(onNextActionC) : " + actions.Count);
        for (int i = 0; i < actions.Count; i++)
        {
            IDictionary actionIDict = actions[i] as Dictionary<string, object>;
            string actionType = actionIDict["type"].ToString();
            Debug.Log("type : " + actionType);
            switch (actionType)
            {
                case "throw":
                    Debug.LogWarning("throw a card: " + actionIDict["tileID"].ToString());
                    // ToString followed by Int32.Parse accepts the ID whether the JSON held it as
                    // a number or as a string, e.g. 12 or "12".
                    _throwTile = Int32.Parse(actionIDict["tileID"].ToString());
                    actionThrow(PLAYER_SEAT, _throwTile);
                    break;
                case "chi":
                    Utilities.playFemaleSoundEffect(enumGenderAction.chi, PLAYER_SEAT);
                    actionOthers(PLAYER_SEAT, actionType, actionIDict);
                    break;
                case "peng":
                    Utilities.playFemaleSoundEffect(enumGenderAction.peng, PLAYER_SEAT);
                    actionOthers(PLAYER_SEAT, actionType, actionIDict);
                    break;
                case "gang":
                    Utilities.playFemaleSoundEffect(enumGenderAction.gang, PLAYER_SEAT);
                    actionOthers(PLAYER_SEAT, actionType, actionIDict);
                    break;
                case "hu":
                    Utilities.playFemaleSoundEffect(enumGenderAction.hu, PLAYER_SEAT);
                    // A player hu adds 5 fan when the player hasFan, then settles using the last
                    // thrown tile as the winning tile; HuData.Chips is not recomputed in this
                    // branch, so onHu moves whatever amount it already holds.
                    if (AppGameData.getInstance().Player[PLAYER_SEAT].hasFan())
                        AppGameData.getInstance().HuData.Hu.nFan += 5;
                    AppGameData.getInstance().HuData.Double = AppGameData.getInstance().Player[PLAYER_SEAT].Double;
                    onHu(PLAYER_SEAT, AppGameData.getInstance()._lastThrowTile);
                    break;
                case "double":
                    // Post-increment: double1 keeps the old count while Player.Double rises by
                    // one, e.g. 1 becomes 2 with double1 left at 1.
                    int double1 = AppGameData.getInstance().Player[PLAYER_SEAT].Double++;
                    AppGameData.getInstance().HuData.Double = AppGameData.getInstance().Player[PLAYER_SEAT].Double;
                    AppGameData.getInstance().HuData.Flowers = AppGameData.getInstance().Player[PLAYER_SEAT].FlowerTiles;
                    AppGameData.getInstance().HuData.Hu.nFan = AppGameData.getInstance().Player[PLAYER_SEAT].Fan;
                    Utilities.playFemaleSoundEffect(enumGenderAction.adouble, AppGameData.getInstance().HuData.Double);

                    // The follow-up sound key is FanEnum.doublePre followed by the new double
                    // count.
                    string tmpDoubleString = FanEnum.doublePre + AppGameData.getInstance().HuData.Double;
                    Debug.Log("double follow sound " + tmpDoubleString);
                    SoundManager.sharedInstance.concurrentPlayEffect(tmpDoubleString);

                    ArrayList doubleMsgList = new ArrayList();
                    int tmpDoublenFan = AppGameData.getInstance().HuData.Hu.nFan;
                    // Builds the payout estimate. The exponent is the old count, plus one when
                    // hasDouble; the base is Player.Fan, plus 5 when hasFan. Example: old count 1
                    // with hasDouble, Fan 3 with hasFan gives 2^2 * 8 = 32.
                    if (AppGameData.getInstance().Player[PLAYER_SEAT].hasDouble())
                        double1++;
                    if (AppGameData.getInstance().Player[PLAYER_SEAT].hasFan())
                        tmpDoublenFan += 5;
                    int tmpDoubleOutChips = (int)Math.Pow(2, double1) * tmpDoublenFan;  // pow 返回double

                    // The message carries the new double count, not the exponent used above,
                    // followed by the estimate.
                    double1 = AppGameData.getInstance().Player[PLAYER_SEAT].Double;
                    doubleMsgList.Add(double1);
                    doubleMsgList.Add(tmpDoubleOutChips);

                    MJMessageHelper.sendAction(PLAYER_SEAT, actionType, doubleMsgList);

                    // If the player's hand is still short a tile, the double came on the
                    // opponent's discard: claims on _lastThrowTile are offered, and the player
                    // draws when none apply. Otherwise the player holds a full hand and, unless in
                    // ting, is offered self actions with tile -1.
                    if (LocalGameAgent.main.checkCanGrab(PLAYER_SEAT))
                    {
                        Debug.Log("you can grab, doule is others discard tile!");
                        if (!MJMessageHelper.checkAndSendAction(AppGameData.getInstance().LastActionSeat, 
                                                                AppGameData.getInstance()._lastThrowTile, false, false))
                            actionGrab(PLAYER_SEAT);
                    }
                    else
                    {
                        Debug.Log("this process if has ting and others");
                        if (!AppGameData.getInstance().Player[PLAYER_SEAT].Ting )
                        {
                            if (!MJMessageHelper.checkAndSendAction(AppGameData.getInstance().LastActionSeat, -1, true, false))
                            {
                                Debug.Log("no actions ,waiting for player throw a tile!");
                            }
                            else
                            {
                                Debug.Log("actions : waiting for player take a action!");
                            }

                        }
                    }
                    break;
                case "ting":
                    actionOthers(PLAYER_SEAT, actionType, actionIDict);
                    break;
                case "pass":
                    Debug.Log("type = " + actionType + ", will be grab a Tile");
                    // A pass on the opponent's discard makes the player draw the next tile.
                    actionGrab(PLAYER_SEAT);
                    break;

            }
        }

        LocalGameAgent.main.getHandCards(PLAYER_SEAT);
    }

    /// <summary>
    /// Ends the round for seat. checkHu only picks which line is logged; in both outcomes the
    /// winner gains HuData.Chips and the other seat loses the same amount. Gaming is then cleared,
    /// so onMsg ignores further input.
    /// </summary>
    void onHu(int seat, int tile)
    {
        if (LocalGameAgent.main.checkHu(seat, tile))
        {
            Debug.Log("seat : " + seat + " HU LA!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
        }
        else {
            Debug.Log("seat : " + seat + " !!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!ZHA HU LA#######");
        }

        _lastWinSeat = seat;
        AppGameData.getInstance().Player[seat].LocalChips += AppGameData.getInstance().HuData.Chips;
        AppGameData.getInstance().Player[(seat+1)%2].LocalChips -= AppGameData.getInstance().HuData.Chips;
        AppGameData.getInstance().Gaming = false;
    }

    /// <summary>
    /// Order matters here: reset, then GAME_STATUS_INIT_CARD and agent init, then both hands, and
    /// only then InitCards, which deals the dealer's extra tile. With ConfigForDebug.m_debugFlag
    /// the player's hand comes from ConfigForDebug.initHands, one count per tile type up to
    /// MAX_TILE_TYPE; the robot hand is always dealt by the agent.
    /// </summary>
    public void startGame()
    {
        Debug.LogWarning("=====================startGame==========================");
        AppGameData.getInstance().reset();

        AppGameData.getInstance()._gameState = AppGameData.GAME_STATUS_INIT_CARD;
        LocalGameAgent.main.initGame();

        // Built every time, but only read when the debug flag is set.
        ArrayList debugInitHands = new ArrayList();
        for (int i = 0; i < LocalGameAgent.MAX_TILE_TYPE; i++)
        {
            debugInitHands.Add(ConfigForDebug.initHands[i]);
        }

        if (ConfigForDebug.m_debugFlag)
        {
            LocalGameAgent.main.initHands(PLAYER_SEAT, debugInitHands);
        }
        else
        {
            LocalGameAgent.main.initHandCards(PLAYER_SEAT);
        }

        LocalGameAgent.main.initHandCards(ROBOT_SEAT);

        InitCards();
    }


    /// <summary>
    /// Asks the AI for the robot's reply to actionType on tile and carries it out. doAIAction fills
    /// action by ref, and a false result aborts. Only THROW (a player discard) and GRAB (a robot
    /// draw) lead to moves; for CHI, PENG or MINGGANG by the player the AI is only informed.
    /// Several branches end in actionThrow or actionGrab, which reach NotifyRobot or the player
    /// again, so play continues inside this call.
    /// </summary>
    void NotifyRobot(int actionType, int tile)
    {
        Utilities.outputIntList(AppGameData.getInstance().NoDealTileIndexs);
        ArrayList robotHands = LocalGameAgent.main.getAIHandCards(ROBOT_SEAT);
        robotHands = LocalGameAgent.main.getHandCards(ROBOT_SEAT);
        Debug.Log("-------------------> enter notify robot : " + actionType + ", tile :" + tile);
        AIACTION action = new AIACTION();
        ArrayList tiles = new ArrayList();
        if (!LocalGameAgent.main.doAIAction(ROBOT_SEAT, actionType, tile, ref action))
        {
            Debug.Log("actionType : " + actionType + ", tile : " + tile + "seat : " + ROBOT_SEAT);
            return;
        }
        if (actionType == PLAERACTIONTYPE.THROW || actionType == PLAERACTIONTYPE.GRAB)
        {
            Debug.Log("robot action is : " + action.type);
            switch (action.type)
            {
                // Ready: marks the robot as ting (and TTing when checkTTing passes), records it
                // with the agent, tells the client, then throws tile1 as the ting discard.
                case (AI_ACTION_TYPE.READY):
                    Debug.Log("robot ready action : " + action.tile1);
                    AppGameData.getInstance().Player[ROBOT_SEAT].Ting = true;
                    if (AppGameData.getInstance().checkTTing(ROBOT_SEAT))
                        AppGameData.getInstance().Player[ROBOT_SEAT].TTing = true;
                    LocalGameAgent.main.playAction(ROBOT_SEAT, PLAERACTIONTYPE.TING, ref action.tile1, 0);

                    tiles.Add(action.tile1);
                    MJMessageHelper.sendAction(ROBOT_SEAT, "ting", tiles);

                    delayAction(() => { actionThrow(ROBOT_SEAT, action.tile1); });
                    break;
                case (AI_ACTION_TYPE.DISCARD):
                    Debug.Log("robot Action is Discard , tile : " + action.tile1);
                    delayAction(() => {  actionThrow(ROBOT_SEAT, action.tile1);  });
                    break;
                case (AI_ACTION_TYPE.KONG):
                    Debug.Log("gang : " + tile + ", action.tile1 : " + action.tile1);
                    // Counts the copies of tile1 in the hand read before the move. Four copies
                    // mean a concealed kong, reported as four 0 IDs so the tile is not shown;
                    // fewer mean an exposed kong, e.g. three held copies plus the discard.
                    for (int j = 0; j < (int)robotHands[action.tile1]; j++)
                    {
                        tiles.Add(action.tile1);
                    }
                    if (tiles.Count == 4)
                    {
                        tiles.Clear();
                        for (int j = 0; j < 4; j++)
                        {
                            tiles.Add(0);
                        }
                    }

                    robotHands = LocalGameAgent.main.getHandCards(ROBOT_SEAT);
                    if (tiles.Count == 4)
                    {
                        //暗杠
                        LocalGameAgent.main.playAction(ROBOT_SEAT, PLAERACTIONTYPE.ANGANG, ref action.tile1, 0);
                    }
                    else
                    {
                        //明杠
                        AppGameData.getInstance().NoDealTileIndexs[action.tile1] = 0;
                        // For an exposed kong every copy of tile1 is now visible, so its unseen
                        // count was set to 0 just before this move.
                        LocalGameAgent.main.playAction(ROBOT_SEAT, PLAERACTIONTYPE.MINGGANG, ref action.tile1, 0);
                    }
                    robotHands = LocalGameAgent.main.getHandCards(ROBOT_SEAT);
                    MJMessageHelper.sendAction(ROBOT_SEAT, "gang", tiles);
                    // A kong needs a replacement tile. actionGrab for the robot already calls
                    // NotifyRobot with the drawn tile, and this decision's nextType is handled
                    // after that returns.
                    actionGrab(ROBOT_SEAT);
                    Debug.Log("robot next action is " + action.nextType);
                    if (action.nextType == AI_ACTION_TYPE.DISCARD)
                    {
                        actionThrow(ROBOT_SEAT, action.nextTile);
                    }
                    else if (action.nextType == AI_ACTION_TYPE.READY)
                    {
                        tiles.Clear();
                        // tile is reassigned so the closure below throws nextTile; delayAction
                        // runs it at once.
                        tile = action.nextTile;
                        tiles.Add(tile);
                        MJMessageHelper.sendAction(ROBOT_SEAT, "ting", tiles);
                        delayAction(() => {  actionThrow(ROBOT_SEAT, tile);  });
                        Debug.Log("action : " + action.nextType + ", nextTile :" + action.nextTile);
                    }
                    else
                    {
                        Debug.Log("action : " + action.nextType + ", nextTile :" + action.nextTile);
                    }

                    break;
                case (AI_ACTION_TYPE.PUNG):
                    Debug.Log("botot action is peng , tile :" + action.tile1);
                    tiles.Add(action.tile1);
                    tiles.Add(action.tile1);
                    tiles.Add(action.tile1);

                    // The two copies from the robot's hand become visible, so their unseen count
                    // drops by 2; the discard is the third tile.
                    AppGameData.getInstance().NoDealTileIndexs[action.tile1] -= 2;
                    // PENG is played on the discarded tile passed by ref, not on tile1.
                    LocalGameAgent.main.playAction(ROBOT_SEAT, PLAERACTIONTYPE.PENG, ref tile, 0);
                    MJMessageHelper.sendAction(ROBOT_SEAT, "peng", tiles);
                    Debug.Log("robot next action is " + action.nextType);
                    if (action.nextType == AI_ACTION_TYPE.DISCARD)
                    {
                        actionThrow(ROBOT_SEAT, action.nextTile);
                    }
                    else if (action.nextType == AI_ACTION_TYPE.READY)
                    {
                        tiles.Clear();
                        tile = action.nextTile;
                        tiles.Add(tile);
                        // For a ting after a pung, nextTile is recorded as LastThrowTile before it
                        // is thrown.
                        AppGameData.getInstance().LastThrowTile = tile;
                        MJMessageHelper.sendAction(ROBOT_SEAT, "ting", tiles);
                        delayAction(() => { actionThrow(ROBOT_SEAT, tile); });
                        Debug.Log("action : " + action.nextType + ", nextTile :" + action.nextTile);
                    }
                    else
                    {
                        Debug.Log("action : " + action.nextType + ", nextTile :" + action.nextTile);
                    }
                    break;
                case (AI_ACTION_TYPE.CHOW):
                    Debug.Log("robot action is chi , tile1 :" + action.tile1.ToString() + "tile2 : " + action.tile2.ToString());
                    tiles.Add(action.tile1);
                    // Only tile1 and tile2 come from the robot's hand, so only they lose an unseen
                    // count. Sorting them with the discard gives the run's lowest tile as the CHI
                    // start, e.g. discard 5 with 3 and 4 gives [3,4,5] and start 3.
                    AppGameData.getInstance().NoDealTileIndexs[action.tile1]--;
                    AppGameData.getInstance().NoDealTileIndexs[action.tile2]--;
                    tiles.Add(action.tile2);
                    tiles.Add(tile);
                    tiles.Sort();
                    Debug.Log("tile: " + tile + ", chi : " + tiles[0] + ", " + tiles[1] + ", " + tiles[2]);

                    LocalGameAgent.main.playAction(ROBOT_SEAT, PLAERACTIONTYPE.CHI, ref tile, (int)tiles[0]);
                    MJMessageHelper.sendAction(ROBOT_SEAT, "chi", tiles);

                    if (action.nextType == AI_ACTION_TYPE.DISCARD)
                    {
                        actionThrow(ROBOT_SEAT, action.nextTile);
                    }
                    else if (action.nextType == AI_ACTION_TYPE.READY)
                    {
                        tiles.Clear();
                        tile = action.nextTile;
                        tiles.Add(tile);
                        AppGameData.getInstance().LastThrowTile = tile;
                        MJMessageHelper.sendAction(ROBOT_SEAT, "ting", tiles);
                        actionThrow(ROBOT_SEAT, tile);
                        Debug.Log("action : " + action.nextType + ", nextTile :" + action.nextTile);
                    }
                    else
                    {
                        Debug.Log("action : " + action.nextType + ", nextTile :" + action.nextTile);
                    }

                    Debug.Log("robot next action is " + action.nextType);

                    break;
                case (AI_ACTION_TYPE.WIN):
                    // Scoring runs only if checkHu confirms the win; onHu below is called either
                    // way.
                    if (LocalGameAgent.main.checkHu(ROBOT_SEAT, tile))
                    {
                        // Fan build-up: the base comes from getHUInfo, then +32 for TIAN_TING or
                        // +1 for plain ting, +1 for self-draw when the robot made the last action,
                        // and +5 when hasFan.
                        AppGameData.getInstance().HuData.Hu = LocalGameAgent.main.getHUInfo(ROBOT_SEAT);
                        if (AppGameData.getInstance().Player[ROBOT_SEAT].Ting)
                        {
                            if (AppGameData.getInstance().Player[ROBOT_SEAT].TTing)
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

                        if (AppGameData.getInstance().LastActionSeat == ROBOT_SEAT)
                        {
                            AppGameData.getInstance().HuData.Hu.fanDetail.Add(FanEnum.SELF_DRAW);
                            AppGameData.getInstance().HuData.Hu.nFan += 1;
                        }

                        AppGameData.getInstance().HuData.Flowers = AppGameData.getInstance().Player[ROBOT_SEAT].FlowerTiles;
                        AppGameData.getInstance().HuData.SelfDraw = false;
                        if (AppGameData.getInstance().LastActionSeat == ROBOT_SEAT)
                            AppGameData.getInstance().HuData.SelfDraw = true;

                        if (AppGameData.getInstance().Player[ROBOT_SEAT].hasFan())
                            AppGameData.getInstance().HuData.Hu.nFan += 5;

                        AppGameData.getInstance().HuData.Double = 0;
                        // Example: 3 base fan with ting and self-draw is 5 fan, which is 50000
                        // chips, or 100000 with hasDouble. If the player holds only 80000
                        // LocalChips, the win is capped at 80000.
                        int chips = AppGameData.getInstance().HuData.Hu.nFan * BASE_CHIPS_PERFAN;
                        if (AppGameData.getInstance().Player[ROBOT_SEAT].hasDouble())
                        {
                            chips *= 2;
                        }
                        AppGameData.getInstance().HuData.Chips = chips;
                        if (AppGameData.getInstance().HuData.Chips > AppGameData.getInstance().Player[PLAYER_SEAT].LocalChips)
                        {
                            AppGameData.getInstance().HuData.Chips = AppGameData.getInstance().Player[PLAYER_SEAT].LocalChips;
                            chips = AppGameData.getInstance().HuData.Chips;
                        }
                        // A win right after the robot's own draw is passed to checkTDRHu as true;
                        // a win on a discard is passed as false.
                        if (actionType == PLAERACTIONTYPE.GRAB)
                        {
                            AppGameData.getInstance().checkTDRHu(true);
                        }
                        else
                        {
                            AppGameData.getInstance().checkTDRHu(false);
                        }
                        robotHands = LocalGameAgent.main.getAIHandCards(ROBOT_SEAT);
                        robotHands = LocalGameAgent.main.getHandCards(ROBOT_SEAT);
                        // The hand counts are expanded into tile IDs and sent as the first list of
                        // the hu message; the second list is left empty.
                        List<int> huTiles = Utilities.parseArrayIndexs2Tiles(robotHands, false);
                        ArrayList huTilesAL = new ArrayList();
                        huTilesAL.Add(new ArrayList(huTiles));
                        huTilesAL.Add(new ArrayList());
                        MJMessageHelper.sendAction(ROBOT_SEAT, "hu", huTilesAL);
                    }
                    onHu(ROBOT_SEAT, tile);
                        break;
                // The robot declines the discard and draws instead.
                case (AI_ACTION_TYPE.PASS):
                    actionGrab(ROBOT_SEAT);

                    break;
            }
        }

        robotHands = LocalGameAgent.main.getAIHandCards(ROBOT_SEAT);
        robotHands = LocalGameAgent.main.getHandCards(ROBOT_SEAT);
        Utilities.outputIntList(AppGameData.getInstance().NoDealTileIndexs);
    }
    /// <summary>
    /// Starts play after dealing. It picks the dealer, gives the dealer the extra tile, sends the
    /// player's hand, replaces flowers for both seats and hands the first turn to the dealer. It
    /// calls AppGameData reset again, so anything stored there before this call is cleared.
    /// </summary>
    public void InitCards()
    {
        AppGameData.getInstance().reset();
        // The dealer is random on the process's first game or before anyone has won; after that
        // the last winner deals.
        if (_firstGame || _lastWinSeat == -1)//Random
        {
            System.Random random = new System.Random();
            AppGameData.getInstance()._dealerSeat = random.Next(2);
            _firstGame = false;
        }
        else //last win player start
        {
            AppGameData.getInstance()._dealerSeat = _lastWinSeat;
        }
     

        Messenger.Broadcast("show_local_enemy_info");
        AppGameData.getInstance()._currentSeat = AppGameData.getInstance()._dealerSeat;

        AppGameData.getInstance()._gameState = AppGameData.GAME_STATUS_GAMING;
        AppGameData.getInstance().Gaming = true;


        // The dealer draws one extra tile before the hand is reported, so a dealing player
        // receives it inside initcard.
        LocalGameAgent.main.playAction(AppGameData.getInstance()._dealerSeat, PLAERACTIONTYPE.GRAB, ref _latestGrabTile, 0);
        Debug.Log("grab tile : " + _latestGrabTile);
        Debug.Log("dealerSeat : " + AppGameData.getInstance()._dealerSeat);
        LocalGameAgent.main.addPai(AppGameData.getInstance()._dealerSeat, _latestGrabTile);
        AppGameData.getInstance().LastActionSeat = AppGameData.getInstance()._dealerSeat;

        MessageBase mbInitCard = new MessageBase();
        mbInitCard._messageName = "Game.Message.initcard";
        InitCard initCard = new InitCard();
        // InitCard defaults dealer to true, so only a robot dealer needs the flag cleared.
        if (AppGameData.getInstance()._dealerSeat != PLAYER_SEAT)
        {
            initCard.dealer = false;
        }
        ArrayList handCardsArray = LocalGameAgent.main.getHandCards(PLAYER_SEAT);
        // handCardsArray holds a count per tile index, expanded here into one ID per copy, e.g.
        // counts [0,2,1] give IDs [1,1,2].
        for (int i = 0; i < handCardsArray.Count; i++)
        {
            if ((int)handCardsArray[i] > 0)
            {
                for (int j = 0; j < (int)handCardsArray[i]; j++)
                {
                    initCard.tileIDs.Add(i);
                    AppGameData.getInstance().showOnTable(i, true);
                }
            }
        }
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("type", "initcard");
        dict.Add("dealer", initCard.dealer);
        dict.Add("tileIDs", initCard.tileIDs);

        mbInitCard._messageValue = Json.Serialize(dict);
        Debug.Log("mini json output : " + mbInitCard._messageValue);
        MJMessageHelper.SendMessage(mbInitCard);

        AppGameData.getInstance().NoDealCount -= 13;
        Utilities.outputIntList(AppGameData.getInstance().NoDealTileIndexs);

        // Flowers are replaced only after initcard has been sent, so the client receives them
        // through separate repick messages.
        actionBuHua(PLAYER_SEAT);
        actionBuHua(ROBOT_SEAT);

        LocalGameAgent.main.initRobot(ROBOT_SEAT);

        LocalGameAgent.main.getHandCards(PLAYER_SEAT);
        LocalGameAgent.main.getHandCards(ROBOT_SEAT);

        // A robot dealer starts by reacting to its extra tile, which takes one more tile off
        // NoDealCount. A player dealer is offered actions on the full hand with tile -1.
        if (AppGameData.getInstance()._dealerSeat == ROBOT_SEAT)
        {
            Debug.Log("last grad tile : " + _latestGrabTile);
            AppGameData.getInstance().NoDealCount--;
            NotifyRobot(PLAERACTIONTYPE.GRAB, _latestGrabTile);
        }else
        {
            MJMessageHelper.checkAndSendAction(PLAYER_SEAT, -1, true, true);
        }
        Utilities.outputIntList(AppGameData.getInstance().NoDealTileIndexs);
    }

    /// <summary>
    /// Replaces one flower for seat. The flower is recorded in FlowerTiles, a replacement is drawn
    /// into _latestGrabTile, and then the flower is thrown. For the robot with a normal
    /// replacement, the return value is the flower itself, so the repick message shows the flower
    /// rather than the drawn tile. Otherwise the replacement is returned and its unseen count drops
    /// by one; a flower return means the caller must replace again.
    /// </summary>
    int checkHuaTile(int seat, int tile)
    {
        AppGameData.getInstance().Player[seat].FlowerTiles.Add(tile);
        LocalGameAgent.main.playAction(seat, PLAERACTIONTYPE.GRAB, ref _latestGrabTile, _buHuaTile);
        _throwTile = tile;

        LocalGameAgent.main.playAction(seat, PLAERACTIONTYPE.THROW, ref _throwTile, _buHuaTile);

        // Indexes 16 and above are flower tiles throughout this file; only a non-flower
        // replacement is added to the hand.
        if (_latestGrabTile < 16)
        {
            LocalGameAgent.main.addPai(seat, _latestGrabTile);
        }
        _buHuaTile = _latestGrabTile;
        Debug.Log("bu hua tile :" + _latestGrabTile);
        AppGameData.getInstance().NoDealCount--;
        if (seat == ROBOT_SEAT && _latestGrabTile < 16)
            _buHuaTile = tile;
        else
            AppGameData.getInstance().NoDealTileIndexs[_buHuaTile]--;
        return _buHuaTile;
    }

    /// <summary>
    /// Scans flower indexes 16 through MAX_TILE_INDEX in the hand read once at the start, replacing
    /// one copy for each index held. If a replacement is itself a flower, it is replaced once more
    /// and the scan stops there. Results go out in one repick message, and no message is sent when
    /// there are none. Example: flowers at 16 and 18; 16 yields tile 5, 18 yields flower 20, which
    /// yields 7, giving [5, 7].
    /// </summary>
    void actionBuHua(int seat)
    {
        Debug.Log("======enter checkBuhua=======");
        ArrayList buhuaCheck = new ArrayList();
        ArrayList handCards = LocalGameAgent.main.getHandCards(seat);
        if (seat == ROBOT_SEAT)
        {
            handCards = LocalGameAgent.main.getHandCards(seat);
        }
        //check in the same time;
        for (int i = 16; i <= Utilities.MAX_TILE_INDEX; i++)
        {
            if ((int)handCards[i] > 0)
            {
                int huatile = checkHuaTile(seat, i);
                if (huatile >= 16 && huatile != i)
                {
                    huatile = checkHuaTile(seat, huatile);
                    buhuaCheck.Add(huatile);
                    break;
                }
                buhuaCheck.Add(huatile);
            }
        }

        if (buhuaCheck.Count > 0)
        {
            MJMessageHelper.sendRepick("repickcard", buhuaCheck,seat);
        }
    }


    /// <summary>
    /// Draws for seat when checkCanGrab allows, then sends a nextactions message. A failed GRAB
    /// means the wall is empty, and the round ends through onHuangZhuang with no message sent.
    /// Flower draws repeat until a normal tile arrives, so tileIDs lists every drawn ID in order
    /// with the kept tile last.
    /// </summary>
    void actionGrab(int seat)
    {
        Debug.Log("=========actionGrab============= : ,seat : " + seat);

        if (!LocalGameAgent.main.checkCanGrab(seat))
        {
            Debug.Log("=========actionGrab============= : ,seat : " + seat);
            return;
        }
        LocalGameAgent.main.getHandCards(seat);

        MessageBase mbGrab = new MessageBase();
        mbGrab._messageName = "Game.Message.grab";
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("type", "nextactions");
        dict.Add("seat", seat);
        List<object> actions = new List<object>();

        Dictionary<string, object> dict_item = new Dictionary<string, object>();
        dict_item.Add("type", "grab");
        actions.Add(dict_item);
        List<int> tileIDs = new List<int>();
        if (!LocalGameAgent.main.playAction(seat, PLAERACTIONTYPE.GRAB, ref _latestGrabTile, _buHuaTile))
        {
            Debug.Log("huang zhuang la !!!!");
            MJMessageHelper.onHuangZhuang();
            return;
        }

        AppGameData.getInstance().NoDealCount--;
        Debug.Log("Gab tile : " + _latestGrabTile + ", seat : " + seat);
        tileIDs.Add(_latestGrabTile);

        //如果是补花，继续补牌
        int checkHuaCount = 0;
        // Each flower is counted and recorded. The counter is compared with 10 before it is
        // incremented, so the loop exits on the 12th successive flower, after recording it.
        while (_latestGrabTile >= 16)
        {
            AppGameData.getInstance().NoDealTileIndexs[_latestGrabTile]--;

            AppGameData.getInstance().Player[seat].FlowerTiles.Add(_latestGrabTile);
            if (checkHuaCount++ > 10) {
                Debug.Log("some error !!");
                break;
            }
            if (!LocalGameAgent.main.playAction(seat, PLAERACTIONTYPE.GRAB, ref _latestGrabTile, _buHuaTile))
            {
                Debug.Log("huang zhuang la !!!!");
                MJMessageHelper.onHuangZhuang();
                return;
            }

            AppGameData.getInstance().NoDealCount--;
            Debug.Log("Gab tile : " + _latestGrabTile + ", seat : " + seat);
            tileIDs.Add(_latestGrabTile);

        }
        int grabTile = _latestGrabTile;
        Debug.Log("Gab tile : " + _latestGrabTile + ", seat : " + seat);
        dict.Add("tileIDs", tileIDs);
        AppGameData.getInstance().LastActionSeat = seat;
        LocalGameAgent.main.addPai(seat, grabTile);
        
        // Only a player draw lowers the kept tile's unseen count and gets self actions merged into
        // actions.
        if(seat != ROBOT_SEAT)
        {
            //发牌出去去掉
            AppGameData.getInstance().NoDealTileIndexs[grabTile]--;
            MJMessageHelper.combineRelationAction(seat, grabTile, actions, true, true);
        }
        if (seat == ROBOT_SEAT)
        {
            // The robot's kept tile is sent as -1 and no actions are attached, so the client sees
            // only its flower draws.
            tileIDs[tileIDs.Count - 1] = -1;
        }else
        {
            dict.Add("actions", actions);
        }
        mbGrab._messageValue = Json.Serialize(dict);
        Debug.Log("mini json message grab:" + mbGrab._messageValue +", seat:" + seat);
        MJMessageHelper.SendMessage(mbGrab);

        // The robot decides on its draw only after the grab message has gone out.
        if (seat == ROBOT_SEAT)
            NotifyRobot(PLAERACTIONTYPE.GRAB, grabTile);
        LocalGameAgent.main.getHandCards(seat);
    }



    /// <summary>
    /// Discards tileID for seat. If checkCanGrab still says the seat may draw, the hand is short
    /// and the throw is refused. Otherwise the tile becomes the table's last thrown tile and the
    /// turn passes.
    /// </summary>
    void actionThrow(int seat, int tileID)
    {
        Debug.Log("=========onThrowTile============= : " + tileID + ",seat : " + seat);
        if (LocalGameAgent.main.checkCanGrab(seat)) {
            Debug.Log("your hands cards is not enough throw!!!!");
            LocalGameAgent.main.getHandCards(seat);
            return;
        }
        Debug.Log("=========onThrowTile============= : " + tileID + ",seat : " + seat);
        _throwTile = tileID;
        AppGameData.getInstance().put2Table(tileID);
        AppGameData.getInstance()._lastThrowTile = tileID;
        AppGameData.getInstance()._lastThrowSeat = seat;
        AppGameData.getInstance().LastActionSeat = seat;


        LocalGameAgent.main.playAction(seat, PLAERACTIONTYPE.THROW, ref _throwTile, _buHuaTile);
        // tipSeat is the seat that may claim the discard, read from AppGameData.nextSeat after the
        // throw.
        int tipSeat = AppGameData.getInstance().nextSeat;
        Debug.Log("seat: " + seat + ", tipSeat:" +tipSeat);
        if (seat == ROBOT_SEAT)
        {
            // A robot discard becomes visible to the player, so its unseen count drops; claims for
            // tipSeat are then collected into actions.
            AppGameData.getInstance().NoDealTileIndexs[tileID]--;
            AppGameData.getInstance()._currentSeat = PLAYER_SEAT;

            MessageBase mbThrow = new MessageBase();
            mbThrow._messageName = "Game.Message.onthrow";
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("type", "onthrow");
            dict.Add("seat", ROBOT_SEAT);
            dict.Add("tileID", tileID.ToString());
            List<object> actions = new List<object>();
            // check if player take action;
            int ret = MJMessageHelper.combineRelationAction(tipSeat, tileID, actions, false, true);
            // actions is attached only when combineRelationAction reports some; when it returns 0,
            // tipSeat draws at once through delayAction.
            if (ret > 0)
            {
                dict.Add("actions", actions);
            }


            mbThrow._messageValue = Json.Serialize(dict);
            MJMessageHelper.SendMessage(mbThrow);
            if (ret == 0 )
            {
                delayAction(() => { actionGrab(tipSeat); });
            }
        }
        else
        {
            AppGameData.getInstance()._currentSeat = ROBOT_SEAT;
            // A player discard goes to the AI, which answers through NotifyRobot.
            NotifyRobot(PLAERACTIONTYPE.THROW, tileID);
        }


    }


    /// <summary>
    /// Applies the player's chi, peng, gang or ting. tileId starts as the last thrown tile; tileIDs
    /// comes from a "tileIDs" list when present, otherwise tileId is read from "tileID". When the
    /// list is empty and "tileID" is set, that ID becomes both tileId and the only list entry.
    /// </summary>
    void actionOthers(int seat, string type, IDictionary dicAction)
    {
        Debug.Log("onBringOtherTile : type = " + type + "action :" + Json.Serialize(dicAction));

        int tileId = AppGameData.getInstance()._lastThrowTile;
        List<int> tileIDs;
        if (dicAction.Contains("tileIDs"))
        {
            tileIDs = MJMessageHelper.parseIntList(dicAction["tileIDs"] as List<object>);
        }else
        {
            tileIDs = new List<int>();
            tileId = MJMessageHelper.parseInt32(dicAction, "tileID");
        }
        Debug.Log("tileIds" + tileIDs.Count);
        if (tileIDs.Count == 0 && dicAction["tileID"] != null)
        {
            tileId = Int32.Parse(dicAction["tileID"].ToString());
            tileIDs.Add(tileId);
        }
        
        if (type == "chi")
        {
            // The chi start is the lowest of the first two list entries and the claimed tile, e.g.
            // tileIDs [6,4] with discard 5 gives 4; the list must hold at least two entries.
            int startTile = tileIDs[0]>tileIDs[1] ? tileIDs[1] : tileIDs[0];
            startTile = (startTile > tileId) ? tileId : startTile;
            Debug.Log("startTile : " + startTile + ", tileId : " + tileId);
            LocalGameAgent.main.playAction(seat, PLAERACTIONTYPE.CHI, ref tileId, startTile);


            // After the meld, follow-up actions are checked with tile -1 before the robot is
            // informed.
            MJMessageHelper.checkAndSendAction(1, -1, true, false);

            NotifyRobot(PLAERACTIONTYPE.CHI, startTile);
        }
        else if (type == "peng")
        {
            LocalGameAgent.main.playAction(seat, PLAERACTIONTYPE.PENG, ref tileId, 0);

            MJMessageHelper.checkAndSendAction(1, -1, true, false);
            NotifyRobot(PLAERACTIONTYPE.PENG, tileId);
        }
        else if (type == "gang")
        {
            // The first listed ID is the kong tile. Exactly four IDs mean a concealed kong, which
            // the robot is not told about; any other count means an exposed kong.
            if (tileIDs.Count > 0)
            {
                tileId = tileIDs[0];
            }
            Debug.Log("current action is key_gang! tile : " + tileId);

            if (tileIDs.Count == 4)
            {
                //暗杠
                LocalGameAgent.main.playAction(seat, PLAERACTIONTYPE.ANGANG, ref tileId, 0);
            }
            else
            {
                //明杠
                LocalGameAgent.main.playAction(seat, PLAERACTIONTYPE.MINGGANG, ref tileId, 0);
                NotifyRobot(PLAERACTIONTYPE.MINGGANG, tileId);
            }

            AppGameData.getInstance().LastGrabSeat = -1;
            if (LocalGameAgent.main.checkCanGrab(PLAYER_SEAT) && AppGameData.getInstance().LastGrabSeat != PLAYER_SEAT)
            {
                actionGrab(seat);
            }
        }
        else if (type == "ting")
        {
            int tingTile = 0;
            Debug.Log("ting tileId : " + tileId);
            // checkTing fills tingTile. The chosen discard must match a CallData tileId; that
            // entry's callFans is indexed by tile, and each index with positive fan goes into
            // TingTiles. With no match, nothing is declared or thrown.
            if (LocalGameAgent.main.checkTing(seat, tileId, ref tingTile))
            {
                List<LocalGameAgent.CallData> callData = LocalGameAgent.main.getCallDataInfo(seat, tingTile);
                for (int i = 0; i < callData.Count; i++)
                {
                    if (callData[i].tileId == tileId)
                    {
                        AppGameData.getInstance().Player[PLAYER_SEAT].Ting = true;
                        if (AppGameData.getInstance().checkTTing(PLAYER_SEAT))
                        {
                            AppGameData.getInstance().Player[PLAYER_SEAT].TTing = true;
                        }

                        LocalGameAgent.main.playAction(seat, PLAERACTIONTYPE.TING, ref tileId, 0);
                        for (int j = 0; j < callData[i].callFans.Count; j++)
                        {
                            if (callData[i].callFans[j] > 0)
                            {
                                AppGameData.getInstance().Player[PLAYER_SEAT].TingTiles.Add(j);
                            }
                        }
                        actionThrow(PLAYER_SEAT, tileId);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// time is not used: the callback runs immediately, so every delayed move executes
    /// synchronously inside its caller.
    /// </summary>
    void delayAction(Action action, float time = 0.2f)
    {
        action();
    }


    /// <summary>
    /// Static, so the random-dealer rule applies once per process rather than once per LocalGame
    /// instance.
    /// </summary>
    private static bool _firstGame = true;
    static Dictionary<string, int> jm = null;
}
/// <summary>
/// Action codes passed to LocalGameAgent.playAction and doAIAction.
/// </summary>
public class PLAERACTIONTYPE
{
    public const int CHI = 0;
    public const int PENG = 1;
    public const int MINGGANG = 2;
    public const int ANGANG = 3;
    public const int GRAB = 4;
    public const int THROW = 5;
    public const int TING = 6;
    public const int HU = 7;
    public const int DOUBLE = 8;
}

/// <summary>
/// Mirrors the initcard message; InitCards copies only dealer and tileIDs into the JSON.
/// </summary>
public class InitCard
{
    public int seat;
    public string type = "initcard";
    public bool dealer = true;
    public List<int> tileIDs = new List<int>();
}

public class MJAction
{
    public string type;
    public List<int> tileIDs = new List<int>();
}



/// <summary>
/// Filled by doAIAction through ref. type with tile1 (and tile2 for a chow) is the reply, and
/// nextType with nextTile is the follow-up after a pung, chow or kong.
/// </summary>
public class AIACTION
{
    public AI_ACTION_TYPE type;
    public int tile1;
    public int tile2;

    public AI_ACTION_TYPE nextType;
    public int nextTile;
}
