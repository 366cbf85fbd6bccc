/*
 * Shows an eight-player single-elimination bracket as seven pair slots: four quarter-final pairs
 * at indices 0 to 3, two semi-finals at 4 and 5, and the final at 6. Awake builds one
 * MatchPairItem per slot from the scene objects and registers message handlers; those messages
 * then fill in player names and avatars, mark winners, set each pair's status text and show the
 * award. A 30-second countdown in Update drives the tip text between a stage's init message and
 * its game start.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Widgets and identity for one player slot; hasName marks a slot whose profile fetch has
/// succeeded.
/// </summary>
public class MatchPlayerItem
{
    public GameObject _headerBK;
    public GameObject _headerIcon;
    public GameObject _victorIcon;
    public GameObject _nameText;

    public bool hasName = false;
    public string playerId = string.Empty;
    public string nickName = string.Empty;
}

public class MatchPairItem
{
    public GameObject _infoText;
    /// <summary>
    /// Three entries, each reset to -1 by resetData.
    /// </summary>
    public int[] stageWin = { -1, -1, -1 };

    /// <summary>
    /// Awake fills two entries with the left player first, so a position's parity selects the slot.
    /// </summary>
    public List<MatchPlayerItem> _players = new List<MatchPlayerItem>();
}

public class MatchInfoDlgLogic : MonoBehaviour
{
    [SerializeField]
    GameObject[] _pairItems;

    public List<MatchPairItem> _matchPairList = new List<MatchPairItem>();

    [SerializeField]
    GameObject _name;
    [SerializeField]
    GameObject _tipInfo;
    [SerializeField]
    GameObject _trophyInfo;
    [SerializeField]
    GameObject _awardCup;
    [SerializeField]
    GameObject _backButton;

    GameController gc;

    /// <summary>
    /// Status texts by index: 0 waiting for players, 1 waiting for an opponent, 2 match in
    /// progress, 3 waiting for players to advance, 4 "{0} wins", 5 match starts in {0} seconds, 6
    /// match about to start, 7 match continues in {0} seconds.
    /// </summary>
    string[] _infoList = { "正在等待玩家...", "正在等待对手...", "比赛进行中...", "等待玩家晋级", "{0}获胜", "比赛即将在{0}秒后开始，请稍候...", "比赛即将开始...", "比赛即将在{0}秒后继续，请稍候..."};

    string _TexMe;
    string _TexOthers;
    Texture2D _textureNan;

    public const int MATCH_GAME_PLAYERS = 8;
    /// <summary>
    /// Seven pairs for eight players: four, then two, then one.
    /// </summary>
    public const int MATCH_GAME_PAIRS = MATCH_GAME_PLAYERS - 1;
    public const int MATCH_GAME_PLAYER_PER_PAIR = 2;

    void Awake()
    {
        Messenger.AddListener<int, int, string>("match_info_add_player", onAddMatchPlayer);
        Messenger.AddListener<int, string>("match_info_remove_player", onRemoveMatchPlayer);
        // Win and lose results share one handler, which takes the outcome from its bool argument.
        Messenger.AddListener<int, int, bool>("match_stage_win", onMatchStageResult);
        Messenger.AddListener<int, int, bool>("match_stage_lose", onMatchStageResult);
        Messenger.AddListener("match_info_init", onInitMatch);
        Messenger.AddListener<string,int>("match_result_award", onAward);
        Messenger.AddListener<int>("match_stage_game_start", onMatchStageGameStart);
        Messenger.AddListener<int>("match_stage_info_init", onMatchStageInit);

        _matchPairList.Clear();
        string[] lrList = { "leftPlayer", "rightPlayer" };
        string[] lrNameList = { "leftName", "rightName" };
        // _pairItems needs at least seven entries, each with info, leftPlayer, rightPlayer,
        // leftName and rightName children.
        for (int i = 0; i < MATCH_GAME_PAIRS; i++)
        {
            MatchPairItem mp = new MatchPairItem();
            if (mp != null)
            {
                mp._infoText = getChild(_pairItems[i].transform, "info", "infoText");
                for (int j = 0; j < MATCH_GAME_PLAYER_PER_PAIR; j++)
                {
                    MatchPlayerItem item = new MatchPlayerItem();
                    if (item != null)
                    {
                        item._headerIcon = getChild(_pairItems[i].transform, lrList[j], "headerIcon");
                        item._victorIcon = getChild(_pairItems[i].transform, lrList[j], "victorIcon");
                        item._headerBK = getChild(_pairItems[i].transform, lrList[j], "headerBK");
                        item._nameText = getChild(_pairItems[i].transform, lrNameList[j], "nameText");
                        mp._players.Add(item);
                    }
                }
                _matchPairList.Add(mp);
            }
        }

        _TexMe = "tou_002";
        _TexOthers = "tou_005";
        _textureNan = Resources.Load<Texture2D>("Model/Texture/Diffuse/nan");

        // Runs after the pair list is built, because it walks that list.
        resetData();
    }

    void Start()
    {
        gc = Singleton.getInstance("GameController") as GameController;
        // gc must be set before onInitMatch reads its name, prize and field type.
        onInitMatch();
    }

    void Update()
    {
        // Counts down only while _leftSeconds is positive; onMatchStageGameStart sets it to 0 to
        // stop the countdown.
        if (_leftSeconds > 0)
        {
            float t = Time.time - _startTime;
            t = 30 - t;
            // The label is rewritten only when the whole-second count drops: 0.4 s after init t is
            // 29.6, so _leftSeconds becomes 29; at 1.1 s t is 28.9 and it becomes 28.
            if (_leftSeconds > t)
            {
                _leftSeconds = (int)t;
                StringBuilder ss = new StringBuilder();
                if (_stage == (int)MatchStage.QUARTER)
                {
                    ss.AppendFormat(_infoList[5], _leftSeconds);
                }
                else
                {
                    ss.AppendFormat(_infoList[7], _leftSeconds);
                }
                // At zero the countdown text is replaced by the about-to-start text, and later
                // frames skip this block.
                if (_leftSeconds <= 0)
                {
                    ss.Remove(0, ss.Length);
                    ss.Append(_infoList[6]);
                }
                Utilities.SetUILableText(_tipInfo, ss.ToString());
            }
        }
    }

    int _leftSeconds;
    float _startTime;
    int _stage;
    /// <summary>
    /// Restarts the 30-second countdown for the given stage; Update shows the start text for the
    /// quarter-finals and the continue text for other stages.
    /// </summary>
    void onMatchStageInit(int stage)
    {
        _leftSeconds = 30;
        _startTime = Time.time;
        _stage = stage;
    }

    void onInitMatch()
    {
        resetData();
        _name.GetComponent<UILabel>().enabled = true;
        Utilities.SetUILableText(_name, gc.Name);
        _trophyInfo.GetComponent<UILabel>().enabled = true;
        Utilities.SetUILableText(_trophyInfo, "奖励：" + gc.Prize);
        _tipInfo.GetComponent<UILabel>().enabled = true;

        string[] cupSprites = { "s_chu", "s_zhong", "s_gao" };
        // FieldType indexes the three cup sprites, so it must lie between 0 and 2.
        _awardCup.GetComponent<UISprite>().spriteName = cupSprites[gc.FieldType];
    }


    void onMatchStageGameStart(int stage)
    {
        // An unrecognised stage leaves both bounds at 0, so only pair 0 is updated.
        int iStart = 0, iEnd = 0;
        if (stage == (int)MatchStage.QUARTER)
        {
            iEnd = 3;
        }
        else if (stage == (int)MatchStage.SEMI)
        {
            iStart = 4;
            iEnd = 5;
        }
        else if (stage == (int)MatchStage.FINAL)
        {
            iStart = 6;
            iEnd = 6;
        }
        for (int i = iStart; i <= iEnd; i++)
        {
            MatchPairItem mp = _matchPairList[i];
            if (mp != null)
            {
                UILabel lbl = mp._infoText.GetComponent<UILabel>();
                lbl.enabled = true;
                lbl.color = Color.white;
                lbl.text = _infoList[2];
            }
        }
        _startTime = Time.time;
        // Stops the countdown in Update.
        _leftSeconds = 0;
    }

    void onMatchStageResult(int pos, int stage, bool win)
    {
        Debug.Log("onMatchStageResult" + win);
        MatchPlayerItem item = getPlayerItem(pos, stage);
        if (item != null)
        {
            Debug.Log("onMatchStageResult 1 " + win);
            UISprite sprite = item._victorIcon.GetComponent<UISprite>();
            // The victor icon follows the result, but the pair text changes only on a win, to
            // "<nickname> wins" in yellow.
            sprite.enabled = win;
            StringBuilder ss = new StringBuilder();
            ss.AppendFormat(_infoList[4], item.nickName);
            MatchPairItem mp = getPairItem(pos, stage);
            if (mp != null && win)
            {
                UILabel lbl = mp._infoText.GetComponent<UILabel>();
                lbl.enabled = true;
                lbl.color = Color.yellow;
                lbl.text = ss.ToString();
            }
        }
    }

    void onAward(string playerId, int awardCount)
    {
        // The playerId is not used; the award count always goes to the final pair's info label.
        GameObject info = getChild(_pairItems[6].transform, "info", "infoText");
        if (info != null)
        {
            info.GetComponent<UILabel>().enabled = true;
            Utilities.SetUILableText(info, "奖励：" + awardCount);
        }
    }

    /// <summary>
    /// Maps a stage-local position to a slot in _matchPairList: pos / 2 picks the pair within the
    /// stage, and the stage adds its offset. For example, pos 5 in the quarter-finals gives 0 + 2 =
    /// 2, and pos 3 in the semi-finals gives 4 + 1 = 5. Unknown stages return null.
    /// </summary>
    MatchPairItem getPairItem(int pos, int stage)
    {
        int iStart = 0;
        switch (stage)
        {
            case (int)MatchStage.QUARTER:
                iStart = 0;
                break;
            case (int)MatchStage.SEMI:
                iStart = 4;
                break;
            case (int)MatchStage.FINAL:
                iStart = 6;
                break;
            default:
                return null;
        }
        int iPair = iStart + pos / MATCH_GAME_PLAYER_PER_PAIR;
        return _matchPairList[iPair];
    }

    MatchPlayerItem getPlayerItem(int pos, int stage = -1)
    {
        // A negative stage means the current stage reported by MatchController.
        if (stage < 0)
            stage = (int)MatchController._instance.Stage;
        MatchPairItem mp = getPairItem(pos, stage);
        if (mp != null)
        {
            // Even positions take the left player and odd positions the right.
            return mp._players[pos % MATCH_GAME_PLAYER_PER_PAIR];
        }
        Debug.LogError(pos + ":" + stage);
        return null;
    }

    void onAddMatchPlayer(int pos, int stage, string playerId)
    {
        MatchPlayerItem player = getPlayerItem(pos, stage);
        if (player != null)
        {
            // The first callback receives the fetch result and nickname, and the second receives
            // the avatar texture.
            UserDataFetcher.Instance().Fetch(playerId, (succ, p, nick, chips) =>
            {
                if (succ)
                {
                    // Slot updates are queued through Dispatcher.main rather than run inside the
                    // callback.
                    System.Action runable = () =>
                    {
                        Debug.Log("onAddMatchPlayer 2 : " + (pos % 2));
                        if (player != null)
                        {
                            Debug.Log("onAddMatchPlayer 2.1");
                            player.hasName = true;
                            player.playerId = playerId;
                            player.nickName = nick;
                            player._victorIcon.GetComponent<UISprite>().enabled = false;

                            UISprite sprite = player._headerBK.GetComponent<UISprite>();
                            sprite.enabled = true;
                            // The local player's slot gets a different header background from the
                            // others.
                            if (playerId == MiscData.Instance().getUid())
                            {
                                sprite.spriteName = _TexMe;
                            }
                            else
                            {
                                sprite.spriteName = _TexOthers;
                            }

                            if (player._nameText)
                            {
                                Debug.Log("onAddMatchPlayer 3");
                                Utilities.SetUILableText(player._nameText, nick);
                                player._nameText.GetComponent<UILabel>().enabled = true;
                            }
                        }
                        Debug.Log("onAddMatchPlayer 4");
                    };
                    Dispatcher.main.dispatchAsync(runable);
                }
            },
            tex =>
            {
                if (tex != null)
                {
                    player._headerIcon.GetComponent<UITexture>().mainTexture = tex;
                }
                else
                {
                    // A null texture falls back to the placeholder loaded in Awake.
                    player._headerIcon.GetComponent<UITexture>().mainTexture = _textureNan;
                }
                player._headerIcon.GetComponent<UITexture>().enabled = true;
            });
        }

        // Flips to the partner in the same pair: 4 becomes 5, and 5 becomes 4.
        if (pos % 2 == 0)
        {
            pos++;
        }
        else
        {
            pos--;
        }
        MatchPlayerItem other = getPlayerItem(pos,stage);
        if (other != null)
        {
            MatchPairItem mp = getPairItem(pos, stage);
            if (mp != null)
            {
                // hasName is set only inside the fetch callback, so a partner whose fetch has not
                // yet succeeded still counts as waiting; the new player's own flag is not checked
                // here.
                if (other.hasName)
                {
                    Utilities.SetUILableText(mp._infoText, _infoList[6]);
                }
                else
                {
                    Utilities.SetUILableText(mp._infoText, _infoList[1]);
                }

            }
        }
    }

    void onRemoveMatchPlayer(int pos,string playerId)
    {
        // Looks up the slot in the current MatchController stage, since no stage is passed.
        MatchPlayerItem player = getPlayerItem(pos);
        Debug.Log("onRemoveMatchPlayer 1 : " + MatchController._instance.Stage + ":" + pos + ":" + playerId);
        if (player != null)
        {
            Debug.Log("onRemoveMatchPlayer");
            player._victorIcon.GetComponent<UISprite>().enabled = false;
            // Clears the id and the name flag but keeps nickName and leaves the header background
            // enabled, unlike resetData.
            player.hasName = false;
            player.playerId = string.Empty;
            player._headerIcon.GetComponent<UITexture>().enabled = false;
            player._victorIcon.GetComponent<UISprite>().enabled = false;
            player._headerBK.GetComponent<UISprite>().enabled = true;
            if (player._nameText)
            {
                Utilities.SetUILableText(player._nameText, string.Empty);
                player._nameText.GetComponent<UILabel>().enabled = false;
            }
        }
    }

    /// <summary>
    /// Two-level child lookup; returns null when the parent or the first child is missing.
    /// </summary>
    GameObject getChild(Transform parent, string first, string second)
    {
        if (parent != null)
        {
            Transform o1 = parent.transform.Find(first);
            if (o1 != null)
            {
                GameObject o2 = o1.transform.Find(second).gameObject;
                if (o2)
                {
                    return o2;
                }
            }
        }
        return null;
    }


    void resetData()
    {
        _name.GetComponent<UILabel>().enabled = false;
        _tipInfo.GetComponent<UILabel>().enabled = false;
        _trophyInfo.GetComponent<UILabel>().enabled = false;

        int i = 0;
        foreach (MatchPairItem mp in _matchPairList)
        {
            UILabel lbl = mp._infoText.GetComponent<UILabel>();
            lbl.enabled = true;
            lbl.color = Color.white;
            mp.stageWin[0] = -1;
            mp.stageWin[1] = -1;
            mp.stageWin[2] = -1;
            // The first four pairs are the quarter-finals, whose players join directly; the later
            // ones wait for winners to advance.
            if (i++ < 4)
            {
                lbl.text = _infoList[0];
            }
            else
            {
                lbl.text = _infoList[3];
            }

            foreach (MatchPlayerItem mpi in mp._players)
            {
                mpi.hasName = false;
                mpi.playerId = string.Empty;
                mpi._headerIcon.GetComponent<UITexture>().enabled = false;
                mpi._victorIcon.GetComponent<UISprite>().enabled = false;
                mpi._headerBK.GetComponent<UISprite>().spriteName = string.Empty;
                mpi._headerBK.GetComponent<UISprite>().enabled = false;
                if (mpi._nameText)
                {
                    Utilities.SetUILableText(mpi._nameText, string.Empty);
                    mpi._nameText.GetComponent<UILabel>().enabled = false;
                }
            }
        }
    }

    void OnEnable()
    {
        // Opening the bracket closes any modal dialog and shows the back button.
        Messenger.Broadcast("dismiss_modal_dlg");
        Messenger.Broadcast<bool>("set_back_button_visible", true);
        StartCoroutine(DelayUpdateClickableObject());
    }

    IEnumerator DelayUpdateClickableObject()
    {
        // Waits until the end of the frame, then publishes the back button and the matchInfo child
        // as the clickable set, with matchInfo, added last, as the second argument.
        yield return new WaitForEndOfFrame();
        ArrayList res = new ArrayList();
        res.Add(_backButton);
        GameObject button = transform.FindChild("matchInfo").gameObject;
        if (button)
        {
            res.Add(button);
        }
        Messenger.Broadcast<ArrayList, GameObject>("update_clickable_objects", res, (GameObject)(res[res.Count - 1]));
    }
}
