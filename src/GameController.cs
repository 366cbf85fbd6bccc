/*
 * Holds the current play mode and the settings of the chosen room or match, and starts, restarts
 * or resets rounds through the GameProxy and GameModel singletons. The read-only properties read
 * fieldData when matchType is ThreeMatch; otherwise some read roomData and others return a fixed
 * value, so the matching data object must be set before they are read. m_isOffLine gates each
 * action: startGame works only offline and outside ThreeMatch, while InitGame, Clean and
 * RestartAndInitGame work only online. switchGameState sets m_isOffLine and the global UI screen
 * together.
 */
using UnityEngine;
using System;

public enum GameCtrlState
{
	Practice=0,
	VsPlayer=1,
	Match=2,
	BackPlay=3,
	Lobby=4,
}



public class GameController : MonoBehaviour {
	
	public GameCtrlState curState;
	
	public string instanceId;
	public int matchType;
	public System.Action _matchWinAction = null;
	public RoomData roomData = null;
	public FieldData fieldData = null;
    /// <summary>
    /// Starts out offline; switchGameState changes it for Practice, VsPlayer and Match, but leaves
    /// it as it is for BackPlay.
    /// </summary>
    public bool m_isOffLine = true;
	bool _newSetting = false;

	public string BackMtlName
	{
		get{
			switch(matchType){
			case((int)MATCH_TYPE.ThreeMatch):
				return fieldData._backMtlName;
			default:
				return roomData.backMtlName;
			}
		}
	}
	public bool NewSetting
	{
		get{
			return _newSetting;
		}
		set{
			_newSetting = value;
		}
	}
	public int BaseBet
	{
		get{
			switch(matchType){
			case((int)MATCH_TYPE.ThreeMatch):
				return fieldData._baseBet;
			default:
				// Only BaseBet guards against a null roomData, returning 0; the other roomData
				// properties assume it is set.
				if(roomData != null)
					return roomData.baseBet;
				return 0;
			}
		}
	}
	public int RoundTime
	{
		get{
			switch(matchType){
			case((int)MATCH_TYPE.ThreeMatch):
				return fieldData._roundTime;
			default:
				return roomData.roundTime;
			}
		}
	}

	public int Prize
	{
		get{
			switch(matchType){
			case((int)MATCH_TYPE.ThreeMatch):
				// Reads the count of the first prize entry, so in ThreeMatch the prize list needs
				// at least one element.
				return fieldData._listPrize[0]._count;
			default:
				break;
			}
			return 0;
		}
	}

	public int FieldType
	{
		get{
			switch(matchType){
			case((int)MATCH_TYPE.ThreeMatch):
				return fieldData._type;
			default:
				break;
			}
			// Outside ThreeMatch the field type is -1.
			return -1;
		}
	}

	public int Entry
	{
		get{
			switch(matchType){
			case((int)MATCH_TYPE.ThreeMatch):
				return fieldData._entry;
			default:
				break;
			}
			return 0;
		}
	}

	public string Name
	{
		get{
			switch(matchType){
			case((int)MATCH_TYPE.ThreeMatch):
				return fieldData._name;
			default:
				return roomData.name;
			}
		}
	}
	public int InitWaitTime
	{
		get{
			switch(matchType){
			case((int)MATCH_TYPE.ThreeMatch):
				return fieldData._initWaitTime;
			default:
				return roomData.initWaitTime;
			}
		}
	}
	public int NextWaitTime
	{
		get{
			switch(matchType){
			case((int)MATCH_TYPE.ThreeMatch):
				return fieldData._nextWaitTime;
			default:
				return roomData.nextWaitTime;
			}
		}
	}
	public void startGame(){
        Debug.Log("Controller:startGame  01 :" + matchType);
        // Returns without acting when online or in ThreeMatch, so only offline games outside
        // ThreeMatch reach the deal below.
        if (!m_isOffLine || matchType == (int)MATCH_TYPE.ThreeMatch) {
            return;
        }
        Debug.Log("Controller:---Start Game----");

		GameModel gm = Singleton.getInstance ("GameModel") as GameModel;
		// Deals only while the model's thread state is init, so a second call during a round does
		// nothing.
		if (gm.m_threadState == ThreadState.init) {
			GameProxy gp = Singleton.getInstance ("GameProxy") as GameProxy;
			gp.initHandsTile (GameModel.SELF_SEAT, m_isOffLine); 
		}
	}

	public void InitGame()
	{
		// The online counterpart of startGame: it deals without checking the thread state.
		if(m_isOffLine){
			return;
		}
		GameProxy gp =  Singleton.getInstance ("GameProxy") as GameProxy;
		gp.initHandsTile (GameModel.SELF_SEAT, m_isOffLine);
	}

	void Clean()
	{
		if(m_isOffLine){
			return;
		}
		GameProxy gp = Singleton.getInstance ("GameProxy") as GameProxy;
		// Reinit clears the model and game data, then asks the active match to get ready again.
		gp.Reinit (); 
	}

	public void RestartGame()
	{
		// The table info reset is broadcast before the branch, so the room labels reset in both
		// modes.
		Messenger.Broadcast ("table_info_init");
		if (m_isOffLine) {
			this.startGame();
		}else{
			Clean();
		}
	}
	public void RestartAndInitGame(){
		if(m_isOffLine)
		{
			return;
		}
		GameModel gm = Singleton.getInstance ("GameModel") as GameModel;
		// Clears the model and game data but, unlike Clean, does not ask the match to get ready
		// again.
		gm.clearData ();
		AppGameData.getInstance ().reset ();
	}

	public void switchGameState(GameCtrlState state)
	{
		Debug.Log(state);
		switch(state){
		case(GameCtrlState.Practice):
			m_isOffLine = true;
			Messenger.Broadcast ("change_global_ui_1", GlobalUIState.GameUI);
			curState = GameCtrlState.Practice;
			break;
		case(GameCtrlState.VsPlayer):
			m_isOffLine = false;
			Messenger.Broadcast ("change_global_ui_1", GlobalUIState.SearchUI);
			curState = GameCtrlState.VsPlayer;
			break;
		case(GameCtrlState.Match):
			m_isOffLine = false;
			Messenger.Broadcast ("change_global_ui_1", GlobalUIState.MatchUI);
			curState = GameCtrlState.Match;
			break;
		// BackPlay keeps the current m_isOffLine; Lobby has no case, so passing it changes
		// nothing.
		case(GameCtrlState.BackPlay):
			Messenger.Broadcast ("change_global_ui_1", GlobalUIState.ReConnUI);
			curState = GameCtrlState.BackPlay;
			break;
		}
	}

}
