using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The practice game at the table: GameProxy -> TableView -> PlayerInfo -> MJMessageHelper -> GameServer -> LocalGame,
// the player's inputs given as taps and clicks on the table's tiles and buttons, or as the TV keys.
public class TableTests
{
    /// <summary>
    /// These are static and shared by the tests, which stays sound only because test runs are not
    /// parallel; Table resets both.
    /// </summary>
    static GameModel gm;
    static HandResult result;

    // the table part of level 1 alone; MiscData (the lobby's data object) only as the table looks it up
    static void Table()
    {
        Engine.Reset();
        // Messenger and the dispatcher outlive a test, so they are cleared to stop an earlier
        // test's listeners and queued messages from firing here.
        Messenger.Cleanup();
        MessageDispatcher.Instance().Clear();
        Engine.DataPath = Directory.CreateTempSubdirectory("dalrovan").FullName;
        Engine.RegisterLevel(1, () =>
        {
            Scenes.Obj("UI Root", null, typeof(UIRoot), typeof(UICamera));
            Scenes.Obj("MiscUICtrl", null, typeof(MiscData)).GetComponent<MiscData>().enabled = false;
            TableScene.Build();
        });
        Engine.LoadLevel(1);
        Engine.Frame();
        gm = Singleton.getInstance("GameModel") as GameModel;
        result = null;
        // This is added after Cleanup, which would otherwise drop it.
        Messenger.AddListener<HandResult>("show_hand_end_dlg", r => result = r);
    }

    static void Tap(GameObject go)
    {
        FingerGestures.Tap(go);
        Engine.Frame();
    }

    static void Key(KeyCode key)
    {
        Engine.PressKey(key);
        Engine.Frame();
        Engine.Frame();
    }

    // the table holds the messages while a move (the drawn tile's) runs
    static bool Held() => (bool)typeof(MessageDispatcher).GetField("paused", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(MessageDispatcher.Instance());

    // one input as a player would give it: hu, an offered action, a chi/kong choice, or a discard (a ting tile when ting
    // was chosen); with keys, hu and a ting offered alone go by the TV keys, and after ting the drawn tiles are left to auto play
    static void Play(bool keys = false)
    {
        ArrayList actions = GameObject.Find("Main Camera").GetComponent<UIView>().uiActions;
        ArrayList choices = GameObject.Find("Table").GetComponent<TileChooseView>().uiChoose;
        ArrayList hands = gm.getHands(0);
        if (gm.m_threadState == ThreadState.winOrDouble && keys)
        {
            Key(KeyCode.RightArrow);	// from double to hu
            Key(KeyCode.Return);
        }
        else if (gm.m_threadState == ThreadState.winOrDouble)
            UICamera.Click(Scenes.FindPath("UI Root/DoubleDlg/Win/Hu"));
        else if (keys && actions.Count == 2 && (actions[1] as GameObject).activeSelf && (actions[1] as GameObject).GetComponent<ActionInfo>().actionType == "ting")
        {
            Key(KeyCode.LeftArrow);	// from pass to ting, then its tile
            Key(KeyCode.Return);
            Key(KeyCode.Return);
        }
        else if (actions.Count > 0 && (actions[0] as GameObject).activeSelf)
            Tap(actions[actions.Count - 1] as GameObject);
        else if (choices.Count > 0)
            Tap((choices[0] as GameObject).transform.GetChild(0).gameObject);
        else if (hands.Count % 3 == 2 && !(keys && gm.m_selfTing) && (!Held() || gm.m_threadState == ThreadState.tingSelect))	// once the drawn tile has landed and its offers show, or a ting is chosen (an offer holds the messages until its answer)
        {
            // Prefer the tile just drawn while it is still in the hand; otherwise use the last
            // tile.
            GameObject tile = gm.m_curPickTile != null && hands.Contains(gm.m_curPickTile) ? gm.m_curPickTile : hands[hands.Count - 1] as GameObject;
            // While a ting is being chosen, only the lit tiles can be discarded, and the last lit
            // one is taken.
            if (gm.m_threadState == ThreadState.tingSelect)
                foreach (GameObject t in hands)
                    if (t.GetComponent<TileObj>().faceStatus == TileFaceStatus.Light) tile = t;
            // A tile goes only on its second tap; the robot's-turn test relies on two taps doing
            // nothing.
            Tap(tile);
            Tap(tile);
        }
    }

    [Fact]
    public void StartButtonDealsAHandThatIsPlayedByTouchToItsResultAndTheNextHandIsDealt()
    {
        Table();
        UICamera.Click(Scenes.FindPath("UI Root/startGame"));
        Engine.Frame();
        Engine.Frame();
        // 13 + 14 = 27; the dealer holds the extra tile.
        Assert.Equal(27, gm.getHands(0).Count + gm.getHands(1).Count);
        Assert.InRange(gm.getHands(0).Count, 13, 14);
        Assert.All(gm.getHands(1).Cast<GameObject>(), t => Assert.Equal("OtherTile", t.tag));
        // 400 steps × 0.5 s of game time caps a hand at 200 s, so a stuck hand fails instead of
        // hanging.
        for (int i = 0; i < 400 && result == null; i++)
        {
            Engine.RunFor(0.5f);
            Play();
        }
        Assert.NotNull(result);
        // Only a hand with a non-zero result is checked for fans and chips.
        if (result.result != 0)
        {
            Assert.NotEmpty(result.fanList);
            Assert.True(result.totalChips > 0);
        }
        Assert.False(MiscData.Instance().refuseServerGameMsg);

        // the result dialog's close: the table is cleaned and, with the thread state back at init, the next hand is dealt
        Messenger.Broadcast("clean_table_view");
        gm.clearData();
        (Singleton.getInstance("GameController") as GameController).RestartGame();
        Engine.RunFor(1);
        Assert.Equal(27, gm.getHands(0).Count + gm.getHands(1).Count);
    }

    // the player's self-drawn win: hands of the debug deal (ConfigForDebug: the nine gates, every suit tile drawn wins), an
    // offer on the robot's discard passed, until the player wins on a drawn tile; the winning tile goes down beside the hand,
    // its effect there
    [Fact]
    public void APlayersSelfDrawnWinLaysItsTileDownBesideTheHandWithItsEffect()
    {
        Table();
        ConfigForDebug.m_debugFlag = true;
        try
        {
            UICamera.Click(Scenes.FindPath("UI Root/startGame"));
            Vector3? fire = null;
            for (int hand = 0; hand < 10 && !(result?.result == 1 && AppGameData.getInstance().HuData.SelfDraw); hand++)
            {
                if (hand > 0)	// the robot won, or the player on a discard: the next hand
                {
                    Messenger.Broadcast("clean_table_view");
                    gm.clearData();
                    (Singleton.getInstance("GameController") as GameController).RestartGame();
                }
                result = null;
                fire = null;
                // Input is given on every 15th frame only, so the frames in between show the win's
                // "fire" effect before the hand ends.
                for (int i = 0; i < 3000 && result == null; i++)
                {
                    Engine.Frame();
                    // ??= keeps the first position seen, which is where the effect appeared.
                    fire ??= GameObject.Find("fire")?.transform.position;
                    if (i % 15 != 0) continue;
                    ArrayList actions = GameObject.Find("Main Camera").GetComponent<UIView>().uiActions;
                    if (actions.Count > 0 && (actions[0] as GameObject).activeSelf)
                        Tap(actions[0] as GameObject);	// pass
                    else
                        Play();
                }
            }
            Assert.True(result.result == 1 && AppGameData.getInstance().HuData.SelfDraw);
            Assert.Equal(new Vector3(24, 0, -22.5f), fire);
        }
        finally
        {
            // The debug flag is static; resetting it keeps the debug deal out of the other tests.
            ConfigForDebug.m_debugFlag = false;
        }
    }

    // the whole start offline, practice chosen by keys: hands until one where the player drew a tile that does not win
    // after a ting; such tiles go by auto play at once (not after the time-out and hosting, 托管), a winning one offers hu,
    // and each hand ends in its result at the table
    [Fact]
    public void AfterATingByKeysDrawnTilesGoByAutoPlayAndTheHandEndsAtTheTable()
    {
        // A loopback address on port 1 is used so that the start ends up offline. It is cleared
        // after the start so later tests do not inherit it.
        URLs.webBase = "http://127.0.0.1:1";
        LobbyTests.StartGame(Directory.CreateTempSubdirectory("dalrovan").FullName);
        URLs.webBase = null;
        gm = Singleton.getInstance("GameModel") as GameModel;
        GameController gc = Singleton.getInstance("GameController") as GameController;
        int tingDraws = 0, held = 0;
        Messenger.AddListener<HandResult>("show_hand_end_dlg", r => result = r);
        // Only draws made by seat 0 after a ting, with no hu offered, are counted.
        Messenger.AddListener<int, ArrayList, string>("pick_tile_res_3", (seat, ids, json) => { if (seat == 0 && gm.m_selfTing && !json.Contains("\"hu\"")) tingDraws++; });
        Key(KeyCode.Return);
        for (int hand = 0; hand < 60 && tingDraws == 0; hand++)
        {
            result = null;
            for (int i = 0; i < 400 && result == null; i++)
            {
                Engine.RunFor(0.5f);
                // held counts consecutive half-second checks in which a ting hand still holds its
                // drawn tile. Reaching 6 (3 s) means auto play did not discard at once.
                held = gm.m_selfTing && gm.m_threadState == ThreadState.pick && gm.getHands(0).Count % 3 == 2 && AppGameData.getInstance().Gaming ? held + 1 : 0;	// while the hand is played: a hu taken lays it down
                Assert.True(held < 6);
                Play(true);
            }
            Assert.NotNull(result);
            Engine.RunFor(12);	// the result counts down to the next hand
            Assert.Equal(GameCtrlState.Practice, gc.curState);
        }
        Assert.True(tingDraws > 0);
    }

    [Fact]
    public void TheRobotsPungTakesTwoTilesFromItsHandAndThePlayersDiscard()
    {
        Table();
        Messenger.Broadcast("show_zhuang_icon_2", 1, new ArrayList(Enumerable.Range(0, 13).ToArray()));
        Engine.RunFor(6);
        // Index 5 is taken from the player's hand and made the last discard, so the robot's pung
        // has a tile to claim.
        GameObject discard = gm.getHands(0)[5] as GameObject;
        gm.removeTile(discard, 0);
        gm.m_lastDiscardTile = discard;
        int robot = gm.getHands(1).Count;
        Messenger.Broadcast("enemy_action_result_2", 1, "{\"seat\":\"1\",\"actions\":[{\"type\":\"peng\",\"tileIDs\":[5,5,5]}]}");
        Engine.RunFor(3);
        PlayerInfo enemy = GameObject.Find("enemyPlayer").GetComponent<PlayerInfo>();
        GameObject meld = enemy.tableMeldTile[0] as GameObject;
        Assert.Equal(3, meld.transform.childCount);
        // Two tiles come from the robot's hand; the third is the player's discard.
        Assert.Equal(robot - 2, gm.getHands(1).Count);
        Assert.Contains(discard.transform, meld.transform.Cast<Transform>());
        // the robot's meld leaves the player's touch locked: the robot discards next
        GameObject mine = gm.getHands(0)[0] as GameObject;
        Tap(mine);
        Tap(mine);
        Assert.Contains(mine, gm.getHands(0).Cast<GameObject>());
    }

    // the robot discards; before its move has ended the player takes chi, choosing one of two groups; the ting offer
    // that the server sends after the chi is handed over only once the chi's meld is laid
    [Fact]
    public void AChiTakenWhileTheRobotsDiscardMovesHoldsTheNextOfferUntilItsMeldIsLaid()
    {
        Table();
        Messenger.Broadcast("show_zhuang_icon_2", 1, new ArrayList(new[] { 0, 1, 3, 4, 5, 5, 5, 6, 6, 6, 7, 7, 8 }));
        Engine.RunFor(6);
        PlayerInfo self = GameObject.Find("selfPlayer").GetComponent<PlayerInfo>();
        int meldsAtOffer = -1;
        // This records how many melds the player had when the ting offer reached the view.
        Messenger.AddListener<int, string>("ext_check_action_2", (seat, json) => meldsAtOffer = self.tableMeldTile.Count);
        MessageDispatcher.Instance().pushMessage(new MessageBase { _messageName = "Game.Message.onthrow", _messageValue = "{\"type\":\"onthrow\",\"seat\":1,\"tileID\":2,\"tileIDs\":[2],\"actions\":[{\"type\":\"chi\",\"tileGroup\":[[0,1,2],[2,3,4]]}]}" });
        ArrayList actions = GameObject.Find("Main Camera").GetComponent<UIView>().uiActions;
        ArrayList choices = GameObject.Find("Table").GetComponent<TileChooseView>().uiChoose;
        // Wait up to 90 frames for the chi offer to show after the robot's discard of tile 2.
        for (int i = 0; i < 90 && !(actions.Count > 0 && (actions[0] as GameObject).activeSelf); i++)
            Engine.Frame();
        Tap(actions[actions.Count - 1] as GameObject);
        Tap((choices[0] as GameObject).transform.GetChild(0).gameObject);
        MessageDispatcher.Instance().pushMessage(new MessageBase { _messageName = "Game.Message.checkAction", _messageValue = "{\"type\":\"nextactions\",\"seat\":0,\"tileIDs\":[-1],\"actions\":[{\"type\":\"ting\",\"tileIDs\":[{\"tileId\":8,\"callTileCount\":1,\"callFans\":[0,0,0,0,0,0,0,1]}]}]}" });
        Engine.RunFor(6);
        // A count of 1 means the chi's meld was laid before the ting offer was handed over.
        Assert.Equal(1, meldsAtOffer);
    }
}
