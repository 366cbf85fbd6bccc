// Fan table: id -> points and name (the rules library uses the same ids); an unknown id is its number with 0 points.
using System;

public class FanLogic
{
	static int[] ids = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, FanEnum.SELF_DRAW, FanEnum.TIAN_TING, FanEnum.TING };
	/// <summary>
	/// Points per id, parallel to ids; for example TIAN_TING (88) is at index 11, so it scores 32.
	/// </summary>
	static int[] nums = { 1, 2, 2, 4, 8, 1, 1, 16, 16, 16, 1, 32, 1 };

	public static int getNum(int fan)
	{
		int i = Array.IndexOf(ids, fan);
		return i < 0 ? 0 : nums[i];
	}

	public static string getName(int fan)
	{
		int i = Array.IndexOf(ids, fan);
		return i < 0 ? fan.ToString() : FanEnum.Names[i];
	}
}
