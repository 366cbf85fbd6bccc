/*
 * Whole practice hands are driven frame by frame while each step's invariants are checked. Table
 * builds the practice table, and PlayHand registers Messenger listeners that record the dealer,
 * the player's draws, the robot's discards, the offers and the robot's melds. On each frame, once
 * the dispatcher's queue is empty, PlayHand answers a pending offer or throws a tile through
 * MJMessageHelper, as the table would. Listener assertions run inside Check, so a failure is kept
 * in fault and rethrown by the frame loop. After a win, the fans and the chip transfer are checked
 * against the chips read before the deal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MiniJSON;
using UnityEngine;
using Xunit;

// Whole practice hands against the robot: GameServer -> LocalGame -> MJMessageHelper -> MessageDispatcher -> GameProxy,
// the player answering with MJMessageHelper.sendActionToServer/sendPassToServer as the table does.
public class PracticeHandTests
{
    // the objects of the path as the program joins them; practice (matchType -1) with a room
    public static void Table()
    {
        // Resetting the engine, the listeners and the dispatcher's queue first keeps objects and
        // messages left by an earlier test away from this table.
        Engine.Reset();
        Messenger.Cleanup();
        MessageDispatcher.Instance().Clear();
        GameObject table = Scenes.Obj("Table", null, typeof(ConfigForDebug), typeof(GameModel), typeof(GameController), typeof(GameProxy));
        GameController gc = table.GetComponent<GameController>();
        gc.matchType = -1;
        gc.roomData = new RoomData { name = "practice", baseBet = 100 };
    }

    /// <summary>
    /// The dispatcher's private queue is read by reflection: PlayHand acts only when it is empty,
    /// so the player never answers while server messages are still undelivered.
    /// </summary>
    static int Pending() => ((ICollection)typeof(MessageDispatcher).GetField("queue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(MessageDispatcher.Instance())).Count;
    /// <summary>
    /// The result holds a count per tile type, so hand[x] is how many of tile x are held and Sum()
    /// is the number of tiles in hand.
    /// </summary>
    static int[] HandOf(int seat) => LocalGameAgent.main.getHandCards(seat).Cast<int>().ToArray();
    /// <summary>
    /// Find returns the first action of the given type, or null when there is none or when the list
    /// itself is null.
    /// </summary>
    static List<object> Actions(string json) => (Json.Deserialize(json) as Dictionary<string, object>)["actions"] as List<object>;
    static IDictionary Find(List<object> actions, string type) => actions?.Cast<IDictionary>().FirstOrDefault(a => (string)a["type"] == type);
    static List<int> Ints(object list) => MJMessageHelper.parseIntList(list as List<object>);
    // the engine logs what a listener throws; keep it for the test
    static Exception fault;
    /// <summary>
    /// Only the first exception is kept, so the loop reports the earliest failure rather than a
    /// later one.
    /// </summary>
    static void Check(Action a) { try { a(); } catch (Exception e) { fault ??= e; } }

    // one hand driven frame by frame; returns the winner's seat, or -1 for an empty wall
    static int PlayHand(Action afterDeal = null)
    {
        AppGameData data = AppGameData.getInstance();
        // myMelds and robotMelds count 3 tiles each in the tile-count invariants, and lastDiscard
        // is the tile a chi, peng or hu offer refers to.
        int dealer = -1, myMelds = 0, robotMelds = 0, drawn = -1, lastDiscard = -1;
        bool drawGame = false;
        string offer = null, robotHu = null;
        Messenger.Cleanup();
        fault = null;
        // The dealer is dealt 14 tiles and the other seat 13.
        Messenger.AddListener<int, ArrayList>("show_zhuang_icon_2", (seat, ids) => Check(() => { dealer = seat; Assert.Equal(seat == 0 ? 14 : 13, ids.Count); }));
        // Flowers are the tile types from 16 up.
        Messenger.AddListener<ArrayList, int>("repick_init_flower_result_2", (ids, seat) => Check(() => Assert.All(data.Player[seat].FlowerTiles, f => Assert.True(f >= 16))));
        Messenger.AddListener<int, ArrayList, string>("pick_tile_res_3", (seat, ids, json) => Check(() => {
            Assert.All(ids.Cast<int>().SkipLast(1), f => Assert.Contains(f, data.Player[seat].FlowerTiles));	// drawn flowers are shown
            drawn = (int)ids[ids.Count - 1];
            // Seat 1 is the robot, so none of the player's checks below apply to it.
            if (seat == 1) { Assert.Equal(-1, drawn); return; }	// the robot's tile is hidden
            Assert.InRange(drawn, 0, 15);
            // After a draw the player holds 14 tiles, counting 3 for each meld, even a kong.
            Assert.Equal(14, HandOf(0).Sum() + 3 * myMelds);
            // A single action is the plain turn and is not kept; more than one means something
            // extra is offered.
            if (Actions(json).Count > 1) offer = json;
        }));
        Messenger.AddListener<int, int, string>("on_discard_tile_req_3", (seat, tile, json) => Check(() => {
            // In a practice hand this message comes only for the robot's discards.
            Assert.Equal(1, seat);
            Assert.InRange(tile, 0, 15);
            lastDiscard = tile;
            if (json.Contains("\"actions\"")) offer = json;
        }));
        Messenger.AddListener<int, string>("ext_check_action_2", (seat, json) => offer = json);
        Messenger.AddListener<int, string>("enemy_action_result_2", (seat, json) => {
            IDictionary a = Actions(json)[0] as IDictionary;
            if ((string)a["type"] == "hu") robotHu = json;
            else if ((string)a["type"] != "ting" && Ints(a["tileIDs"]).Count > 1) robotMelds++;	// a promoted kong is no new meld
        });
        Messenger.AddListener("huang_zhuang", () => drawGame = true);

        // The chips are read before the deal, with an empty purse taken as 1000000 because the
        // deal refills it.
        int[] chips = data.Player.Select(p => p.LocalChips > 0 ? p.LocalChips : 1000000).ToArray();	// the deal refills an empty purse
        GameServer.Instance().initGame(true);
        afterDeal?.Invoke();
        // If 5000 frames pass with the hand still running, the loop ends and the Gaming assertion
        // after it fails.
        for (int frame = 0; frame < 5000; frame++) {
            Engine.Frame();
            if (fault != null) throw fault;
            // Nothing is decided while messages wait, because the hand counts are not yet final.
            if (Pending() > 0) continue;
            // A draw game moves no chips.
            if (drawGame) {
                Assert.Equal(chips, data.Player.Select(p => p.LocalChips));
                return -1;
            }
            // Gaming turning false without a draw game means someone won, so the settlement checks
            // follow.
            if (!data.Gaming) break;
            int[] hand = HandOf(0);
            Assert.Equal(13, HandOf(1).Sum() + 3 * robotMelds);
            if (offer != null) {
                List<object> acts = Actions(offer);
                // A count of 3n+1, for example 13 with no melds, means the offer is on the robot's
                // discard; 3n+2 means it is on the player's own draw.
                bool onDiscard = hand.Sum() % 3 == 1;
                offer = null;
                if (Find(acts, "hu") != null) {
                    Assert.True(LocalGameAgent.main.checkHu(0, lastDiscard));
                    MJMessageHelper.sendPassToServer("hu");
                    continue;
                }
                IDictionary chi = Find(acts, "chi"), peng = Find(acts, "peng"), gang = Find(acts, "gang"), ting = Find(acts, "ting");
                // A chow must lie in the suit (first tile at most 6, three in a row), include the
                // discard and use tiles held for the other two; e.g. discard 3 with group 2,3,4.
                foreach (List<object> g in (chi?["tileGroup"] as List<object>) ?? new List<object>()) {
                    List<int> t = Ints(g);
                    Assert.True(t[0] <= 6 && t[1] == t[0] + 1 && t[2] == t[0] + 2 && t.Contains(lastDiscard));
                    Assert.All(t.Where(x => x != lastDiscard), x => Assert.True(hand[x] > 0));
                }
                if (peng != null) Assert.True(hand[lastDiscard] >= 2);
                // On a discard the hand must hold three of the tile; on the own turn, a four-tile
                // group needs four held and a one-tile group (promoted kong) needs one.
                foreach (List<object> g in (gang?["tileGroup"] as List<object>) ?? new List<object>())
                    Assert.All(Ints(g), x => Assert.Equal(onDiscard ? 3 : Ints(g).Count, hand[x]));
                foreach (IDictionary t in (ting?["tileIDs"] as List<object>) ?? new List<object>())
                    Assert.True(hand[Convert.ToInt32(t["tileId"])] > 0 && Ints(t["callFans"]).Any(f => f > 0));
                // The offers are taken in the order gang, peng, chi, ting; a one-tile gang adds no
                // meld.
                if (gang != null) {
                    ArrayList tiles = new ArrayList(Ints((gang["tileGroup"] as List<object>)[0]));
                    if (tiles.Count > 1) myMelds++;
                    MJMessageHelper.sendActionToServer("gang", tiles);
                } else if (peng != null) {
                    myMelds++;
                    MJMessageHelper.sendActionToServer("peng", new ArrayList { lastDiscard, lastDiscard, lastDiscard });
                } else if (chi != null) {
                    List<int> g = Ints((chi["tileGroup"] as List<object>)[0]);
                    // Only the two tiles from the hand are sent for a chi.
                    g.Remove(lastDiscard);
                    myMelds++;
                    MJMessageHelper.sendActionToServer("chi", new ArrayList(g));
                } else if (ting != null) {
                    int t = Convert.ToInt32(((ting["tileIDs"] as List<object>)[0] as IDictionary)["tileId"]);
                    MJMessageHelper.sendActionToServer("ting", new ArrayList { t });
                    Assert.True(data.Player[0].Ting && data.Player[0].TingTiles.Count > 0);
                } else if (onDiscard) {
                    MJMessageHelper.sendPassToServer("pass");
                }
                continue;
            }
            // Tiles are thrown only on the player's own turn (3n+2 tiles).
            if (hand.Sum() % 3 != 2) continue;
            Assert.Equal(14, hand.Sum() + 3 * myMelds);
            // The drawn tile goes if it is still held, otherwise the highest tile type held.
            int throwTile = drawn >= 0 && hand[drawn] > 0 ? drawn : Array.FindLastIndex(hand, n => n > 0);
            drawn = -1;
            MJMessageHelper.sendActionToServer("throw", new ArrayList { throwTile });
        }
        Assert.False(data.Gaming);
        Assert.True(dealer >= 0);
        HuResultData hu = data.HuData;
        // If the robot announced no hu, the winner is the player.
        int winner = robotHu != null ? 1 : 0, loser = 1 - winner;
        if (robotHu != null) Assert.True(LocalGameAgent.main.checkHu(1, -1) || LocalGameAgent.main.checkHu(1, data._lastThrowTile));
        Assert.True(hu.Hu.nFan >= 1 && hu.Hu.fanDetail.Count > 0);
        int doubles = hu.Double + (data.Player[winner].hasDouble() ? 1 : 0);
        // Payout = fans × BASE_CHIPS_PERFAN × 2^doubles, capped at the loser's chips; e.g. 3 fans
        // with one double pay 6 × BASE_CHIPS_PERFAN.
        Assert.Equal(Math.Min(hu.Hu.nFan * LocalGame.BASE_CHIPS_PERFAN << doubles, chips[loser]), hu.Chips);
        Assert.Equal(chips[winner] + hu.Chips, data.Player[winner].LocalChips);
        Assert.Equal(chips[loser] - hu.Chips, data.Player[loser].LocalChips);
        return winner;
    }

    [Fact]
    public void PracticeHandsRunToAWinWithFansAndChips()
    {
        Table();
        int winner = -1;
        // A draw returns -1, so hands are replayed, up to 30, until one has a winner.
        for (int hand = 0; hand < 30 && winner < 0; hand++) winner = PlayHand();
        Assert.True(winner >= 0);
    }

    [Fact]
    public void AnEmptyWallEndsTheHandAsADrawGame()
    {
        Table();
        int tile = 0, result = 0;
        // After the deal, seat 0 grabs until playAction returns false, which empties the wall so
        // the next draw ends the hand.
        for (int hand = 0; hand < 5 && result != -1; hand++)	// unless someone wins on the first discard
            result = PlayHand(() => { while (LocalGameAgent.main.playAction(0, PLAERACTIONTYPE.GRAB, ref tile, 0)) { } });
        Assert.Equal(-1, result);
    }
}
