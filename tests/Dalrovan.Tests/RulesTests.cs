/*
 * Checks the win, ready and chi, peng and gang rules through LocalGameAgent on hands built from
 * tile lists, and the dealt flowers' replacement through GameServer. Counts turns a list of tiles
 * into per-type counts, and Agent resets the engine, makes a LocalGameAgent, starts a game and
 * gives seat 0 those counts, so each rule check starts from a known hand.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

// The rules the practice hand rests on, through LocalGameAgent's wrappers around the MahjongAuth library.
public class RulesTests
{
    /// <summary>
    /// Counts(9, 9, 9) gives 3 at index 9 and 0 at every other type up to MAX_TILE_TYPE.
    /// </summary>
    static ArrayList Counts(params int[] tiles)
    {
        ArrayList counts = new ArrayList(new int[LocalGameAgent.MAX_TILE_TYPE]);
        foreach (int t in tiles) counts[t] = (int)counts[t] + 1;
        return counts;
    }

    // a fresh wall and seat 0 holding these tiles
    static LocalGameAgent Agent(params int[] tiles)
    {
        Engine.Reset();
        Scenes.Obj("LocalGameAgent", null, typeof(LocalGameAgent));
        LocalGameAgent.main.initGame();
        // initHands must accept the counts, or the rule checks below would run on a different
        // hand.
        Assert.True(LocalGameAgent.main.initHands(0, Counts(tiles)));
        return LocalGameAgent.main;
    }

    [Theory]
    [InlineData(true, -1, new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 9, 9, 10, 10 })]   // three chows, an honour pung, a pair
    [InlineData(false, -1, new[] { 7, 8, 9, 0, 1, 2, 3, 4, 5, 10, 10, 10, 11, 11 })] // 7,8 and the honour 9 are no chow
    public void AWinIsSetsPlusAPairWithChowsOnlyInTheSuit(bool win, int discard, int[] tiles)
    {
        LocalGameAgent agent = Agent(tiles);
        // A discard of -1 checks the hand as it is held.
        Assert.Equal(win, agent.checkHu(0, discard));
        if (!win) return;
        LocalGameAgent.HUDATA hu = agent.getHUInfo(0);
        Assert.Equal(new[] { 3, 6 }, hu.fanDetail);	// half flush, concealed hand
        // The fan total must equal the sum of FanLogic.getNum over the fan ids.
        Assert.Equal(hu.fanDetail.Sum(FanLogic.getNum), hu.nFan);
    }

    [Fact]
    public void ReadyDiscardsAndTheirWinningTiles()
    {
        LocalGameAgent agent = Agent(0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 9, 9, 10, 15);
        int total = 0;
        // Here two discards make the hand ready: dropping 10 leaves a wait on 15, and dropping 15
        // leaves a wait on 10.
        Assert.True(agent.checkTing(0, -1, ref total));
        Assert.Equal(2, total);
        var calls = agent.getCallDataInfo(0, total);
        Assert.Equal(new[] { 10, 15 }, calls.Select(c => c.tileId));
        Assert.All(calls, c => Assert.Equal(3, c.callTileCount));
        Assert.Equal(new[] { 15 }, Enumerable.Range(0, 18).Where(w => calls[0].callFans[w] > 0));
        Assert.Equal(new[] { 10 }, Enumerable.Range(0, 18).Where(w => calls[1].callFans[w] > 0));
        // With these 14 tiles, no discard makes the hand ready.
        agent = Agent(0, 1, 2, 3, 4, 5, 6, 7, 9, 9, 10, 12, 14, 15);
        Assert.False(agent.checkTing(0, -1, ref total));
    }

    [Fact]
    public void ChiPengAndGangOffers()
    {
        LocalGameAgent agent = Agent(1, 2, 4, 4, 6, 6, 6, 7, 8, 10, 11, 12, 13);
        ArrayList chi = new ArrayList();
        Assert.True(agent.checkChi(0, 3, chi));
        Assert.Equal(new[] { 1, 2 }, chi.Cast<int>());	// 1-2-3 and 2-3-4
        Assert.False(agent.checkChi(0, 9, new ArrayList()));	// 7-8 wait in the suit only
        Assert.True(agent.checkPeng(0, 4) && !agent.checkPeng(0, 1));
        // The result is true for 6, held three times, and false for 4, held twice.
        Assert.True(agent.checkGang(0, -6) && !agent.checkGang(0, -4));
        // A concealed kong is offered only once addPai gives the hand a fourth 6.
        Assert.Null(agent.checkAnGang(0));
        agent.addPai(0, 6);
        Assert.Equal(new[] { 6 }, agent.checkAnGang(0));
    }

    [Fact]
    public void DealtFlowersAreReplacedAndTheHandsKeepTheirTiles()
    {
        PracticeHandTests.Table();
        AppGameData data = AppGameData.getInstance();
        // The debug deal is restored in the finally block so later tests deal normally.
        int[] saved = ConfigForDebug.initHands;
        ConfigForDebug.m_debugFlag = true;
        try {
            // Seat 0 is dealt the flowers 16 and 17, which the deal must replace.
            ConfigForDebug.initHands = Counts(0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 16, 17).Cast<int>().ToArray();
            GameServer.Instance().initGame(true);
            int[] hand = LocalGameAgent.main.getHandCards(0).Cast<int>().ToArray();
            Assert.Equal(new[] { 16, 17 }, data.Player[0].FlowerTiles);
            Assert.True(hand[16] + hand[17] == 0 && hand.Sum() >= 13);	// 14 once the player has drawn

            ConfigForDebug.initHands = Counts(0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12).Cast<int>().ToArray();
            // Redealing continues, up to 100 times, until the robot draws a flower and the hand is
            // still in play.
            for (int deal = 0; deal < 100 && (data.Player[1].FlowerTiles.Count == 0 || !data.Gaming); deal++)
                GameServer.Instance().initGame(true);
            hand = LocalGameAgent.main.getHandCards(1).Cast<int>().ToArray();
            Assert.NotEmpty(data.Player[1].FlowerTiles);
            Assert.True(hand[16] + hand[17] == 0 && hand.Sum() % 3 == 1);	// 3n+1: the robot has discarded if it dealt (after a kong too)
        } finally {
            ConfigForDebug.m_debugFlag = false;
            ConfigForDebug.initHands = saved;
        }
    }
}
