// The turn state when rejoining a hand.
public class ReConnCommonData
{
	public ThreadState state;
	/// <summary>
	/// Unset ints read as 0, which cannot be told from a real zero.
	/// </summary>
	public int m_curPickSeat;
	public int m_curPickTile;
	public int lastDiscardTile;
}
