// Which wait time the table's round timer uses (AppGameData.GameState).
public enum GameState
{
	/// <summary>
	/// Member order fixes the int values: initGame 0, roundGame 1, vistor 2.
	/// </summary>
	initGame,
	roundGame,
	vistor
}
