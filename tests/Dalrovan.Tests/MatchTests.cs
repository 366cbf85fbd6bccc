using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalrovanServer;
using mj;
using UnityEngine;
using Xunit;

// Matches: joined from the lobby's match item against the server stand-in's match of eight; the win and lose dialogs.
public class MatchTests : IDisposable
{
    /// <summary>
    /// This is static, set by each constructor. OnlineTests.Servers starts the servers only once.
    /// </summary>
    static WebServer web;
    const string Misc = "UI Root/MiscUICtrl/";

    public MatchTests()
    {
        web = OnlineTests.Servers();
    }

    public void Dispose()
    {
        URLs.webBase = null;
    }

    static void RunUntil(Func<bool> done, float seconds = 60) => OnlineTests.RunUntil(done, seconds);

    /// <summary>
    /// This is null while the dialog is absent, so RunUntil predicates using ?. do not throw before
    /// it opens.
    /// </summary>
    static List<MatchPairItem> Bracket() => Scenes.FindPath(Misc + "MatchInfoDlg") == null ? null : UnityEngine.Object.FindObjectOfType<MatchInfoDlgLogic>()._matchPairList;
    static string Name(string uid) => (string)web.User(uid)["name"];
    static GameController Gc() => Singleton.getInstance("GameController") as GameController;

    static void Yes(string dlg)
    {
        // The button may appear only after the servers answer, so there is a wait of up to 20 s.
        RunUntil(() => Scenes.FindPath(Misc + dlg + "/btnYes") != null, 20);
        UICamera.Click(Scenes.FindPath(Misc + dlg + "/btnYes"));
        Engine.RunFor(3);
        Assert.Null(Scenes.FindPath(Misc + dlg));
    }

    // the lobby's match item, chosen by keys
    static void Join()
    {
        // Two Rights from practice reach match_M01, the third item.
        foreach (KeyCode k in new[] { KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.Return })
        {
            Engine.PressKey(k);
            Engine.Frame();
        }
    }

    [Fact]
    public void TheMatchItemJoinsFillsTheBracketAndIsPlayedToItsEnd()
    {
        LobbyTests.StartGame(Directory.CreateTempSubdirectory("dalrovan").FullName);
        RunUntil(() => DALROVAN.Game.Game.current != null);
        string uid = MiscData.Instance().getUid();
        var results = new List<SseMatchResult>();
        // The results are collected across rounds. A count of 4 means the quarter-finals are all
        // decided.
        Messenger.AddListener<SseMatchResult>("match_result_update", r => results.Add(r));

        // fewer chips than the entry: refused, told on the notice bar, the lobby back with its keys
        web.User(uid)["chips"] = 400;
        // 400 chips is below the 500 entry fee the lobby shows for M01.
        Join();
        RunUntil(() => Scenes.FindPath("UI Root/PaoMaDeng/gonggao/Label")?.GetComponent<UILabel>().text == Strings.getString(StringEnum.NO_CHIPS) && Gc().curState == GameCtrlState.Lobby);
        web.User(uid)["chips"] = 20000;
        Join();
        // The first four pairs are the quarter-finals. All eight named means the bracket is full.
        RunUntil(() => Bracket()?.Take(4).Sum(p => p._players.Count(x => x.hasName)) == 8);
        List<MatchPairItem> bracket = Bracket();
        // The player takes the first slot of the first pair, matching index 0 of MatchIds.
        Assert.Equal(Name(uid), bracket[0]._players[0].nickName);
        Assert.Equal("初级赛", LobbyTests.Label(Misc + "MatchInfoDlg/name"));
        Assert.Equal("s_chu", Scenes.FindPath(Misc + "MatchInfoDlg/awardCup").GetComponent<UISprite>().spriteName);
        // 20000 less the 500 fee gives 19500.
        Assert.Equal(19500, (int)web.User(uid)["chips"]);	// the entry is taken

        // rounds until the match ends: hands against the robot of the next place (a drawn hand is dealt again)
        string Over() => new[] { "MatchWinDlg", "MatchLoseDlg" }.FirstOrDefault(d => Scenes.FindPath(Misc + d) != null);
        while (Over() == null)
        {
            var p = new OnlineTests.Player();
            // A fresh Player is made for each round, because each one's listeners hold that hand's
            // state.
            RunUntil(() => p.dealer >= 0 || Over() != null);
            if (Over() != null) break;
            // Pair 4 is the first semi-final, fed by the winners of pairs 0 and 1.
            if (results.Count == 4) Assert.Equal(Name(uid), bracket[4]._players[0].nickName);	// the semi-final, won through
            Assert.False(Gc().m_isOffLine);
            p.Play(60);
            Engine.RunFor(2);
            // A drawn hand's dialog is closed so the same round is dealt again.
            if (p.drawGame) Messenger.Broadcast("close_hand_end_dlg_1", true);
            // The bracket is checked once, when the fourth quarter-final result comes in.
            if (results.Count != 4 || p.drawGame) continue;
            foreach (SseMatchResult r in results)	// the quarter-finals' results move the bracket
            {
                // w is the winner's index in MatchIds. Its quarter-final slot is pair w/2, place
                // w%2. For w=5 that is pair 2, place 1, and in the semi-finals pair 4+5/4=5, place
                // 5/2%2=0.
                int w = Array.IndexOf(MatchIds(), r.players[0].userId);
                if (w == 1) continue;	// the player lost: the lose dialog instead
                Assert.True(bracket[w / 2]._players[w % 2]._victorIcon.GetComponent<UISprite>().enabled);
                // Pairs 1 to 3 move their winners forward in real time, so there is a wait of up
                // to 5 s.
                if (w > 1) RunUntil(() => bracket[4 + w / 4]._players[w / 2 % 2].nickName == Name(r.players[0].userId), 5);
            }
        }
        bool won = Over() == "MatchWinDlg";
        // The match is won only if the last result is the final (stage 2) with the player first.
        Assert.Equal(won, results.Last().stage == 2 && results.Last().players[0].userId == uid);
        Yes(Over());
        RunUntil(() => Gc().curState == GameCtrlState.Lobby, 20);
        Engine.RunFor(2);
        // 19500 after the fee plus the 8000 prize gives 27500.
        Assert.Equal(won ? 27500 : 19500, (int)web.User(uid)["chips"]);	// the prize, paid by the server
        Assert.Equal(won ? "27500" : "19500", LobbyTests.Label(Misc + "MyBack/Money"));
    }

    // a round won by the player's own draw: the match closes its hand-end dialog, and the next round's hand stays to be played
    [Fact]
    public void ARoundWonByTheOwnDrawGoesOnToTheNextRoundsHand()
    {
        LobbyTests.StartGame(Directory.CreateTempSubdirectory("dalrovan").FullName);
        RunUntil(() => DALROVAN.Game.Game.current != null);
        OnlineTests.Player p;
        do
        {
            // After a lost match the lobby is back, so the match is joined again.
            if (Gc().curState == GameCtrlState.Lobby) Join();
            // Only wins by the player's own draw count here.
            p = new OnlineTests.Player { ownDraw = true };
            RunUntil(() => p.dealer >= 0);
            p.Play(60);
            System.Threading.Thread.Sleep(500);	// the server's answers come in before the next frame, as in real time
            Engine.RunFor(2);
            if (p.drawGame) Messenger.Broadcast("close_hand_end_dlg_1", true);
            // When the robot wins, the lose dialog ends the match and the loop joins again.
            if (p.robotHu != null) Yes("MatchLoseDlg");
        } while (!p.iWon);
        Assert.True(AppGameData.getInstance().HuData.SelfDraw);
        var next = new OnlineTests.Player();
        RunUntil(() => next.dealer >= 0);
        next.Play(60);
        Assert.True(next.Ended);
    }

    // the round's result as the server sends it: the final won ends with the prize, a round lost with the lobby
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TheLastResultEndsAsItsDialogSays(bool won)
    {
        LobbyTests.StartGame(Directory.CreateTempSubdirectory("dalrovan").FullName);
        RunUntil(() => DALROVAN.Game.Game.current != null);
        // The match's field and type are set directly and are not joined through the lobby.
        Gc().fieldData = MiscData.Instance().getFieldData("M01");
        Gc().matchType = (int)MATCH_TYPE.ThreeMatch;
        string uid = MiscData.Instance().getUid(), robot = (string)web.Robot("robot1")["uid"];
        // Stage 2 is the final.
        var info = new SseMatchInfo { matchId = "T", stage = 2, state = (int)MatchState.PLAYING };
        info.players.AddRange(new[] { new Player { userId = uid, chips = 10000 }, new Player { userId = robot, chips = 10000 } });
        Messenger.Broadcast("match_info_update", info);
        Engine.RunFor(2);
        var result = new SseMatchResult { matchId = "T", stage = 2 };
        // The winner takes both players' 10000.
        result.players.AddRange(new[] { new Player { userId = uid, chips = won ? 20000 : 0 }, new Player { userId = robot, chips = won ? 0 : 20000 } });
        Messenger.Broadcast("match_result_update", result);
        string dlg = won ? "MatchWinDlg" : "MatchLoseDlg";
        RunUntil(() => Scenes.FindPath(Misc + dlg) != null, 15);
        // The prize is 8000 for a won final and for a lost one alike.
        Assert.Equal(won ? "冠军奖金：8000" : "初级赛奖金：8000", LobbyTests.Label(Misc + dlg + "/awardInfo"));
        Yes(dlg);
        Engine.RunFor(2);
        Assert.Equal(GameCtrlState.Lobby, Gc().curState);
        Assert.Equal(won ? "27500" : "19500", LobbyTests.Label(Misc + "MyBack/Money"));
    }

    // the bracket left after a won round: the own head, hidden for the bracket, comes back to the lobby with its info
    [Fact]
    public void LeavingTheBracketAfterARoundBringsTheOwnHeadBackWithItsInfo()
    {
        // Offline, so only the UI switches are exercised.
        URLs.webBase = "http://127.0.0.1:1";
        LobbyTests.StartGame(Directory.CreateTempSubdirectory("dalrovan").FullName);
        Transform head = GameObject.Find("GlobalUIController").GetComponent<GlobalUIController>().myHeadUI.transform;
        // The bracket (MatchUI) hides the own head. The table and the lobby show it. The second
        // MatchUI stands for the bracket after a round.
        foreach (GlobalUIState state in new[] { GlobalUIState.MatchUI, GlobalUIState.GameUI, GlobalUIState.MatchUI, GlobalUIState.LobbyUI })
        {
            Messenger.Broadcast("change_global_ui_1", state);
            Engine.RunFor(3);
            Assert.Equal(state != GlobalUIState.MatchUI, head.gameObject.activeSelf);
        }
        Assert.True(head.gameObject.activeInHierarchy);
        Assert.Equal(1f, head.Find("extInfo").GetComponent<UIWidget>().alpha);
    }

    /// <summary>
    /// Index 0 is the player and index i is robot i, the slot order the bracket checks use.
    /// </summary>
    static string[] MatchIds() => Enumerable.Range(0, 8).Select(i => i == 0 ? MiscData.Instance().getUid() : (string)web.Robot("robot" + i)["uid"]).ToArray();
}
