// Voice of the action sounds.
public enum enumGender
{
	/// <summary>
	/// As ints, male is 0 and female is 1.
	/// </summary>
	male,
	female
}
