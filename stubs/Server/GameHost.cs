// Stand-in for the TCP game server: frames of [int32 BE length][int32 BE GameMsgId][protobuf mj.Message{head, body}],
// as DALROVAN.Network.Connection reads and writes them. It verifies uid/skey against the web part's users, seats the
// player (seat 0) against the robot's user (seat 1, played by the rules library's robot), deals and judges with its own
// copy of the rules library (libMahjongAuthServer.so, so its table is apart from a client's in the same process), sends
// the events in the JSON MJMessageHelper reads, settles the chips in the users' data and keeps an unfinished hand for a
// player who comes back. One table is in play at a time (the library holds one). A match field's id joins a match of
// eight places: the entry is taken, robots fill the other places, each of the player's rounds is one won hand against a
// robot (a drawn hand is dealt again), the robots' pairs are decided at random, and the final's winner is paid the prize.
// A match is given up when its player's connection closes. A room's or a field's entry that the user's chips do not
// cover is refused (ERR_NO_CHIPS).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text.Json.Nodes;
using System.Threading;
using mj;
using ProtoBuf.Meta;

namespace DalrovanServer
{
    public class GameHost
    {
        const int CHI = 0, PENG = 1, MINGGANG = 2, ANGANG = 3, GRAB = 4, THROW = 5, TING = 6;
        const int DISCARD = 1, CHOW = 2, PUNG = 3, KONG = 4, READY = 5, WIN = 6;
        [DllImport("MahjongAuthServer")] static extern int g_initGame();
        [DllImport("MahjongAuthServer")] static extern void setHandPai(int seat);
        [DllImport("MahjongAuthServer")] static extern int g_getHandCards(int seat, int[] outCounts);
        [DllImport("MahjongAuthServer")] static extern void g_addPai(int seat, int tile);
        [DllImport("MahjongAuthServer")] static extern int g_playAction(int seat, int action, ref int tile, int start);
        [DllImport("MahjongAuthServer")] static extern int g_doAIAction(int seat, int type, int tile, int[] outAction);
        [DllImport("MahjongAuthServer")] static extern int g_checkHu(int seat, int tile);
        [DllImport("MahjongAuthServer")] static extern void g_getHuInfo(int seat, int[] outFans);
        [DllImport("MahjongAuthServer")] static extern int g_initRobot(int seat);

        class Table
        {
            public string uid, instId, room;
            public JsonObject[] users;
            public int bet, dealer, turn, lastPos = -1, lastThrow = -1, lastWinner = -1;
            public bool inHand;
            public List<int>[] flowers, thrown;
            public List<int[]>[] combos;
            public bool[] ting, tianTing;
            public int[] doubles;
            public JsonObject[] lastAction;
            public Socket socket;
            public Match match;
        }

        class Match
        {
            public string id, uid, field;
            public string[][] slots = { new string[8], new string[4], new string[2] };
            public int stage;
            public bool won;
            public Socket socket;
        }

        const int MatchChips = 10000;
        readonly Dictionary<string, Match> matches = new Dictionary<string, Match>();
        public int MatchPause = 300;	// ms between a robot's arrival, the start of a round and its deal

        readonly WebServer web;
        readonly Dictionary<string, Table> tables = new Dictionary<string, Table>();
        TcpListener listener;
        int sequence, instances;
        public int Port { get; private set; }

        public GameHost(WebServer web)
        {
            this.web = web;
            // one lock for both parts, the web server's: its lobby asks here for a hand, the game part reads its users
            web.Resume = uid => { lock (web) return tables.TryGetValue(uid, out Table t) && t.inHand ? t.instId : ""; };
        }

        public void Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(() => { try { while (true) { Socket s = listener.AcceptSocket(); new Thread(() => Serve(s)) { IsBackground = true }.Start(); } } catch (Exception) { } }) { IsBackground = true }.Start();
        }

        static byte[] Bytes(object o) { var ms = new MemoryStream(); RuntimeTypeModel.Default.Serialize(ms, o); return ms.ToArray(); }
        static T Read<T>(byte[] b) => (T)RuntimeTypeModel.Default.Deserialize(new MemoryStream(b ?? new byte[0]), null, typeof(T));

        static bool ReadAll(Socket s, byte[] buf)
        {
            for (int n = 0, r; n < buf.Length; n += r)
                if ((r = s.Receive(buf, n, buf.Length - n, SocketFlags.None)) == 0) return false;
            return true;
        }

        void Send(Socket s, GameMsgId id, object body)
        {
            if (s == null) return;
            byte[] msg = Bytes(new Message { head = new Head { version = 1, sequence = ++sequence }, body = body == null ? null : Bytes(body) });
            byte[] frame = new byte[8 + msg.Length];
            BitConverter.GetBytes(IPAddress.HostToNetworkOrder(msg.Length)).CopyTo(frame, 0);
            BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int)id)).CopyTo(frame, 4);
            msg.CopyTo(frame, 8);
            try { s.Send(frame); } catch (Exception) { }
        }

        void Event(Table t, JsonObject e) => Send(t.socket, GameMsgId.MSGID_SSE_GAME_EVENT, new SseGameEvent { data = e.ToJsonString() });

        void Serve(Socket s)
        {
            JsonObject user = null;
            byte[] header = new byte[8];
            try
            {
                while (ReadAll(s, header))
                {
                    byte[] body = new byte[IPAddress.NetworkToHostOrder(BitConverter.ToInt32(header, 0))];
                    if (!ReadAll(s, body)) break;
                    var id = (GameMsgId)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(header, 4));
                    byte[] inner = Read<Message>(body).body;
                    Console.WriteLine("game " + id);
                    lock (web)
                    {
                        if (id == GameMsgId.MSGID_REQ_VERIFY)
                        {
                            ReqVerify v = Read<ReqVerify>(inner);
                            user = web.Verified(v.uid, v.skey);
                            Send(s, GameMsgId.MSGID_RES_VERIFY, new ResVerify { ret = user == null ? (int)GameRetCode.ERR_USER_STATE : 0 });
                            if (user != null) Send(s, GameMsgId.MSGID_SSE_BCAST, new SseNotify { data = web.Notice() });
                        }
                        else if (id == GameMsgId.MSGID_REQ_PING) Send(s, GameMsgId.MSGID_RES_PING, null);
                        else if (user != null) Handle(s, (string)user["uid"], id, inner);
                    }
                }
            }
            catch (Exception e) { Console.WriteLine(e); }
            lock (web)
            {
                foreach (Table t in tables.Values) if (t.socket == s) t.socket = null;
                foreach (Match m in matches.Values.Where(m => m.socket == s).ToList()) { matches.Remove(m.uid); tables.Remove(m.uid); }
            }
            s.Close();
        }

        void Handle(Socket s, string uid, GameMsgId id, byte[] inner)
        {
            tables.TryGetValue(uid, out Table t);
            switch (id)
            {
                case GameMsgId.MSGID_REQ_INIT_PLAY:
                    bool resume = t != null && t.inHand;
                    if (!resume)
                    {
                        string room = Read<ReqInitPlay>(inner).roomId;
                        JsonNode field = web.Field(room);	// a match field, else a room
                        if ((int)web.User(uid)["chips"] < (field != null ? (int)field["entry"] : web.RoomEntry(room))) { Send(s, GameMsgId.MSGID_RES_INIT_PLAY, new ResInitPlay { ret = (int)GameRetCode.ERR_NO_CHIPS }); break; }
                        if (field != null) { JoinMatch(s, uid, room); break; }
                        t = tables[uid] = new Table { uid = uid, instId = "G" + ++instances, room = room, users = new[] { web.User(uid), web.Robot() }, bet = web.RoomBet(room) };
                    }
                    t.socket = s;
                    var info = new SseTableInfo { instId = t.instId, roomId = t.room };
                    foreach (JsonObject u in t.users) info.players.Add(new Player { userId = (string)u["uid"], chips = (int)u["chips"] });
                    Send(s, GameMsgId.MSGID_SSE_TABLE_INFO, info);
                    Send(s, GameMsgId.MSGID_RES_INIT_PLAY, new ResInitPlay { instId = t.instId, data = resume ? Snapshot(t).ToJsonString() : "" });
                    if (!resume) Deal(t);
                    break;
                case GameMsgId.MSGID_REQ_PLAY_READY:
                    Send(s, GameMsgId.MSGID_RES_PLAY_READY, null);
                    if (matches.TryGetValue(uid, out Match m) && m.won) { NextRound(m); break; }
                    if (t != null && !t.inHand) Deal(t);
                    break;
                case GameMsgId.MSGID_REQ_QUIT_PLAY:
                    if (t != null && !t.inHand) tables.Remove(uid);
                    Send(s, GameMsgId.MSGID_RES_QUIT_PLAY, null);
                    break;
                case GameMsgId.MSGID_REQ_PLAY_ACTION:
                    if (t == null || !t.inHand) { Send(s, GameMsgId.MSGID_RES_PLAY_ACTION, new ResPlayAction { ret = (int)GameRetCode.ERR_NOT_FOUND }); break; }
                    JsonObject a = JsonNode.Parse(Read<ReqPlayAction>(inner).data).AsObject();
                    Player0(t, (string)a["type"], a["value"].AsArray().Select(v => (int)v).ToList());
                    break;
            }
        }

        static int[] Hand(int seat) { int[] c = new int[18]; g_getHandCards(seat, c); return c; }

        // draws for a seat until a tile that is not a flower: the flowers, then that tile; null when the wall is empty
        List<int> Draw(Table t, int seat)
        {
            var tiles = new List<int>();
            int tile = 0;
            do
            {
                if (g_playAction(seat, GRAB, ref tile, 0) == 0) { Result(t, -1, -1); return null; }
                tiles.Add(tile);
                if (tile >= 16) t.flowers[seat].Add(tile);
            } while (tile >= 16);
            g_addPai(seat, tile);
            t.turn = t.lastPos = seat;
            t.lastAction[seat] = Act("grab", tile);
            return tiles;
        }

        static JsonObject Act(string type, params int[] v) => new JsonObject { ["type"] = type, ["value"] = new JsonArray(v.Select(x => (JsonNode)x).ToArray()) };
        static JsonArray Arr(IEnumerable<int> v) => new JsonArray(v.Select(x => (JsonNode)x).ToArray());

        void Deal(Table t)
        {
            t.inHand = true;
            t.flowers = new[] { new List<int>(), new List<int>() };
            t.thrown = new[] { new List<int>(), new List<int>() };
            t.combos = new[] { new List<int[]>(), new List<int[]>() };
            t.ting = new bool[2];
            t.tianTing = new bool[2];
            t.doubles = new int[2];
            t.lastAction = new[] { Act("", new int[0]), Act("", new int[0]) };
            t.lastThrow = t.lastPos = -1;
            t.dealer = t.lastWinner >= 0 ? t.lastWinner : Random.Shared.Next(2);
            g_initGame();
            setHandPai(0);
            setHandPai(1);
            int[] drawn = new int[2];
            for (int seat = 0; seat < 2; seat++)
                for (int f = 16; f < 18; f++)
                    if (Hand(seat)[f] > 0)
                    {
                        int x = f;
                        g_playAction(seat, THROW, ref x, 0);
                        t.flowers[seat].Add(f);
                        if (Draw(t, seat) == null) return;
                    }
            List<int> dealerTiles = Draw(t, t.dealer);
            if (dealerTiles == null) return;
            t.lastPos = -1;
            t.lastAction[t.dealer] = Act("", new int[0]);
            var seats = new JsonArray();
            for (int seat = 0; seat < 2; seat++)
                seats.Add(new JsonObject { ["cardsInHand"] = seat == 0 ? Arr(Hand(0).Take(16)) : Arr(new[] { Hand(1).Sum() }), ["cardsFlower"] = Arr(t.flowers[seat]) });
            Event(t, new JsonObject { ["type"] = "deal", ["value"] = seats });
            g_initRobot(1);
            if (t.dealer == 1) Robot(t, GRAB, dealerTiles.Last());
        }

        // the player's action (ReqPlayAction data: type, value)
        void Player0(Table t, string type, List<int> v)
        {
            int tile = t.lastThrow;
            switch (type)
            {
                case "grab":
                    List<int> tiles = Draw(t, 0);
                    if (tiles != null) Send(t.socket, GameMsgId.MSGID_RES_PLAY_ACTION, new ResPlayAction { data = Arr(tiles).ToJsonString() });
                    return;
                case "throw":
                case "ting":
                    tile = v[0];
                    if (g_playAction(0, THROW, ref tile, 0) == 0) break;
                    Discarded(t, 0, tile, type == "ting");
                    Send(t.socket, GameMsgId.MSGID_RES_PLAY_ACTION, new ResPlayAction());
                    Robot(t, THROW, tile);
                    return;
                case "chi":
                    int start = Math.Min(v.Min(), tile);
                    if (g_playAction(0, CHI, ref tile, start) == 0) break;
                    Claimed(t, 0, "chi", new[] { start, start + 1, start + 2 });
                    Send(t.socket, GameMsgId.MSGID_RES_PLAY_ACTION, new ResPlayAction());
                    return;
                case "peng":
                    if (g_playAction(0, PENG, ref tile, 0) == 0) break;
                    Claimed(t, 0, "peng", new[] { tile, tile, tile });
                    Send(t.socket, GameMsgId.MSGID_RES_PLAY_ACTION, new ResPlayAction());
                    return;
                case "gang":
                    tile = v.Count == 3 ? tile : v[0];
                    if (g_playAction(0, v.Count == 4 ? ANGANG : MINGGANG, ref tile, 0) == 0) break;
                    if (v.Count == 3) Claim(t.thrown[1]);
                    t.combos[0].RemoveAll(c => c.Length == 3 && c[0] == tile && c[1] == tile);
                    t.combos[0].Add(v.Count == 4 ? new[] { -tile, -tile, -tile, -tile } : new[] { tile, tile, tile, tile });
                    t.lastAction[0] = Act("gang", tile);
                    Send(t.socket, GameMsgId.MSGID_RES_PLAY_ACTION, new ResPlayAction());
                    return;
                case "double":
                    t.doubles[0]++;
                    Send(t.socket, GameMsgId.MSGID_RES_PLAY_ACTION, new ResPlayAction());
                    return;
                case "hu":
                    int huTile = Hand(0).Sum() % 3 == 1 ? tile : -1;
                    if (g_checkHu(0, huTile) == 0) break;
                    Send(t.socket, GameMsgId.MSGID_RES_PLAY_ACTION, new ResPlayAction());
                    Result(t, 0, huTile >= 0 ? huTile : t.lastAction[0]["value"][0].GetValue<int>());
                    return;
            }
            Send(t.socket, GameMsgId.MSGID_RES_PLAY_ACTION, new ResPlayAction { ret = (int)GameRetCode.ERR_PLAY_ACTION });
        }

        // a claimed discard stays in the thrower's list, negative as the game's snapshot reader drops it (~tile: face 0 too)
        static void Claim(List<int> thrown) => thrown[thrown.Count - 1] = ~thrown[thrown.Count - 1];

        // a seat claimed the other's last discard
        void Claimed(Table t, int seat, string type, int[] meld)
        {
            Claim(t.thrown[1 - seat]);
            t.combos[seat].Add(meld);
            t.turn = t.lastPos = seat;
            t.lastAction[seat] = Act(type, meld[0]);
        }

        // a seat's discard (with its ting, when ready) is on the table; the other seat is next
        static void Discarded(Table t, int seat, int tile, bool ready)
        {
            if (ready) { g_playAction(seat, TING, ref tile, 0); t.ting[seat] = true; t.tianTing[seat] = OnTable(t) == (t.dealer == seat ? 0 : 1); }
            t.thrown[seat].Add(tile);
            t.lastThrow = tile;
            t.turn = 1 - seat;
            t.lastPos = seat;
            t.lastAction[seat] = Act(ready ? "ting" : "throw", tile);
        }

        void RobotThrow(Table t, int tile, bool ready)
        {
            g_playAction(1, THROW, ref tile, 0);
            Discarded(t, 1, tile, ready);
            Event(t, ready ? new JsonObject { ["type"] = "action", ["data"] = Act("ting", tile) } : Act("throw", tile));
        }

        // the robot answers: GRAB (it drew tile) or THROW (the player discarded tile)
        void Robot(Table t, int type, int tile)
        {
            int[] o = new int[5];
            g_doAIAction(1, type, tile, o);
            switch (o[0])
            {
                case WIN:
                    if (g_checkHu(1, type == THROW ? tile : -1) != 0) { Result(t, 1, tile); return; }
                    break;
                case DISCARD:
                case READY:
                    RobotThrow(t, o[1], o[0] == READY);
                    return;
                case KONG:
                    int k = o[1];
                    bool concealed = Hand(1)[k] == 4;
                    g_playAction(1, concealed ? ANGANG : MINGGANG, ref k, 0);
                    t.combos[1].RemoveAll(c => c.Length == 3 && c[0] == k && c[1] == k);
                    t.combos[1].Add(concealed ? new[] { -k, -k, -k, -k } : new[] { k, k, k, k });
                    Event(t, new JsonObject { ["type"] = "action", ["data"] = concealed ? Act("gang", 0, 0, 0, 0) : Act("gang", k) });
                    RobotDraw(t);
                    return;
                case PUNG:
                case CHOW:
                    int start = o[0] == PUNG ? tile : Math.Min(tile, Math.Min(o[1], o[2]));
                    if (g_playAction(1, o[0] == PUNG ? PENG : CHI, ref tile, start) == 0) break;
                    Claimed(t, 1, o[0] == PUNG ? "peng" : "chi", o[0] == PUNG ? new[] { tile, tile, tile } : new[] { start, start + 1, start + 2 });
                    Event(t, new JsonObject { ["type"] = "action", ["data"] = o[0] == PUNG ? Act("peng", tile, tile) : Act("chi", o[1], o[2]) });
                    RobotThrow(t, o[4], o[3] == READY);
                    return;
            }
            if (type == THROW) RobotDraw(t);
        }

        void RobotDraw(Table t)
        {
            List<int> tiles = Draw(t, 1);
            if (tiles == null) return;
            Event(t, new JsonObject { ["type"] = "action", ["data"] = Act("grab", tiles.Count > 1 ? tiles.SkipLast(1).Append(-1).ToArray() : new int[0]) });	// the flowers, then the hidden tile
            Robot(t, GRAB, tiles.Last());
        }

        // tiles put on the table (discards and melds), as AppGameData counts them for tian ting and tian/di/ren hu
        static int OnTable(Table t) => t.thrown.Sum(x => x.Count(tile => tile >= 0)) + t.combos.Sum(x => x.Count);

        // the hand's end: winner seat (-1 drawn hand); the fans as the game's practice side counts them (the library's, ting,
        // self-draw, tian/di/ren hu, 5 for flower 16, a double for flower 17), the room's bet and the doubles, settled in the users' data
        void Result(Table t, int winner, int huTile)
        {
            t.inHand = false;
            var value = new JsonObject { ["winner"] = winner };
            if (winner >= 0)
            {
                int[] fans = new int[129];
                g_getHuInfo(winner, fans);
                var extra = new List<int>();
                bool selfDraw = t.lastPos == winner;
                int table = OnTable(t);
                if (t.ting[winner]) extra.Add(t.tianTing[winner] ? FanEnum.TIAN_TING : FanEnum.TING);
                if (selfDraw) extra.Add(FanEnum.SELF_DRAW);
                if (table == 0 && selfDraw || table == 1) extra.Add(table == 0 ? 8 : selfDraw ? 9 : 10);
                int fan = fans[0] + extra.Sum(FanLogic.getNum) + (t.flowers[winner].Contains(16) ? 5 : 0);
                int doubles = t.doubles[winner] + (t.flowers[winner].Contains(17) ? 1 : 0);
                JsonObject loser = t.users[1 - winner];
                int chips = Math.Min(t.bet * fan * (1 << doubles), (int)loser["chips"]);
                lock (web)
                {
                    loser["chips"] = (int)loser["chips"] - chips;
                    t.users[winner]["chips"] = (int)t.users[winner]["chips"] + chips;
                }
                // an online hand won: the win metric (1002) as the web side counts the game's metrics, and the won hands
                if (t.match == null) lock (web)
                {
                    t.users[winner]["metrics"]["duelWinCnt"] = (int)t.users[winner]["metrics"]["duelWinCnt"] + 1;
                    if (winner == 0) Send(t.socket, GameMsgId.MSGID_SSE_STATUS_UPDATE, new SseNotify { data = web.UpdateMetrics(t.users[0], new JsonObject { ["1002"] = 1 }).ToJsonString() });
                }
                int[] hand = Hand(winner);
                if (t.lastPos == winner && huTile >= 0) hand[huTile]--;
                value["chips"] = chips;
                value["doubles"] = t.doubles[winner];
                value["fannum"] = fan;
                value["huCardId"] = huTile;
                value["handType"] = Arr(Enumerable.Range(0, 128).Where(i => fans[i + 1] > 0).Concat(extra));
                value["comboCards"] = new JsonArray(t.combos[winner].Select(c => (JsonNode)new JsonObject { ["type"] = c.Length == 3 ? (c[0] == c[1] ? 1 : 0) : c[0] > 0 || c[1] > 0 ? 2 : 3, ["id"] = Math.Abs(c[0]) }).ToArray());
                value["handCards"] = Arr(hand.Take(16));
                t.lastWinner = winner;
            }
            Event(t, new JsonObject { ["type"] = "result", ["value"] = value });
            if (t.match == null) return;	// a room's hand: the game moves its own chips by the result (PlayerInfo)
            if (winner >= 0) RoundOver(t, winner);
            Send(t.socket, GameMsgId.MSGID_SSE_STATUS_UPDATE, new SseNotify { data = "[{\"type\":2}]" });
        }

        // the hand as MJMessageHelper.onActionDisconnectGoBack reads it (seats in server order; the other's hand only counted)
        static JsonObject Snapshot(Table t)
        {
            var seats = new JsonArray();
            for (int seat = 0; seat < 2; seat++)
                seats.Add(new JsonObject
                {
                    ["cardsInHand"] = seat == 0 ? Arr(Hand(0)) : Arr(new[] { Hand(1).Sum() }),
                    ["cardsFlower"] = Arr(t.flowers[seat]), ["cardsThrown"] = Arr(t.thrown[seat]), ["isTing"] = t.ting[seat] ? "true" : "false",
                    ["doubles"] = t.doubles[seat], ["cardsCombo"] = new JsonArray(t.combos[seat].Select(c => (JsonNode)Arr(c)).ToArray()),
                    ["lastAction"] = t.lastAction[seat].DeepClone(),
                });
            return new JsonObject { ["seats"] = seats, ["dealer"] = t.dealer, ["turn"] = t.turn, ["lastActionPos"] = t.lastPos };
        }

        void Later(Action a) => new Thread(() => { Thread.Sleep(MatchPause); lock (web) a(); }) { IsBackground = true }.Start();

        bool Live(Match m) => matches.TryGetValue(m.uid, out Match now) && now == m;

        void Info(Match m, MatchState state)
        {
            var info = new SseMatchInfo { matchId = m.id, stage = m.stage, state = (int)state };
            foreach (string id in m.slots[m.stage]) info.players.Add(new Player { userId = id ?? "", chips = id == null ? 0 : MatchChips });
            Send(m.socket, GameMsgId.MSGID_SSE_MATCH_INFO, info);
        }

        // the player takes place 0 for the field's entry; robots come one by one, then the quarter-finals start
        void JoinMatch(Socket s, string uid, string field)
        {
            JsonObject user = web.User(uid);
            lock (web) user["chips"] = (int)user["chips"] - (int)web.Field(field)["entry"];
            tables.Remove(uid);
            Match m = matches[uid] = new Match { id = "M" + ++instances, uid = uid, field = field, socket = s };
            m.slots[0][0] = uid;
            Send(s, GameMsgId.MSGID_RES_INIT_PLAY, new ResInitPlay { instId = m.id });
            Info(m, MatchState.WAITING);
            Action arrive = null;
            arrive = () =>
            {
                if (!Live(m)) return;
                int free = Array.IndexOf(m.slots[0], null);
                if (free < 0) { Round(m); return; }
                m.slots[0][free] = (string)web.Robot("robot" + free)["uid"];
                Info(m, MatchState.WAITING);
                Later(arrive);
            };
            Later(arrive);
        }

        // the player's round: a table against the robot of the next place, with the match's chips
        void Round(Match m)
        {
            if (!Live(m)) return;
            Info(m, MatchState.PLAYING);
            string other = m.slots[m.stage][1];
            Table t = tables[m.uid] = new Table { uid = m.uid, instId = "G" + ++instances, room = m.field, bet = (int)web.Field(m.field)["baseBet"], socket = m.socket, match = m,
                users = new[] { new JsonObject { ["uid"] = m.uid, ["chips"] = MatchChips }, new JsonObject { ["uid"] = other, ["chips"] = MatchChips } } };
            var info = new SseTableInfo { instId = t.instId, roomId = t.room };
            foreach (JsonObject u in t.users) info.players.Add(new Player { userId = (string)u["uid"], chips = MatchChips });
            Send(m.socket, GameMsgId.MSGID_SSE_TABLE_INFO, info);
            Later(() => { if (tables.TryGetValue(m.uid, out Table now) && now == t) Deal(t); });
        }

        // the hand decided the player's pair; the robots' pairs are drawn; the winners go on, the final's is paid
        void RoundOver(Table t, int winner)
        {
            Match m = t.match;
            string[] ids = m.slots[m.stage];
            for (int pair = 2; pair < ids.Length; pair += 2) Decide(m, pair + Random.Shared.Next(2));
            Decide(m, winner);
            tables.Remove(m.uid);
            m.won = winner == 0;
            if (m.won && m.stage < 2) return;
            matches.Remove(m.uid);
            JsonObject user = web.User(m.uid);
            if (m.won) lock (web) user["chips"] = (int)user["chips"] + (int)web.Field(m.field)["prizes"][0];
        }

        // a pair's result: the winner with the table chips it held as the deciding hand began (MatchController moves the
        // table's chips to them; the hand's own chips come with its result), the loser with none
        void Decide(Match m, int w)
        {
            string[] ids = m.slots[m.stage];
            var r = new SseMatchResult { matchId = m.id, stage = m.stage };
            r.players.Add(new Player { userId = ids[w], chips = MatchChips });
            r.players.Add(new Player { userId = ids[w ^ 1], chips = 0 });
            Send(m.socket, GameMsgId.MSGID_SSE_MATCH_RESULT, r);
            if (m.stage < 2) m.slots[m.stage + 1][w / 2] = ids[w];
        }

        // the player is ready after a won round: the next stage's bracket, then its round
        void NextRound(Match m)
        {
            m.won = false;
            m.stage++;
            Info(m, MatchState.WAITING);
            Later(() => Round(m));
        }
    }
}
