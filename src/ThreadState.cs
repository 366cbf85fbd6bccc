// The table's turn state (GameModel.m_threadState); roomTableInfo.startRound receives it as an int (pick = 2, winOrDouble = 1).
public enum ThreadState
{
	init = 0,
	winOrDouble = 1,
	pick = 2,
	/// <summary>
	/// TileAnimation.turnGangFace treats this state as a concealed kong made with a self-drawn
	/// tile.
	/// </summary>
	discard = 3,
	preTingSelect = 4,
	tingSelect = 5,
	idle = 6
}
