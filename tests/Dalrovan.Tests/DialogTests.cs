/*
 * Drives the lobby's dialogs (rank, messages, events, help, own and opponent's profile, nickname,
 * settings) and the in-game exit prompt with simulated clicks and key presses, then checks scene
 * labels and the game controller's state. Each test boots the game with LobbyTests.StartGame on a
 * temporary PlayerPrefs folder. The server field's constructor starts the shared web server once
 * and sets URLs.webBase, and the class constructor then points URLs.faceBase at that server's
 * /face/ route. Dispose clears both again. Click and Key let engine time pass after each input, so
 * the UI has answered before the next assertion reads it.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static LobbyTests;

// the lobby dialogs against the web server stand-in (started by LobbyTests), the back button and quitting
public class DialogTests : System.IDisposable
{
    /// <summary>
    /// Field initializers run before the constructor body, so URLs.webBase is already set when
    /// faceBase is built from it below. Disposing this object nulls webBase again.
    /// </summary>
    readonly LobbyTests server = new LobbyTests();
    /// <summary>
    /// One folder for the whole test. Starting twice on it signs in as the same user, while a new
    /// temporary folder gives a new user.
    /// </summary>
    readonly string dir = Directory.CreateTempSubdirectory("dalrovan").FullName;

    public DialogTests()
    {
        URLs.faceBase = URLs.webBase + "/face/";
    }

    public void Dispose()
    {
        // faceBase is static. Left set, it would send later tests' avatar requests to this server.
        URLs.faceBase = null;
        server.Dispose();
    }

    const string Misc = "UI Root/MiscUICtrl/";

    /// <summary>
    /// One second of engine time after the click, so the dialog it opens or closes has settled
    /// before the caller looks it up.
    /// </summary>
    static void Click(string path)
    {
        UICamera.Click(Scenes.FindPath(path));
        Engine.RunFor(1);
    }

    /// <summary>
    /// Half a second by default. The in-game test passes 0.1 s so that no turn lasts long enough to
    /// start auto play.
    /// </summary>
    static void Key(KeyCode key, float seconds = 0.5f)
    {
        Engine.PressKey(key);
        Engine.RunFor(seconds);
    }

    static string Text(Transform t, string path)
    {
        return t.Find(path).GetComponent<UILabel>().text;
    }

    [Fact]
    public void RankOpensByKeysListsTheServersUsersByWinsAndChipsAndEscapeClosesItThenQuits()
    {
        StartGame(dir);
        // From the lobby's starting selection, down and then right reach the rank button, and
        // Return opens it.
        Key(KeyCode.DownArrow);
        Key(KeyCode.RightArrow);
        Key(KeyCode.Return);
        // each list is the server's users by chips or wins, the new user among them
        foreach (string tab in new[] { "tab0 - Gain", "tab1 - Wealth" })
        {
            Transform list = Scenes.FindPath(Misc + "RankDlg/" + tab + "/Scroll View").transform;
            // Each row becomes a (name, value) pair, with the value label parsed as an int. A
            // value label that is not a number fails the test here.
            var rows = list.Cast<Transform>().Select(r => (Text(r, "Label - Primary"), int.Parse(Text(r, "Label - Value")))).ToList();
            // A new user has 20000 chips and no wins, so the chips tab must list 20000 for the own
            // nickname and the wins tab must list 0.
            Assert.Contains((MiscData.Instance().Nickname, tab.EndsWith("Wealth") ? 20000 : 0), rows);
            // OrderByDescending is stable, so equal values keep their places. The assertion
            // therefore only requires that no row has a higher value than the row above it.
            Assert.Equal(rows.OrderByDescending(r => r.Item2), rows);
            Assert.Equal("1", Text(list.GetChild(0), "RankNum/Label - Num"));
            // Even with faceBase set, the top row's avatar is the default face texture.
            Assert.Equal("UI_Texture/default_face", list.GetChild(0).Find("Avatar").GetComponent<UITexture>().mainTexture.name);
        }
        // The loading placeholder must be gone once the lists are filled.
        Assert.Null(Scenes.FindPath(Misc + "RankDlg/Loading"));

        // With the dialog open, the first Escape only closes it. Only the second Escape, in the
        // bare lobby, asks the engine to quit.
        Key(KeyCode.Escape);
        Assert.Null(Scenes.FindPath(Misc + "RankDlg"));
        Assert.False(Engine.QuitRequested);
        Key(KeyCode.Escape);
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void MessagesAreMarkedReadAndAnEmbeddedButtonActsOnTheServersAnswer()
    {
        StartGame(dir);
        // The seeded messages leave one unread, shown on the message button's indicator.
        Assert.Equal("1", LobbyTests.Label(Misc + "LobbyUI/button_msg/Indicator/Label"));
        Click(Misc + "LobbyUI/button_msg");
        Transform list = Scenes.FindPath(Misc + "MsgDlg/Scroll View").transform;
        // The titles are sorted before comparing, so the order of the list does not matter.
        Assert.Equal(new[] { "公告", "欢迎" }, list.Cast<Transform>().Select(t => Text(t, "Label - Primary")).OrderBy(s => s));
        // Opening the dialog marks the messages read, and the indicator is removed.
        Assert.Null(Scenes.FindPath(Misc + "LobbyUI/button_msg/Indicator"));

        // a GET whose answer is a PROMPT, by keys down to the close button, down and left from 特惠: the dialog closes,
        // the notice shows, and the lobby's keys answer again
        Key(KeyCode.DownArrow);
        Key(KeyCode.DownArrow);
        Key(KeyCode.LeftArrow);
        // The button reached by these keys must carry this action label before it is pressed.
        Assert.Equal("问候", UICamera.selectedObject.GetComponent<EmbeddedButtonLogic>().GetButtonAction().label);
        Key(KeyCode.Return);
        Assert.Null(Scenes.FindPath(Misc + "MsgDlg"));
        // Lobby key navigation works again after the dialog closes: down from the start lands on
        // the event button.
        Key(KeyCode.DownArrow);
        Assert.Equal("button_event", UICamera.selectedObject.name);
        // (the notice queue is static: notices of earlier starts may still be ahead)
        for (int i = 0; i < 30 && LobbyTests.Label("UI Root/PaoMaDeng/gonggao/Label") != "你好"; i++)
            Engine.RunFor(1);
        // After waiting up to 30 seconds of engine time, the notice bar must show the text the
        // server's prompt answer carried.
        Assert.Equal("你好", LobbyTests.Label("UI Root/PaoMaDeng/gonggao/Label"));
        Assert.Equal(GameCtrlState.Lobby, (Singleton.getInstance(ClassName.GAME_CONTROLLER) as GameController).curState);	// the OK is the button's only
    }

    [Fact]
    public void EventsAndHelpOpenByClickAndCloseByTheirButton()
    {
        StartGame(dir);
        // One unseen event is marked on the event button, and clicking the button clears the mark.
        Assert.Equal("1", LobbyTests.Label(Misc + "LobbyUI/BottomRightButtonGroup/button_event/Indicator/Label"));
        Click(Misc + "LobbyUI/BottomRightButtonGroup/button_event");
        Assert.Null(Scenes.FindPath(Misc + "LobbyUI/BottomRightButtonGroup/button_event/Indicator"));
        Assert.Equal("新手礼包", LobbyTests.Label(Misc + "EventDlg/Scroll View/EventItem(Clone)/Label - Primary"));
        Click(Misc + "EventDlg/BGSprite/Close");
        Assert.Null(Scenes.FindPath(Misc + "EventDlg"));
        Click(Misc + "LobbyUI/button_help");
        Assert.NotNull(Scenes.FindPath(Misc + "HelpDlg/Content"));
        Click(Misc + "HelpDlg/BGSprite/Close");
        Assert.Null(Scenes.FindPath(Misc + "HelpDlg"));
        // After both dialogs close, the lobby panel is fully opaque again.
        Assert.Equal(1f, Scenes.FindPath(Misc + "LobbyUI").GetComponent<UIWidget>().alpha);
    }

    [Fact]
    public void OwnProfileShowsStatsAndTasksAndTheOpponentsShowsTheirs()
    {
        // A start on a second folder creates another user, whose uid becomes the opponent. The
        // second start on dir then signs in as the tested user.
        StartGame(Directory.CreateTempSubdirectory("dalrovan").FullName);
        string other = MiscData.Instance().getUid();
        StartGame(dir);
        Click(Misc + "button_self_avator");
        // A new user's stats read 20000 chips, its nickname, and zero championships and wins.
        Assert.Equal(new[] { "20000", MiscData.Instance().Nickname, "0次", "0局" },
            new[] { "Money", "Name", "ChampionCnt", "WinCnt" }.Select(s => LobbyTests.Label(Misc + "ProfileDlg/Stats/" + s + "/k/v")));
        Assert.Equal("练习三局", LobbyTests.Label(Misc + "ProfileDlg/TaskSlot/taskItem_0/Label - Title"));
        // The first task is shown unstarted, at 0 of 3.
        Assert.Equal("0 / 3", LobbyTests.Label(Misc + "ProfileDlg/TaskSlot/taskItem_0/Label - Progress"));
        Click(Misc + "ProfileDlg/BGSprite/Close");

        // This broadcast puts the other user's head on the table without a game server, so its
        // profile can be opened.
        Messenger.Broadcast<string, int>("server_notify_enemy_table_info_2", other, 800);
        Engine.RunFor(1);
        Click(Misc + "enemyHead");
        // The opponent's name is fetched by uid: the name prefix followed by the uid without its
        // leading letter.
        Assert.Equal("玩家" + other.Substring(1), LobbyTests.Label(Misc + "EnemyProfileDlg/Stats/Name/k/v"));
        Assert.Equal("20000", LobbyTests.Label(Misc + "EnemyProfileDlg/Stats/Money/k/v"));
    }

    [Fact]
    public void ANewNicknameShowsInTheLobbyAndAfterTheNextStart()
    {
        StartGame(dir);
        // The nickname is sent to the web server. After one second the lobby label shows it, and
        // the next start on the same folder reads it back from the server's in-memory user.
        MiscData.Instance().ReqSetName("雀友");
        Engine.RunFor(1);
        Assert.Equal("雀友", LobbyTests.Label(Misc + "MyBack/userName"));
        StartGame(dir);
        Assert.Equal("雀友", LobbyTests.Label(Misc + "MyBack/userName"));
    }

    [Fact]
    public void MutingIsKeptWhenTheSettingsAreReopened()
    {
        StartGame(dir);
        Click(Misc + "LobbyUI/BottomRightButtonGroup/button_setting");
        // The audio toggle mutes, setting the listener volume to 0.
        Click(Misc + "SettingDlg/Control - Audio");
        Assert.Equal(0f, AudioListener.volume);
        Click(Misc + "SettingDlg/BGSprite/Close");
        Click(Misc + "LobbyUI/BottomRightButtonGroup/button_setting");
        // Reopening the settings shows the toggle still checked and the volume still 0. Clicking
        // the toggle again brings the volume back to 1.
        Assert.True(Scenes.FindPath(Misc + "SettingDlg/Control - Audio").GetComponent<UIToggle>().value);
        Assert.Equal(0f, AudioListener.volume);
        Click(Misc + "SettingDlg/Control - Audio");
        Assert.Equal(1f, AudioListener.volume);
    }

    [Fact]
    public void EscapeInAGameAsksAndNoStaysWhileYesLeavesForTheLobby()
    {
        StartGame(dir);
        FingerGestures.Tap(Scenes.FindPath("Lobby/pizza_main/practice"));
        GameController gc = Singleton.getInstance(ClassName.GAME_CONTROLLER) as GameController;
        GameModel gm = Singleton.getInstance("GameModel") as GameModel;
        // by keys to a plain turn of the player's, a tile picked: an offer is passed (Escape), a hu taken, the dealer's first
        // turn (init, after a passed offer) discarded, each at once, so that no turn runs into the auto play (托管)
        TVController tv = GameObject.Find("Main Camera").GetComponent<TVController>();
        FieldInfo tvState = typeof(TVController).GetField("curState", BindingFlags.NonPublic | BindingFlags.Instance);
        // The loop runs up to 3600 frames. It answers only the states it handles, and only while
        // the back button is usable and auto play is off.
        for (int i = 0; i < 3600; i++)
        {
            Engine.Frame();
            string state = tvState.GetValue(tv).ToString();
            if (!MiscData.Instance().BackButtonClickable || gm.TrustRobot)
                continue;
            if (state == "ChooseAction")
                Key(KeyCode.Escape, 0.1f);
            else if (state == "winOrDouble")
            {
                // Right and then Return take the win offered.
                Key(KeyCode.RightArrow, 0.1f);
                Key(KeyCode.Return, 0.1f);
            }
            else if (state == "Picking" && gm.getHands(0).Count % 3 == 2 && gm.m_threadState == ThreadState.init)
                Key(KeyCode.Return, 0.1f);
            else if (state == "Picking" && gm.getHands(0).Count % 3 == 2 && gm.m_threadState == ThreadState.pick)
                break;
        }
        // None of the turns above may have let auto play begin.
        Assert.False(gm.TrustRobot);
        int tiles = gm.getHands(0).Count;
        // Escape opens the exit confirmation. Right and Return pick the second button, which
        // closes the dialog and stays in the practice game.
        Key(KeyCode.Escape, 0.1f);
        Assert.Equal("你确定要中途退出游戏吗？", LobbyTests.Label(Misc + "ModalDlg/ExitInfo"));
        Key(KeyCode.RightArrow, 0.1f);
        Key(KeyCode.Return, 0.1f);
        Assert.Null(Scenes.FindPath(Misc + "ModalDlg"));
        Assert.Equal(GameCtrlState.Practice, gc.curState);
        Assert.Equal(tiles, gm.getHands(0).Count);	// 取消 only closes the dialog
        // Return now discards a tile, one fewer in the hand, which shows that the table's keys
        // work again after the dialog.
        Key(KeyCode.Return, 0.1f);
        Assert.Equal(tiles - 1, gm.getHands(0).Count);

        // the table's keys answer again: Escape asks once more
        Key(KeyCode.Escape, 0.1f);
        // Yes leaves for the lobby. The balance is still 20000 and the lobby panel is opaque
        // again.
        Click(Misc + "ModalDlg/button_yes");
        Engine.RunFor(1);
        Assert.Null(Scenes.FindPath(Misc + "ModalDlg"));
        Assert.Equal(GameCtrlState.Lobby, gc.curState);
        Assert.Equal("20000", LobbyTests.Label(Misc + "MyBack/Money"));
        Assert.Equal(1f, Scenes.FindPath(Misc + "LobbyUI").GetComponent<UIWidget>().alpha);
    }
}
