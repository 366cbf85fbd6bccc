// Whether a hand tile is raised as selected (TileObj.Select).
public enum SelectedState
{
	/// <summary>
	/// First member, so a default SelectedState is UNDEFINE.
	/// </summary>
	UNDEFINE,
	SELECTED
}
