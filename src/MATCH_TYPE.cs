// GameController.matchType values.
public enum MATCH_TYPE
{
	/// <summary>
	/// Stored as an int in matchType, so comparisons cast this enum to int.
	/// </summary>
	Practice = -1,
	ThreeMatch = 1
}
