using System.IO;
using DalrovanServer;
using UnityEngine;
using Xunit;

public class LobbyTests : System.IDisposable
{
    /// <summary>
    /// Static: the server and the users it holds in memory last across all tests and instances, and
    /// it is never stopped.
    /// </summary>
    static WebServer server;

    public LobbyTests()
    {
        if (server == null)
        {
            server = new WebServer(OnlineTests.FreePort());	// a game server port of its own, where nothing listens
            server.Start(0);
        }
        // Set on every construction, because Dispose nulls it after each test.
        URLs.webBase = "http://127.0.0.1:" + server.Port;
    }

    public void Dispose()
    {
        URLs.webBase = null;
    }

    // the start on a given PlayerPrefs folder, run until the lobby is up
    internal static void StartGame(string dataPath)
    {
        Engine.Reset();
        FreshNetworkQueue();
        // Listeners added by earlier starts or tests are removed before the new start adds its
        // own.
        Messenger.Cleanup();
        // Set before LoadLevel, so that the game's PlayerPrefs, and with them the signed-in
        // device, come from this folder.
        Engine.DataPath = dataPath;
        Scenes.Register();
        Engine.LoadLevel(0);
        Engine.RunFor(3);
    }

    // a start after Engine.Reset is a new process, where the network's shared operation queue is empty: an operation whose
    // dispatch the reset dropped never completes, and every message after it, in any later test, would wait behind it
    internal static void FreshNetworkQueue() => typeof(DALROVAN.Network.OperationQueue).GetField("_sharedQueue", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
        .SetValue(null, new DALROVAN.Network.OperationQueue());

    internal static string Label(string path)
    {
        return Scenes.FindPath(path).GetComponent<UILabel>().text;
    }

    static GameController Controller()
    {
        return Singleton.getInstance(ClassName.GAME_CONTROLLER) as GameController;
    }

    [Fact]
    public void NewDeviceSignsInAndTheLobbyShowsTheServersUserAndItems()
    {
        StartGame(Directory.CreateTempSubdirectory("dalrovan").FullName);
        MiscDataStore store = GameObject.Find("Persistent Object").GetComponent<MiscDataStore>();
        // The server hands out uids that start with "u".
        Assert.StartsWith("u", store.uid);
        // A new user's name is the prefix followed by its uid without the leading letter, and a
        // new user starts with 20000 chips.
        Assert.Equal("玩家" + store.uid.Substring(1), Label("UI Root/MiscUICtrl/MyBack/userName"));
        Assert.Equal("20000", Label("UI Root/MiscUICtrl/MyBack/Money"));
        Transform pizza = Scenes.FindPath("Lobby/pizza_main").transform;
        // The lobby items are ordered practice, room R01, then match M01, each named after its
        // server id.
        Assert.Equal(new[] { "practice", "room_R01", "match_M01" }, new[] { pizza.GetChild(0).name, pizza.GetChild(1).name, pizza.GetChild(2).name });
        Assert.Equal("1000 准入", pizza.GetChild(1).Find("EntryText").GetComponent<TextMesh>().text);
        Assert.Equal("报名费500", pizza.GetChild(2).Find("feeText").GetComponent<TextMesh>().text);
        Assert.Equal(GameCtrlState.Lobby, Controller().curState);
    }

    [Fact]
    public void KnownDeviceSignsInAsTheSameUser()
    {
        string dir = Directory.CreateTempSubdirectory("dalrovan").FullName;
        StartGame(dir);
        string first = GameObject.Find("Persistent Object").GetComponent<MiscDataStore>().uid;
        StartGame(dir);
        Assert.Equal(first, GameObject.Find("Persistent Object").GetComponent<MiscDataStore>().uid);
    }

    [Fact]
    public void KeysMoveOverTheItemsAndReturnChoosesAnOnlineRoom()
    {
        StartGame(Directory.CreateTempSubdirectory("dalrovan").FullName);
        // One Right from practice selects room R01, and Return chooses it, which puts the
        // controller into the VsPlayer state for that room.
        Engine.PressKey(KeyCode.RightArrow);
        Engine.Frame();
        Engine.PressKey(KeyCode.Return);
        Engine.Frame();
        GameController gc = Controller();
        Assert.Equal(GameCtrlState.VsPlayer, gc.curState);
        Assert.Equal("R01", gc.instanceId);
        Assert.Equal("初级场", gc.roomData.name);
    }

    [Fact]
    public void WithNoServerTheGameGoesOfflineAndPracticeStarts()
    {
        // Nothing listens on port 1, so sign-in fails. Dispose resets webBase for later tests.
        URLs.webBase = "http://127.0.0.1:1";
        StartGame(Directory.CreateTempSubdirectory("dalrovan").FullName);
        // The failure shows on the notice bar, the message button is disabled and the name falls
        // back to the guest label.
        Assert.Equal(Strings.getString(StringEnum.CONNECT_FAILED), Label("UI Root/PaoMaDeng/gonggao/Label"));
        Assert.False(Scenes.FindPath("UI Root/MiscUICtrl/LobbyUI/button_msg").GetComponent<UIButton>().isEnabled);
        Assert.Equal("游客", Label("UI Root/MiscUICtrl/MyBack/userName"));
        FingerGestures.Tap(Scenes.FindPath("Lobby/pizza_main/practice"));
        GameController gc = Controller();
        Assert.Equal(GameCtrlState.Practice, gc.curState);
        // Offline practice uses match type -1.
        Assert.Equal(-1, gc.matchType);

        // back from the table: the lobby and its carousel come back
        Engine.RunFor(1);
        // This broadcast stands for leaving the table and returning to the lobby.
        Messenger.Broadcast("change_global_ui_1", GlobalUIState.LobbyUI);
        Engine.RunFor(1);
        Assert.Equal(GameCtrlState.Lobby, gc.curState);
        Assert.Equal(1f, Scenes.FindPath("UI Root/MiscUICtrl/LobbyUI").GetComponent<UIWidget>().alpha);
        Assert.False(Scenes.FindPath("Lobby/pizza_main/practice").GetComponent<PizzaScrollViewItem>().InteractDisabled);
    }
}
