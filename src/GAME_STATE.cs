// AppGameData._gameState values under the names the online path uses (same as AppGameData.GAME_STATUS_*).
public class GAME_STATE
{
	/// <summary>
	/// Only aliases, so they compare directly with AppGameData._gameState.
	/// </summary>
	public const int LOCAL_INIT = AppGameData.GAME_STATUS_INIT_CARD;
	public const int GAMING = AppGameData.GAME_STATUS_GAMING;
}
