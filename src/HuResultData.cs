// The result of a won hand: fans, doubles, flowers, chips won, winner and winning tiles (shown by the result dialog).
using System.Collections.Generic;

public class HuResultData
{
	public LocalGameAgent.HUDATA Hu = new LocalGameAgent.HUDATA();
	public int Double;
	public List<int> Flowers = new List<int>();
	public int Chips;
	/// <summary>
	/// Seat and HuCardId stay -1 until a win fills them in.
	/// </summary>
	public int Seat = -1;
	public int HuCardId = -1;
	public List<int> HandCards = new List<int>();
	public bool SelfDraw;
}
