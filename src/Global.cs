// Table helpers: tile selection, lighting, face changes, highlight, action tints, auto play, timed-out pass, a dialog's buttons.
using System.Collections;
using UnityEngine;

/// <summary>
/// Static helpers that act on the own seat's hand through the GameModel singleton.
/// </summary>
public class Global
{
	const float SELECT_RAISE = 0.6f;	// how far a selected hand tile is raised

	/// <summary>
	/// Static, so a tile stays listed until ClearActionColorPrompt clears and empties it. A second
	/// ActionColorPrompt without a clear in between adds the same tiles again.
	/// </summary>
	static ArrayList promptTiles = new ArrayList();

	static GameModel model()
	{
		return Singleton.getInstance(ClassName.GAME_MODEL) as GameModel;
	}

	public static void selectTile(GameObject tile, bool select)
	{
		// A null or destroyed tile is ignored.
		if (!tile) {
			return;
		}
		TileObj obj = tile.GetComponent<TileObj>();
		Vector3 pos = tile.transform.localPosition;
		// The height is set from originPos.y rather than added to the current y, so repeated
		// selects never stack. Select puts the tile at originPos.y + 0.6 and deselect puts it back
		// at originPos.y.
		tile.transform.localPosition = new Vector3(pos.x, obj.originPos.y + (select ? SELECT_RAISE : 0), pos.z);
		obj.Select = select ? SelectedState.SELECTED : SelectedState.UNDEFINE;
		if (select) {
			highLightAround(tile);
		} else {
			highLightClose(tile);
		}
	}

	public static void lightAllHands()
	{
		foreach (GameObject tile in model().getHands(GameModel.SELF_SEAT)) {
			lightTile(tile);
		}
	}

	public static void lightTile(GameObject tile)
	{
		tile.GetComponent<TileObj>().lightTile();
	}

	public static void changeFace(GameObject tile, int face)
	{
		TileObj obj = tile.GetComponent<TileObj>();
		obj.tileFace = face;
		obj.updateFaceMtl(face);
	}

	public static void highLightAround(GameObject obj)
	{
		// The highlight component is added on first use and reused after that.
		MyHighLight light = obj.GetComponent<MyHighLight>();
		if (!light) {
			light = obj.AddComponent<MyHighLight>();
		}
		light.beginLight();
	}

	public static void highLightClose(GameObject obj)
	{
		if (!obj) {
			return;
		}
		MyHighLight light = obj.GetComponent<MyHighLight>();
		if (light) {
			light.endLight();
		}
	}

	// tint the tile an offered chi/peng/gang is about and the own hand tiles it would use
	public static void ActionColorPrompt(string actionType, GameObject thrownTile, ArrayList extInfo)
	{
		ColorPromptType type;
		// Any other action type leaves every tile untouched.
		if (actionType == "chi") type = ColorPromptType.Chi;
		else if (actionType == "peng") type = ColorPromptType.Peng;
		else if (actionType == "gang") type = ColorPromptType.Gang;
		else return;

		ArrayList faces = new ArrayList();
		if (thrownTile) {
			faces.Add(thrownTile.GetComponent<TileObj>().tileFace);
			prompt(thrownTile, type);
		}
		if (extInfo != null) {
			foreach (object group in extInfo) {
				// Entries of extInfo that are not lists are skipped. The faces of each list are
				// collected.
				if (group is ArrayList) faces.AddRange((ArrayList)group);
			}
		}
		foreach (GameObject tile in model().getHands(GameModel.SELF_SEAT)) {
			// Tiles are matched by face, so every own hand tile that shares a face with the
			// discard or a listed group is tinted.
			if (tile != thrownTile && faces.Contains(tile.GetComponent<TileObj>().tileFace)) {
				prompt(tile, type);
			}
		}
	}

	static void prompt(GameObject tile, ColorPromptType type)
	{
		tile.GetComponent<TileObj>().setPromptColor(type, true);
		promptTiles.Add(tile);
	}

	public static void ClearActionColorPrompt()
	{
		foreach (GameObject tile in promptTiles) {
			// A tile destroyed since it was tinted is skipped but still dropped from the list.
			if (tile) {
				tile.GetComponent<TileObj>().clearPromptColor();
			}
		}
		promptTiles.Clear();
	}

	// robot hosting of seat 0
	public static void autoPlay(bool on, int seat)
	{
		// Only the own seat's flag is stored. A call for any other seat does nothing.
		if (seat == GameModel.SELF_SEAT) {
			model().m_isAutoPlay = on;
		}
	}

	// time ran out on the opponent's discard while an action on it was offered: pass it
	public static void judgeSendPass()
	{
		AppGameData data = AppGameData.getInstance();
		// A pass is sent only when it is the player's turn, the last discard came from seat 1 and
		// checkCanGrab holds for the player.
		if (data._currentSeat == LocalGame.PLAYER_SEAT && data._lastThrowSeat == 1 && LocalGameAgent.main.checkCanGrab(LocalGame.PLAYER_SEAT)) {
			MJMessageHelper.sendPassToServer(LocalGameAgent.PASS);
		}
	}

	// the dialog's active buttons; the last one gets the focus first
	public static ArrayList getDlgTouchBtn(Transform dlg)
	{
		ArrayList buttons = new ArrayList();
		// Passing false leaves out inactive children, so hidden buttons are not returned.
		foreach (UIButton button in dlg.GetComponentsInChildren<UIButton>(false)) {
			buttons.Add(button.gameObject);
		}
		return buttons;
	}
}
