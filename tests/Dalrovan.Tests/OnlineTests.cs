using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using DALROVAN.Network;
using DalrovanServer;
using UnityEngine;
using Xunit;

// Online play: Connection's framing over loopback, and hands through GameServer against the server stand-in's game part.
public class OnlineTests : IDisposable
{
    /// <summary>
    /// These are static, so every test class shares one web server and one game host.
    /// </summary>
    static WebServer web;
    static GameHost host;

    public OnlineTests()
    {
        Servers();
    }

    // the web and game servers, started once on free ports, and the game pointed at them
    internal static WebServer Servers()
    {
        if (web == null)
        {
            // The game port is taken first because the web server is told it before the host
            // starts on it.
            int gamePort = FreePort();
            web = new WebServer(gamePort);
            web.Start(0);
            host = new GameHost(web) { MatchPause = 100 };
            host.Start(gamePort);
        }
        URLs.webBase = "http://127.0.0.1:" + web.Port;
        return web;
    }

    internal static int FreePort()
    {
        // Port 0 lets the system choose a free port. It is read, then released so a server can
        // bind it.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    public void Dispose()
    {
        URLs.webBase = null;
    }

    internal static void RunUntil(Func<bool> done, float seconds = 20)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();	// the servers answer in real time: wait at least 5 s of it
        // The loop runs for at least seconds*30 frames and at least 5 s of real time, unless done.
        // For example, 20 gives 600 frames.
        for (int i = 0; (i < seconds * 30 || clock.ElapsedMilliseconds < 5000) && !done(); i++)
        {
            Engine.Frame();
            System.Threading.Thread.Sleep(1);
        }
        // A timeout fails here, where done is checked once more.
        Assert.True(done());
    }

    static byte[] ReadAll(Socket s, int n)
    {
        byte[] b = new byte[n];
        // Receive may return fewer bytes than asked, so it is repeated until n bytes are in.
        for (int got = 0; got < n; got += s.Receive(b, got, n - got, SocketFlags.None)) { }
        return b;
    }

    [Fact]
    public void ARequestAndAReplyGoThroughConnectionWithItsFraming()
    {
        Engine.Reset();
        LobbyTests.FreshNetworkQueue();
        Messenger.Cleanup();
        new GameObject("Dispatcher").AddComponent<Dispatcher>();
        bool? resolved = null;	// a host name that does not resolve: not connected
        new Connection("nowhere.invalid", 1).connect(ok => resolved = ok);
        // The name lookup may take a long time to fail, so up to 300 s are allowed.
        RunUntil(() => resolved == false, 300);
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var connection = new Connection("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
        // broken starts false, so only the event sets it true.
        bool? connected = null, broken = false;
        connection.connectBroken += (s, e) => broken = true;
        connection.connect(ok => connected = ok);
        // This blocks until the connect started above reaches the listener.
        Socket server = listener.AcceptSocket();
        RunUntil(() => connected == true);
        DeliverData deliver = connection.fork();
        var arrived = new List<DataArrivedEventArgs>();
        deliver.dataArrived += (s, e) => arrived.Add(e);
        int prompt = -1;
        Messenger.AddListener<string, int, float>("show_prompt_3", (text, type, delay) => prompt = type);

        Assert.True(deliver.sendRequest(13, new mj.ReqPlayAction { instId = "G1", data = "{\"type\":\"grab\",\"value\":[]}" }));
        // The header is 8 bytes: body length at 0 and message type at 4, both big-endian.
        byte[] header = ReadAll(server, 8);
        Assert.Equal(13, IPAddress.NetworkToHostOrder(BitConverter.ToInt32(header, 4)));
        byte[] frame = header.Concat(ReadAll(server, IPAddress.NetworkToHostOrder(BitConverter.ToInt32(header, 0)))).ToArray();
        mj.Message request = NetworkHelper.readMessage<mj.Message>(frame, 8);	// the body after the header
        Assert.Equal(1, request.head.version);
        Assert.Equal("G1", NetworkHelper.readMessage<mj.ReqPlayAction>(request.body).instId);
        // The request's sequence is kept as awaiting a reply.
        RunUntil(() => AppGameData.getInstance()._listForRespone.Contains(request.head.sequence));

        // an event with a body, then a bare frame (length 0), arriving in pieces: part of the header, the rest and part of
        // the body, the rest; then the server closes
        var ms = new MemoryStream();
        // The body is wrapped as a Message with only a version in its head.
        new com.dalrovan.ProtobufSerializer().Serialize(ms, new mj.Message { head = new mj.Head { version = 1 }, body = new byte[] { 10, 2, 123, 125 } });
        byte[] body = ms.ToArray();
        // One frame is length, type 201 and the body. A bare 8-byte header with length zero
        // follows.
        byte[] frames = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(body.Length)).Concat(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(201))).Concat(body)
            .Concat(new byte[] { 0, 0, 0, 0, 0, 0, 3, 143 }).ToArray();
        // The cuts fall inside the header and inside the body. With a 10-byte body the pieces are
        // 0 to 3, 3 to 13 and 13 to the end.
        foreach (int[] piece in new[] { new[] { 0, 3 }, new[] { 3, 8 + body.Length / 2 }, new[] { 8 + body.Length / 2, frames.Length } })
        {
            server.Send(frames[piece[0]..piece[1]]);
            // Ten frames with 10 ms between them let each piece be read on its own.
            for (int i = 0; i < 10; i++) { Engine.Frame(); System.Threading.Thread.Sleep(10); }
        }
        RunUntil(() => arrived.Count == 2);
        Assert.Equal(201u, arrived[0].messageType);
        Assert.Equal("{}", NetworkHelper.readMessage<mj.SseGameEvent>(NetworkHelper.readMessage<mj.Message>(arrived[0].message).body).data);
        Assert.Equal(911u, arrived[1].messageType);
        // A frame with length zero arrives with no message.
        Assert.Null(arrived[1].message);

        // a DeliverData given up while a message for it waits in the shared queue: the next one's messages still come
        deliver.dataArrived += (s, e) => deliver.Dispose();
        // Two bare frames arrive. The first one's handler disposes this DeliverData, so the second
        // waits for it in the queue and must not block others.
        server.Send(new byte[] { 0, 0, 0, 0, 0, 0, 3, 144, 0, 0, 0, 0, 0, 0, 3, 145 });
        RunUntil(() => arrived.Count == 3);
        Engine.RunFor(1);
        var later = new List<DataArrivedEventArgs>();
        // A new fork of the same connection receives the messages that come after.
        connection.fork().dataArrived += (s, e) => later.Add(e);
        server.Send(new byte[] { 0, 0, 0, 0, 0, 0, 3, 146 });
        RunUntil(() => later.Count == 1);
        Assert.Equal(914u, later[0].messageType);
        server.Close();
        // The close raises connectBroken and a system broadcast prompt.
        RunUntil(() => broken == true && prompt == (int)PromptType.SystemBroadCast);
        Engine.RunFor(1);
        Assert.Equal(3, arrived.Count);	// nothing more after the close
        Assert.False(connection.isConnected);
        listener.Stop();
    }

    // the player as the table would play: the robot's choice of tile goes out (through the table, once it frees the tiles), a win offered is taken
    internal class Player
    {
        /// <summary>
        /// dealer stays -1 until the hand is dealt. The waits on dealer &gt;= 0 depend on that.
        /// </summary>
        public int dealer = -1, picks, robotThrows;
        public string robotHu;
        public bool drawGame, iWon, free, claim, claimed;	// claim: a peng or chi of the robot's first discard is taken
        public bool ownDraw;	// a hu is taken only on the own draw
        /// <summary>
        /// Only one pending action is kept. Each listener overwrites it, so only the latest offer
        /// is answered.
        /// </summary>
        public Action next;

        public Player()
        {
            // The dealer opens with 14 tiles and no drawn tile, hence -1.
            Messenger.AddListener<int, ArrayList>("show_zhuang_icon_2", (seat, ids) => { dealer = seat; if (seat == 0) next = () => Answer("", -1); });
            Messenger.AddListener<int, string>("ext_check_action_2", (seat, json) => next = () => Answer(json, -1));
            // The drawn tile is the last of the ids.
            Messenger.AddListener<int, ArrayList, string>("pick_tile_res_3", (seat, ids, json) => { if (seat == 0) { picks++; next = () => Answer(json, (int)ids[ids.Count - 1]); } });
            Messenger.AddListener<int, int, string>("on_discard_tile_req_3", (seat, tile, json) =>
            {
                robotThrows++;
                // ownDraw refuses a hu on the robot's discard. Only the own draw's hu, through
                // Answer, is taken.
                if (json.Contains("\"hu\"") && !ownDraw) next = () => Hu();
                else if (claim && robotThrows == 1 && (json.Contains("\"peng\"") || json.Contains("\"chi\""))) next = () => Claim();
                else if (json.Contains("\"actions\"")) next = () => MJMessageHelper.sendPassToServer(LocalGameAgent.PASS);
            });
            Messenger.AddListener<int, string>("enemy_action_result_2", (seat, json) => { if (json.Contains("\"hu\"")) robotHu = json; });
            Messenger.AddListener("huang_zhuang", () => drawGame = true);
            // Throw waits on this flag. The table frees the tiles only when a throw is allowed.
            Messenger.AddListener("unlock_tile_touch", () => free = true);
            Messenger.AddListener("lock_tile_touch", () => free = false);
        }

        public bool Ended => robotHu != null || drawGame || iWon;

        void Hu()
        {
            iWon = true;
            // A fresh HuAction gets the click the table's hu button would send.
            new GameObject("hu").AddComponent<HuAction>().gameObject.SendMessage("OnClick");	// the table's hu button
        }

        // the table's peng or chi button, then the first of the chows offered
        void Claim()
        {
            GameObject button = GameObject.Find("Main Camera").GetComponent<UIView>().uiActions.Cast<GameObject>()
                .FirstOrDefault(b => b.activeSelf && b.GetComponent<ActionInfo>().actionType is "peng" or "chi");
            // If the button has not shown yet, the next frame tries again.
            if (button == null) { next = () => Claim(); return; }
            FingerGestures.Tap(button);
            Engine.Frame();
            ArrayList choices = GameObject.Find("Table").GetComponent<TileChooseView>().uiChoose;
            // The chooser shows only when more than one chow is possible.
            if (choices.Count > 0) FingerGestures.Tap((choices[0] as GameObject).transform.GetChild(0).gameObject);
            claimed = true;
        }

        // the table's pass button (qi), once the kong offered on the drawn tile shows: the offer keeps the tiles locked
        bool Pass()
        {
            GameObject drawn = (Singleton.getInstance("GameModel") as GameModel).m_curPickTile;
            var buttons = GameObject.Find("Main Camera").GetComponent<UIView>().uiActions.Cast<GameObject>().Where(b => b.activeSelf).Select(b => b.GetComponent<ActionInfo>()).ToList();
            // The result is false until the kong offer for the drawn tile shows. Answer then
            // retries the next frame.
            if (!buttons.Any(b => b.actionType == "gang" && b.thrownTile == drawn)) return false;
            GameObject button = buttons.First(b => b.actionType == "qi").gameObject;
            FingerGestures.Tap(button);
            Engine.Frame();
            return true;
        }

        void Answer(string json, int drawn)
        {
            if (json.Contains("\"hu\"")) { Hu(); return; }
            if (json.Contains("\"gang\"") && !Pass()) { next = () => Answer(json, drawn); return; }
            var ai = new AIACTION();	// the tile the library's robot would let go
            LocalGameAgent.main.doAIAction(0, PLAERACTIONTYPE.GRAB, drawn, ref ai);
            // getHandCards holds a count per tile. If the robot's choice is not a throw, the first
            // tile held is thrown.
            Throw(ai.type == AI_ACTION_TYPE.DISCARD || ai.type == AI_ACTION_TYPE.READY ? ai.tile1 : LocalGameAgent.main.getHandCards(0).Cast<int>().ToList().FindIndex(n => n > 0));
        }

        void Throw(int tile)
        {
            // The last tile object with that face is thrown.
            GameObject obj = (Singleton.getInstance("GameModel") as GameModel).getHands(0).Cast<GameObject>().LastOrDefault(t => t.GetComponent<TileObj>().tileFace == tile);
            // The throw is retried until the tiles are free and the tile is in hand.
            if (!free || obj == null) { next = () => Throw(tile); return; }
            // The flag is cleared at once so no second throw goes out before the table locks the
            // tiles.
            free = false;
            Messenger.Broadcast("discard_tile_req_3", obj, 0, string.Empty);
        }

        public void Play(int turns, Func<bool> until = null)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            // The loop runs for turns*60 frames and at least turns*250 ms. Play(80) gives 4800
            // frames and at least 20 s, stopping early when the hand ends or until holds.
            for (int i = 0; (i < turns * 60 || clock.ElapsedMilliseconds < turns * 250) && !Ended && until?.Invoke() != true; i++)
            {
                // next is cleared before the call, so an action that sets a retry is not lost.
                Action a = next;
                next = null;
                a?.Invoke();
                Engine.Frame();
                System.Threading.Thread.Sleep(1);
            }
        }
    }

    // sign in, choose the online room by keys: the search screen asks the game server for a table
    static Player Enter(string dir)
    {
        LobbyTests.StartGame(dir);
        RunUntil(() => DALROVAN.Game.Game.current != null);
        // The server's notice shows that sign-in with the web server finished.
        RunUntil(() => Scenes.FindPath("UI Root/PaoMaDeng/gonggao/Label")?.GetComponent<UILabel>().text == "欢迎来到达罗万麻将，祝您好运！", 5);	// the server's notice
        // One Right from practice selects room_R01.
        Engine.PressKey(KeyCode.RightArrow);
        Engine.Frame();
        Engine.PressKey(KeyCode.Return);
        Engine.Frame();
        Player p = new Player();
        RunUntil(() => p.dealer >= 0);
        return p;
    }

    [Fact]
    public void AnOnlineHandIsPlayedAgainstTheRobotAndTheChipsAreTheServers()
    {
        Player p = Enter(Directory.CreateTempSubdirectory("dalrovan").FullName);
        string uid = MiscData.Instance().getUid();
        Assert.Equal((string)web.Robot()["name"], LobbyTests.Label("UI Root/MiscUICtrl/enemyBack/userName"));
        // The counts sum to 13 tiles, or 14 for the dealer.
        Assert.Equal(13 + (p.dealer == 0 ? 1 : 0), LocalGameAgent.main.getHandCards(0).Cast<int>().Sum());
        Assert.NotEqual("", web.Resume(uid));	// the hand is kept for the player
        int robotChips = (int)web.Robot()["chips"];
        p.Play(80);
        Assert.True(p.Ended);
        // The server drops the kept hand once the hand is over.
        RunUntil(() => web.Resume(uid) == "", 3);
        int chips = (int)web.User(uid)["chips"];
        int reward = p.iWon ? 2000 : 0;	// task 102's, paid by the server; the game adds it when it is claimed
        // The chips only move between the player and the robot. The win's task reward adds 2000 on
        // top.
        Assert.Equal(20000 + robotChips + reward, chips + (int)web.Robot()["chips"]);
        // Only a drawn hand leaves the player's chips unchanged.
        Assert.Equal(p.drawGame, chips == 20000);
        // The task reward is not in the game's chips until it is claimed.
        RunUntil(() => MiscData.Instance().Chips == chips - reward, 5);	// the game moved its chips by the result
        if (p.iWon) Assert.Equal(chips - reward - 20000, AppGameData.getInstance().HuData.Chips);
        Assert.Equal(p.iWon, !MiscData.Instance().hasTask("102"));	// the win metric moved task 102 to complete
        // For example, 21500 chips with no reward gives |1500|/100, which is 15 番.
        if (!p.drawGame)	// the result's fans are the ones the chips were settled on, at the room's 100 a fan
            RunUntil(() => Scenes.FindPath("UI Root/MiscUICtrl/WinningDlg/Middle/MoneyCalc/Label - TotalFanDoubled")?.GetComponent<UILabel>().text == "总计: " + Math.Abs(chips - reward - 20000) / 100 + "番", 5);

        // back from a pause the lobby pings the game server; the answer keeps it from reloading
        var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
        // False means the app is resuming.
        typeof(MiscData).GetMethod("OnApplicationPause", flags).Invoke(MiscData.Instance(), new object[] { false });
        RunUntil(() => !(bool)typeof(MiscData).GetField("needPingRes", flags).GetValue(MiscData.Instance()), 2);
    }

    // a room's entry that the chips do not cover: refused while the search shows, the lobby comes back as it was, the own
    // head's info shown and its profile at a click
    [Fact]
    public void ARoomsEntryTheChipsDoNotCoverEndsTheSearchBackInTheLobby()
    {
        LobbyTests.StartGame(Directory.CreateTempSubdirectory("dalrovan").FullName);
        RunUntil(() => DALROVAN.Game.Game.current != null);
        // 500 is below the room's entry of 1000.
        web.User(MiscData.Instance().getUid())["chips"] = 500;
        GameController gc = Singleton.getInstance("GameController") as GameController;
        Engine.PressKey(KeyCode.RightArrow);
        Engine.Frame();
        Engine.PressKey(KeyCode.Return);
        Engine.Frame();
        // The search starts first. The refusal comes later from the server.
        Assert.Equal(GameCtrlState.VsPlayer, gc.curState);
        RunUntil(() => gc.curState == GameCtrlState.Lobby);
        Engine.RunFor(2);
        Assert.Equal(1f, GameObject.Find("MyHeadUI").transform.Find("extInfo").GetComponent<UIWidget>().alpha);
        UICamera.Click(Scenes.FindPath("UI Root/MiscUICtrl/button_self_avator"));
        Engine.RunFor(1);
        Assert.NotNull(Scenes.FindPath("UI Root/MiscUICtrl/ProfileDlg"));
    }

    [Fact]
    public void StartingAgainMidHandRestoresTheTableFromTheServersSnapshot()
    {
        string dir = Directory.CreateTempSubdirectory("dalrovan").FullName;
        Player p = Enter(dir);
        // hands until one where the player claims the robot's first discard, its only one on the table; the quit comes on
        // the player's turn after the claim
        for (int i = 0; i < 100 && !p.claimed; i++)
        {
            p.claim = true;
            p.Play(80, () => p.claimed);
            if (p.claimed) break;
            // A hand without a claim is played to its end dialog before the next one.
            RunUntil(() => Scenes.FindPath("UI Root/MiscUICtrl/WinningDlg")?.activeInHierarchy == true, 10);
            // The check is for when the last hand left the player with no chips.
            if (MiscData.Instance().Chips <= 0)	// out of chips the game asks to leave: a new player
            {
                p = Enter(dir = Directory.CreateTempSubdirectory("dalrovan").FullName);
                continue;
            }
            // A new Player is made before Return, so its listeners see the next deal.
            p = new Player();
            Engine.PressKey(KeyCode.Return);	// the next hand
            RunUntil(() => p.dealer >= 0);
        }
        Assert.True(p.claimed);
        Engine.RunFor(2);
        // 3n+2 tiles means it is the player's turn after the claim.
        Assert.Equal(2, LocalGameAgent.main.getHandCards(0).Cast<int>().Sum() % 3);
        int[] hand = LocalGameAgent.main.getHandCards(0).Cast<int>().ToArray();
        int flowers = AppGameData.getInstance().Player[0].FlowerTiles.Count;
        int[] robotFlowers = AppGameData.getInstance().Player[1].FlowerTiles.ToArray();

        // This repeats StartGame without its 3 s run. The snapshot could be broadcast in that
        // time, before the listener is added.
        ReConnData mine = null, other = null;
        Engine.Reset();
        LobbyTests.FreshNetworkQueue();
        Messenger.Cleanup();
        Engine.DataPath = dir;
        Scenes.Register();
        Engine.LoadLevel(0);
        RunUntil(() => Scenes.FindPath("UI Root/MiscUICtrl") != null);
        // The listener is added after Messenger.Cleanup, which would drop it.
        Messenger.AddListener<ReConnData, ReConnData>("reset_table_state_2", (a, b) => { mine = a; other = b; });
        RunUntil(() => mine != null);
        // The first 16 tile counts are compared.
        Assert.Equal(hand.Take(16), LocalGameAgent.main.getHandCards(0).Cast<int>().Take(16));
        // The snapshot's hand holds as many tiles as those counts sum to.
        Assert.Equal(hand.Take(16).Sum(), mine.hands.Count);
        Assert.Equal(flowers, mine.flower.Count);
        Assert.Equal(robotFlowers, other.flower.Cast<int>());
        // The robot holds 13 or 14 tiles, each meld counting as 3.
        Assert.InRange(other.hands.Count + 3 * other.meld.Count, 13, 14);
        Assert.NotEmpty(mine.tableTile.Cast<int>().Concat(other.tableTile.Cast<int>()));

        // the table draws the snapshot: the player's hand face up, the robot's backs, flowers, discards and melds laid out
        Engine.RunFor(2);
        GameModel gm = Singleton.getInstance("GameModel") as GameModel;
        Assert.Equal(mine.hands.Cast<int>(), gm.getHands(0).Cast<GameObject>().Select(t => t.GetComponent<TileObj>().tileFace));
        Assert.Equal(other.hands.Count, gm.getHands(1).Count);
        // Discards below 0 are not laid. A 3-tile meld lays 3 and any other meld lays 4.
        int Laid(ReConnData d) => d.hands.Count + d.flower.Count + d.tableTile.Cast<int>().Count(t => t >= 0) + d.meld.Cast<ArrayList>().Sum(m => m.Count == 3 ? 3 : 4);
        Assert.Equal(Laid(mine) + Laid(other), gm.m_totalContainer.Cast<GameObject>().Count(t => t != null && t.activeInHierarchy));
        // on the player's turn (3n+2 tiles in hand) the keys pick (or take an offered ting), else they wait for the robot; the robot may still act in real time
        RunUntil(() => gm.getHands(0).Count % 3 == 2 ? gm.m_threadState == ThreadState.pick || gm.m_threadState == ThreadState.preTingSelect : gm.m_threadState == ThreadState.discard, 5);

        // the keys play the resumed hand as an online hand: its result and the lobby after it show the server's chips
        Player q = new Player();
        // The turn has passed once the hand count changes.
        int held = gm.getHands(0).Count;
        // Left selects a tile. Return throws it, or first takes an offered ting, hence up to three
        // tries.
        Engine.PressKey(KeyCode.LeftArrow);
        for (int i = 0; i < 3 && gm.getHands(0).Count == held && !q.Ended; i++)	// an offered ting is taken, then its tile goes
        {
            Engine.Frame();
            Engine.PressKey(KeyCode.Return);
            Engine.RunFor(1);
        }
        // Either a tile went or the hand already ended.
        Assert.True(gm.getHands(0).Count != held || q.Ended);
        q.Play(80);
        Assert.True(q.Ended);
        string uid = MiscData.Instance().getUid();
        Assert.Equal((string)web.Robot()["name"], LobbyTests.Label("UI Root/MiscUICtrl/enemyBack/userName"));
        RunUntil(() => q.drawGame || Scenes.FindPath("UI Root/MiscUICtrl/WinningDlg")?.activeInHierarchy == true, 10);
        // Escape and then Return leave the result dialog for the lobby.
        Engine.PressKey(KeyCode.Escape);
        Engine.RunFor(1);
        Engine.PressKey(KeyCode.Return);
        // The lobby's money must match the server's chips after the resumed hand.
        RunUntil(() => Scenes.FindPath("UI Root/MiscUICtrl/LobbyUI").activeInHierarchy && LobbyTests.Label("UI Root/MiscUICtrl/MyBack/Money") == web.User(uid)["chips"].ToString(), 5);
    }
}
