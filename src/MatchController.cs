/*
 * Follows a three-stage knockout match (stages of 8, 4 and 2 players) from server match-info and
 * match-result messages and drives the match UI through Messenger broadcasts. onMatchInfo records
 * a new match, moves the stored stage and state forward only, and refreshes the per-stage player
 * slots in a coroutine. Once the state is PLAYING it sets up seats, table info and chips, then
 * switches the global UI to the game. onMatchResult finds winner and loser by chips and then runs
 * the next-stage flow, the final-win flow or the loss flow for the local player, or only updates
 * the bracket for others. resetData rebuilds empty slots and runs at Start and when the local
 * player's match ends.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using mj;
using System.Collections.Generic;
using System;

/// <summary>
/// One bracket slot; an _id equal to string.Empty marks the slot as unfilled in UpdatePlayerInfo.
/// </summary>
public class MatchPlayer
{
    public string _id = string.Empty;
    public int _chips;
    public PlayerStatus _status;
}

public class MatchController : MonoBehaviour {
    /// <summary>
    /// Assigned in Awake, so it refers to the most recently awakened instance.
    /// </summary>
    public static MatchController _instance = null;

    [SerializeField] GameObject _matchInfoDlg;
    [SerializeField] GameObject _exitModalDlg;
    /// <summary>
    /// Slot counts per stage. _listStagePlayer is indexed directly by the stage number, so stage 0
    /// gets 8 slots, stage 1 gets 4 and stage 2 gets 2.
    /// </summary>
    int[] _arrStagePlayers = new int[] { 8, 4, 2 };

    GameController gc;
    GameModel gm;
    List<List<MatchPlayer>> _listStagePlayer;
    MatchState _state = MatchState.NOMATCH;
    MatchStage _stage = MatchStage.NOSTAGE;

    string _matchId;
    int prize , _type;
    string _matchName;
    bool _stageChanged;
    bool _showInfoDlg;



    /// <summary>
    /// Chips left after paying the entry fee, captured when a new match ID first arrives.
    /// OriginChips restores it on "direct_goto".
    /// </summary>
    int _beforeMatchChips;

    public string MatchName
    {
        get{return _matchName;}
    }
    public int MatchPrize
    {
        get{return prize;}
    }
    public int MatchType
    {
        get{return _type;}
    }
    public MatchStage Stage
    {
        get{ return _stage;}
    }
    public int OriginChips
    {
        get{ return _beforeMatchChips;}
    }
    public int AfterAwardChips
    {
        // Example: 1000 chips before the match plus a prize of 500 gives 1500.
        get{ return _beforeMatchChips + prize;}
    }
    void Awake()
    {
        _instance = this;
        Messenger.AddListener<SseMatchInfo>("match_info_update", onMatchInfo);
        Messenger.AddListener<SseMatchResult>("match_result_update", onMatchResult);
        Messenger.AddListener<GameObject>("ui_close_dlg", onCloseDlg);
        Messenger.AddListener("match_stage_init_card", onMatchInitCard);
        Messenger.AddListener<bool>("set_match_info_visible", onMatchInfoVisible);
        Messenger.AddListener("direct_goto", () => { MiscData.Instance().Chips = OriginChips; Messenger.Broadcast("update_my_money"); });	// the lose dialog's yes
        _listStagePlayer = new List<List<MatchPlayer>>();
    }



    
    /// <summary>
    /// Only the exit modal matters. On closing it, match info is reopened if _showInfoDlg is set,
    /// and the back button is always shown again.
    /// </summary>
    void onCloseDlg(GameObject obj)
    {
        if(obj == _exitModalDlg)
        {
            if(_showInfoDlg)// 强制打开比赛详情
            {
                Dictionary<string , string> dic = new Dictionary<string, string>();
                dic["dlg"] = "matchinfo";
                Messenger.Broadcast("ui_switch_dlg" , dic);
            }
            Messenger.Broadcast("set_back_button_visible" , true);
        }
    }

    /// <summary>
    /// Only hiding acts: it clears _showInfoDlg and closes the info dialog if it is open. A true
    /// value does nothing.
    /// </summary>
    void onMatchInfoVisible(bool visible)
    {
        if (!visible){
            _showInfoDlg = false;
            if (_matchInfoDlg.activeInHierarchy){
                Messenger.Broadcast("ui_close_dlg" , _matchInfoDlg);
            }
        }
    }
    /// <summary>
    /// Card dealing for a stage clears _showInfoDlg, so closing the exit modal no longer reopens
    /// match info. The current dialog is closed only when it is the match info.
    /// </summary>
    void onMatchInitCard()
    {
        _showInfoDlg = false;
        if (_matchInfoDlg.activeInHierarchy){
            Messenger.Broadcast("ui_close_cur_dlg");
        }

    }
    void Start()
    {
        gc = Singleton.getInstance("GameController") as GameController;
        gm = Singleton.getInstance("GameModel") as GameModel;
        resetData();
    }

    /// <summary>
    /// Builds new slot objects on every call instead of clearing the old ones, then returns every
    /// flag and ID to the no-match values.
    /// </summary>
    public void resetData()
    {
        _listStagePlayer.Clear();

        for (int i = 0; i < _arrStagePlayers.Length; i++ )
        {
            List<MatchPlayer> list = new List<MatchPlayer>();
            for(int c=0; c< _arrStagePlayers[i]; c++){
                MatchPlayer player = new MatchPlayer();
                list.Add(player);
            }
            _listStagePlayer.Add(list);
        }

        _state = MatchState.NOMATCH;
        _stage = MatchStage.NOSTAGE;
        _stageChanged = false;
        _showInfoDlg = false;
        _matchId = string.Empty;
    }

    void onMatchInfo(SseMatchInfo smi)
    {
        // A new match ID resets the info UI and copies prize, name and field type from
        // GameController. Example: 1200 chips with an entry of 200 stores 1000 as the pre-match
        // amount.
        if (_matchId != smi.matchId)
        {
            _matchId = smi.matchId;
            Messenger.Broadcast("match_info_init");
            prize = gc.Prize;
            _matchName = gc.Name;
            _type = gc.FieldType;
            _showInfoDlg = true;
            _beforeMatchChips = MiscData.Instance().Chips - gc.Entry;
            
        }
        // Stage and state only move forward, so a late message with an older value leaves them
        // alone. The switch below still uses the message's own state. _stageChanged is consumed
        // once by enumUpdatePlayer.
        if ((int)_stage < smi.stage)
        {
            _stage = (MatchStage)smi.stage;
            _stageChanged = true;
        }
        if ((int)_state < smi.state)
        {
            _state = (MatchState)smi.state;
        }
        Debug.Log("onMatchInfo :: onSSEMatchInfo 1!!!!");
        switch ((MatchState)smi.state )
        {
            case MatchState.WAITING:
                Debug.Log("onMatchInfo :: onSSEMatchInfo 2!!!!"); 
                StartCoroutine(enumUpdatePlayer(smi));
                break;
            case MatchState.PLAYING:
                Debug.Log("onMatchInfo :: onSSEMatchInfo 4!!!!"); 
                StartCoroutine(enumUpdatePlayer(smi));
                break;
            case MatchState.PRIZING:
                break;
        }

        // Checks the stored state, so this block runs again for every info message received while
        // PLAYING, not just the first.
        if (_state == MatchState.PLAYING)
        {
            _showInfoDlg = false;
            
            StringBuilder strbd = new StringBuilder();
            // Indexed by the stored stage; each of the three formats gets BaseBet in its {0}.
            string[] arrbets = { "8进4(1番{0})", "4进2(1番{0})", "冠军争夺(1番{0})" };
            strbd.AppendFormat(arrbets[(int)_stage], gc.BaseBet);
            int seat = 0;
            Player player = getOwnerPlayer(smi, ref seat);
            if (player != null)
            {
                AppGameData.getInstance().mySeat = seat;
                // Tables seat two players. The own seat is the index parity, and the other seat is
                // the remaining one: seat 1 gives 0, seat 0 gives 1.
                AppGameData.getInstance().anotherSeat = (seat + 1) % 2;
                MiscData.Instance().ChipsOnTable = player.chips;
                Messenger.Broadcast("update_my_money_on_table");
            }

            Messenger.Broadcast<string, string>("table_info_init_2", gc.Name, strbd.ToString());

            //设置对手信息
            Player enemyPlayer = getEnemyPlayerInfo(smi);
            if(enemyPlayer != null) {
                Messenger.Broadcast<string, int>("server_notify_enemy_table_info_2", enemyPlayer.userId, enemyPlayer.chips);
            }

            Messenger.Broadcast<int>("match_stage_game_start", (int)_stage);
            // After 0.5 s, closes the exit modal if open and the current dialog, sets
            // GameController to Practice and switches the global UI to the game; the pizza close
            // follows 0.1 s after that.
            StartCoroutine(
                Utilities.delayAction(
                    ()=>{
                        if (_exitModalDlg.activeInHierarchy){
                        Messenger.Broadcast<GameObject>("ui_close_dlg", _exitModalDlg);
                    }
      
                        Messenger.Broadcast("ui_close_cur_dlg");
                        Debug.Log("onMatchInfo :: switch game state!!!!");
                        StartCoroutine(Utilities.delayAction(() =>
                        {

                            Messenger.Broadcast("notify_switch_pizza_close");
                        }, 0.1f));
                        
                        
                        gc.curState = GameCtrlState.Practice;
                        Messenger.Broadcast("change_global_ui_1", GlobalUIState.GameUI);
                    
               
            }, 0.5f));
        }
        Debug.Log("onMatchInfo :: onSSEMatchInfo 6!!!!"); 
    }

    /// <summary>
    /// Waits until the end of the frame. It then opens match info only if neither dialog is showing
    /// and announces a stage change at most once per change before updating the slots.
    /// </summary>
    IEnumerator enumUpdatePlayer(SseMatchInfo smi)
    {
        yield return new WaitForEndOfFrame();

        Debug.Log("inUpdateplayerCrtn");
        if (!_exitModalDlg.activeInHierarchy && !_matchInfoDlg.activeInHierarchy){
            Dictionary<string , string> dic = new Dictionary<string, string>();
            dic["dlg"] = "matchinfo";
            Messenger.Broadcast("ui_switch_dlg" , dic);
        }

        if(_stageChanged)
        {
            Messenger.Broadcast<int>("match_stage_info_init" , (int)_stage);
            _stageChanged = false;
        }

        UpdatePlayerInfo(smi);
    }

    /// <summary>
    /// Players are listed in pairs (0,1), (2,3) and so on, so the opponent is the other member of
    /// the own pair. Index 5 gives 4, and index 2 gives 3. Returns null if the local user is not
    /// listed.
    /// </summary>
    Player getEnemyPlayerInfo(SseMatchInfo smi)
    {
        for (int i = 0; i < smi.players.Count; i++ )
        {
            if (smi.players[i].userId == MiscData.Instance().getUid())//找到自己
            {
                if(i % 2 == 0) {
                    return smi.players[i+1];
                }
                else {
                    return smi.players[i-1];
                }
            }
        }
        return null;
    }
    /// <summary>
    /// seat is written only when the local user is found; otherwise it keeps the caller's value and
    /// null is returned.
    /// </summary>
    Player getOwnerPlayer(SseMatchInfo smi , ref int seat)
    {
        for(int i=0; i<smi.players.Count; i++)
        {
            if (smi.players[i].userId == MiscData.Instance().getUid())
            {
                seat = i % 2;
                return smi.players[i];
            }
        }
        return null;
    }
    /// <summary>
    /// Compares each server player with the stored slot at the same index. Unchanged slots send
    /// nothing. A changed slot first removes the previous occupant if there was one, then stores
    /// the new data and announces it unless the new ID is empty. The slot list is chosen by the
    /// message's stage, while the add message carries the stored _stage.
    /// </summary>
    void UpdatePlayerInfo(SseMatchInfo smi)
    {
        Debug.Log("UpdatePlayerInfo :: SseMatchInfo 0!!!!");
        for (int i = 0; i < smi.players.Count; i++) {
            if (_listStagePlayer[smi.stage][i]._id != smi.players[i].userId) {
                Debug.Log("UpdatePlayerInfo :: SseMatchInfo 1!!!!");
                if (_listStagePlayer[smi.stage][i]._id != string.Empty) {
                    Debug.Log("UpdatePlayerInfo :: SseMatchInfo 2!!!!");
                    Messenger.Broadcast<int, string>("match_info_remove_player", i, _listStagePlayer[smi.stage][i]._id);
                }
                Debug.Log("UpdatePlayerInfo :: SseMatchInfo 3!!!!");
                _listStagePlayer[smi.stage][i]._id = smi.players[i].userId;
                _listStagePlayer[smi.stage][i]._chips = smi.players[i].chips;
                _listStagePlayer[smi.stage][i]._status = (PlayerStatus)smi.players[i].status;

                Debug.Log("UpdatePlayerInfo :: SseMatchInfo 4!!!!");
                if (smi.players[i].userId != string.Empty) {
                    Debug.Log("UpdatePlayerInfo :: SseMatchInfo 5!!!!");
                    Messenger.Broadcast<int, int, string>("match_info_add_player", i, (int)_stage, _listStagePlayer[smi.stage][i]._id);
                    Debug.Log("UpdatePlayerInfo :: SseMatchInfo 6!!!!");
                }
            }
        }
    }

    /// <summary>
    /// Results for another match or a stage other than the stored one are dropped.
    /// </summary>
    void onMatchResult(SseMatchResult smr)
    {
        if (_matchId != smr.matchId)
        {
            return;
        }
        if ((int)_stage != smr.stage)
        {
            return;
        }
        string loser = string.Empty;
        string winner = string.Empty;
        int _winchips = 0;

        // A player with zero or fewer chips is the loser and any other is the winner. If several
        // match, the last one in the list decides.
        for (int i = 0; i < smr.players.Count; i++)
        {
            Debug.Log("chips : " + smr.players[i].chips + "," + smr.players[i].userId);
            if (smr.players[i].chips <= 0)
            {
                loser = smr.players[i].userId;
            }
            else
            {
                winner = smr.players[i].userId;
                _winchips = smr.players[i].chips;
            }
        }

        if (MiscData.Instance().getUid() == winner) //i win
        {
            switch ((MatchStage)smr.stage)
            {
                case MatchStage.QUARTER:
                case MatchStage.SEMI:
                    // The enemy loses what the local player gained. Example: own 300 rising to 500
                    // is a gain of 200, so an enemy at 400 drops to 200.
                    MiscData.Instance().enemyChipsOnTable = MiscData.Instance().enemyChipsOnTable - (_winchips - MiscData.Instance().ChipsOnTable);
                    MiscData.Instance().ChipsOnTable = _winchips;
                    Messenger.Broadcast("update_my_money_on_table");
                    Messenger.Broadcast("update_enemy_money_on_table");

                    Messenger.Broadcast("set_back_button_visible", false);

                    // After 4 s the hand-end dialog and table info close and the game returns to
                    // Match state. After 1 more second match info reopens at stage smr.stage + 1
                    // and _showInfoDlg is set again.
                    StartCoroutine(waitAmomentExit(4f, () =>
                    {
                        Messenger.Broadcast<bool>("close_hand_end_dlg_1", true);

                        Messenger.Broadcast("table_info_end");

                        gc.switchGameState(GameCtrlState.Match);

                        Messenger.Broadcast("set_back_button_visible", true);

                        StartCoroutine(waitAmomentExit(1f, () =>
                        {

                            Dictionary<string, string> dic = new Dictionary<string, string>();
                            dic["dlg"] = "matchinfo";
                            Messenger.Broadcast("ui_switch_dlg", dic);

                            Messenger.Broadcast<int>("match_stage_info_init", smr.stage + 1);
                            _showInfoDlg = true;

                        }));
                    }));
                    break;
                // After 7 s it installs a GameController callback that refreshes money 1 s after
                // it fires and then clears itself. It then leaves the table, resets match data,
                // and shows the win dialog 4 s later.
                case MatchStage.FINAL:
                    _showInfoDlg = false;
                    Messenger.Broadcast("set_back_button_visible", false);
     
                    Messenger.Broadcast("match_game_over");


                    StartCoroutine(waitAmomentExit(7f, () =>
                    {

                        gc._matchWinAction = () =>
                        {

                            StartCoroutine(Utilities.delayAction(() =>
                                {
                                 
                                    Messenger.Broadcast("update_my_money");

                                    gc._matchWinAction = null;


                                }, 1f));
                            
                        };

                        Messenger.Broadcast("set_back_button_visible", true);

                        Messenger.Broadcast("table_info_end");
                        Messenger.Broadcast<bool>("back_button_pressed_1", true);


                        StartCoroutine(Utilities.delayAction(() =>
                            {

                                Messenger.Broadcast("notify_switch_pizza_close");
                            }, 0.1f));
                        Messenger.Broadcast("dismiss_modal_dlg");

                    

                        resetData();


                        StartCoroutine(waitAmomentExit(4f, () =>
                        {
                            Dictionary<string, string> dic2 = new Dictionary<string, string>();
                            dic2["dlg"] = "matchwin";

                            Messenger.Broadcast("ui_switch_dlg", dic2);

                        }));
                    }));

                    break;
            }
        } else if (MiscData.Instance().getUid() == loser) //i lose
        {
            // Data is reset before the chip math. Because _stage returns to NOSTAGE, later results
            // for this match are dropped.
            resetData();
           
            // The local player loses what the winner gained. Example: enemy 300 rising to 500 is a
            // gain of 200, so own 400 drops to 200.
            MiscData.Instance().ChipsOnTable -= _winchips - MiscData.Instance().enemyChipsOnTable;
            MiscData.Instance().enemyChipsOnTable = _winchips;
            Messenger.Broadcast("update_my_money_on_table");
            Messenger.Broadcast("update_enemy_money_on_table");

            Messenger.Broadcast("set_back_button_visible", false);

            Messenger.Broadcast("match_game_over");



            StartCoroutine(waitAmomentExit(7f, () =>
            {

                Messenger.Broadcast("set_back_button_visible", true);
                Messenger.Broadcast<bool>("back_button_pressed_1", true);

                StartCoroutine(Utilities.delayAction(() =>
                {

                    Messenger.Broadcast("notify_switch_pizza_close");
                }, 0.1f));
                Messenger.Broadcast("control_tv_tips", 0);

                Messenger.Broadcast("table_info_end");
               
                Messenger.Broadcast("dismiss_modal_dlg");

                StartCoroutine(waitAmomentExit(4f, () =>
                {
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    dic["dlg"] = "matchlose";

                    Messenger.Broadcast("ui_switch_dlg", dic);

                }));

            }));

            // Ends here so the bracket update below runs only when the local player neither won
            // nor lost.
            return;
        }

        // Marks the winner and loser slots of the current stage. The winner moves to slot i / 2 of
        // the next stage after 0.5 s; slot 5, for example, feeds slot 2.
        for (int i = 0; i < _listStagePlayer[(int)_stage].Count; i++) {
            if (_listStagePlayer[(int)_stage][i]._id == winner)
            {
                Debug.Log("i:" + i);

                Messenger.Broadcast<int, int, bool>("match_stage_win" , i , (int)_stage , true);
                int s = smr.stage + 1;
                int p = i / 2;
                StartCoroutine(Utilities.delayAction(() =>
                    {
                        Messenger.Broadcast<int, int, string>("match_info_add_player" , p , s , winner);
                }, 0.5f));
            }
            else if (_listStagePlayer[(int)_stage][i]._id == loser)
            {
                Messenger.Broadcast<int, int, bool>("match_stage_win" , i , (int)_stage ,false);
            }
        }
    }

    /// <summary>
    /// Runs action once after waitTime seconds; used to chain the staged delays in onMatchResult.
    /// </summary>
    IEnumerator waitAmomentExit(float waitTime , Action action)
    {

        yield return new WaitForSeconds(waitTime);
        action();

    }
}
