// One seat's table state when rejoining a hand: hand, flowers, discards, melds.
using System.Collections;

public class ReConnData
{
	/// <summary>
	/// Untyped lists, so every reader must cast elements; they are null until filled.
	/// </summary>
	public ArrayList hands;
	public ArrayList flower;
	public ArrayList tableTile;
	public ArrayList meld;
}
