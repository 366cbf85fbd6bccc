// Actions that have a spoken sound.
public enum enumGenderAction
{
	/// <summary>
	/// As ints these run from chi 0 to adouble 4, in this order.
	/// </summary>
	chi,
	peng,
	gang,
	hu,
	adouble
}
