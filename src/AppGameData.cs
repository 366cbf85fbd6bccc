// Per-hand game state shared by LocalGame, MJMessageHelper and the table: players, seats, wall and seen-tile counts, the win.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AppGameData
{
	public const int GAME_STATUS_INIT_CARD = 1;
	public const int GAME_STATUS_GAMING = 2;

	public const int WALL_TILES = 66;	// 4 x 16 faces + flowers 16 and 17

	static AppGameData _instance;

	public static AppGameData getInstance()
	{
		if (_instance == null) {
			_instance = new AppGameData();
		}
		return _instance;
	}

	public PlayerData[] Player = new PlayerData[] { new PlayerData(), new PlayerData() };
	public HuResultData HuData = new HuResultData();

	public int _gameState;
	public bool Gaming;
	public GameState GameState;

	public int mySeat = 0;	// server seats (online)
	public int anotherSeat = 1;
	public string _instId;
	public List<int> _listForRespone = new List<int>();
	public object serverList;

	public int _dealerSeat;
	public int _currentSeat;
	public int _lastThrowTile = -1;
	public int _lastThrowSeat = -1;
	public int LastActionSeat = -1;
	public int LastGrabSeat = -1;
	public int CountTing;

	public int[] NoDealTileIndexs = new int[LocalGameAgent.MAX_TILE_TYPE];	// copies of each face not yet seen by seat 0
	public int NoDealCount;	// tiles left in the wall
	int tableCount;	// tiles put on the table (discards and melds)

	AppGameData()
	{
		reset();
	}

	public int LastThrowTile {
		get { return _lastThrowTile; }
		set { _lastThrowTile = value; }
	}

	public int DealerSeat {
		get { return _dealerSeat; }
		set { _dealerSeat = value; }
	}

	// the seat that acts after the last discard
	public int nextSeat {
		get { return (_lastThrowSeat + 1) % 2; }
	}

	public void reset()
	{
		Player[0].reset();
		Player[1].reset();
		HuData = new HuResultData();
		_gameState = 0;
		Gaming = false;
		_currentSeat = 0;
		_lastThrowTile = -1;
		_lastThrowSeat = -1;
		LastActionSeat = -1;
		LastGrabSeat = -1;
		CountTing = 0;
		for (int i = 0; i < NoDealTileIndexs.Length; i++) {
			NoDealTileIndexs[i] = i < 16 ? 4 : 1;
		}
		NoDealCount = WALL_TILES;
		tableCount = 0;
	}

	// a tile became visible to seat 0; fromWall: it also left the wall
	public void showOnTable(int tile, bool fromWall)
	{
		if (tile < 0 || tile >= NoDealTileIndexs.Length) {
			return;
		}
		if (NoDealTileIndexs[tile] > 0) {
			NoDealTileIndexs[tile]--;
		}
		if (fromWall) {
			NoDealCount--;
		}
	}

	// reconnect lists count against the wall; the opponent's revealed meld tiles do not (counted when drawn); hidden (negative) ids are skipped
	public void showOnTable(List<int> tiles, bool inHand, bool fromWall)
	{
		foreach (int tile in tiles) {
			showOnTable(tile, fromWall);
		}
	}

	public void showOnTable(int tile, int count)
	{
		for (int i = 0; i < count; i++) {
			showOnTable(tile, true);
		}
	}

	public void put2Table(int tile)
	{
		tableCount++;
	}

	// tian ting: ready declared with the seat's first discard, nothing claimed before
	public bool checkTTing(int seat)
	{
		return tableCount == (seat == _dealerSeat ? 0 : 1);
	}

	// tian hu: the dealer wins on the deal; di hu: the other seat wins on its first draw; ren hu: it wins on the dealer's first discard
	public void checkTDRHu(bool selfDraw)
	{
		int fan = -1;
		if (selfDraw && tableCount == 0) {
			fan = 8;
		} else if (selfDraw && tableCount == 1) {
			fan = 9;
		} else if (!selfDraw && tableCount == 1) {
			fan = 10;
		}
		if (fan > 0) {
			HuData.Hu.fanDetail.Add(fan);
			HuData.Hu.nFan += FanLogic.getNum(fan);
		}
	}

	// online deal: seat 0's hand for the rules library (flowers replaced by the replacement tiles)
	public void startGame(ArrayList dealTiles, ArrayList flowerTiles, int dealerSeat)
	{
		_dealerSeat = dealerSeat == mySeat ? 0 : 1;
		LastActionSeat = _dealerSeat;	// the dealer's 14th tile is its draw: a win on it is a self-draw
		ArrayList counts = new ArrayList();
		for (int i = 0; i < LocalGameAgent.MAX_TILE_TYPE; i++) {
			counts.Add(i < 16 && i < dealTiles.Count ? (int)dealTiles[i] : 0);
		}
		foreach (int tile in flowerTiles) {
			counts[tile] = (int)counts[tile] + 1;
		}
		LocalGameAgent.main.initGame();
		LocalGameAgent.main.initHands(LocalGame.PLAYER_SEAT, counts);
		for (int tile = 16; tile < dealTiles.Count; tile++) {
			if ((int)dealTiles[tile] > 0) {
				layFlower(tile);
			}
		}
	}

	// a flower seat 0 was dealt or drew online: counted by the rules library, not held
	public void layFlower(int tile)
	{
		LocalGameAgent.main.addPai(LocalGame.PLAYER_SEAT, tile);
		LocalGameAgent.main.playAction(LocalGame.PLAYER_SEAT, PLAERACTIONTYPE.THROW, ref tile, 0);
	}

	// reconnect: seat 0's hand and melds (type, tile pairs) for the rules library
	public void startGameGoBack(List<int> dealTiles, List<int> flowerTiles, List<int> combineActions)
	{
		Player[LocalGame.PLAYER_SEAT].FlowerTiles.AddRange(flowerTiles);
		LocalGameAgent.main.initGame();
		LocalGameAgent.main.initHandWithCombols(LocalGame.PLAYER_SEAT, dealTiles, combineActions);
	}
}
