/*
 * Moves the screen between lobby, search, match and game layouts whenever a "change_global_ui_1"
 * message arrives. changeUI compares the requested state with curState to pick one transition
 * method, then records the requested state. Each transition toggles the two head UI objects, calls
 * the matching GlobalUI method on them, and broadcasts camera, dialog and lobby-visibility
 * messages. Two paths, entering a match from the lobby and reconnecting, start
 * GameController.InitGame from coroutines rather than directly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using mj;

public enum GlobalUIState
{
    LobbyUI,
    SearchUI,
    GameUI,
    ReConnUI,
    MatchUI
}
public class GlobalUIController : MonoBehaviour
{
    /// <summary>
    /// Not initialised, so it starts at LobbyUI (the enum's first value); the first transition is
    /// always treated as leaving the lobby.
    /// </summary>
    GlobalUIState curState;

    public GameObject myHeadUI;

    public ArrayList myExtInfo = new ArrayList();

    public GameObject enemyHeadUI; 

    // Use this for initialization
	void Awake () {

        Messenger.AddListener<GlobalUIState>("change_global_ui_1", changeUI);
	}
	

    void changeUI(GlobalUIState guiState)
    {
        Debug.Log(curState);

        // If the current state has no transition to the requested one, or the two states are the
        // same, no UI work runs but curState is still overwritten. For example, a SearchUI request
        // while in GameUI just relabels the state.
        switch (guiState)
        {
            case GlobalUIState.SearchUI:
                if (curState == GlobalUIState.LobbyUI)
                {
				
                    lobbyToSearch();

                }
                curState = GlobalUIState.SearchUI;
                break;
            case GlobalUIState.MatchUI:
                if (curState == GlobalUIState.LobbyUI) {

                    lobbyToMatch();
                } else if(curState == GlobalUIState.GameUI) {
                    
                    gameToMatch();
                }
                curState = GlobalUIState.MatchUI;
                break;
            case GlobalUIState.GameUI:

			    if (curState == GlobalUIState.SearchUI)
			    {
				    searchToGame();

			    }
                else if (curState == GlobalUIState.LobbyUI)
			    {
				    LobbyToGame();

			    } 
                else if (curState == GlobalUIState.MatchUI) 
                {
                    MatchToGame();
                }

                curState = GlobalUIState.GameUI;			
			    break;
            case GlobalUIState.LobbyUI:

			    if (curState == GlobalUIState.SearchUI)
			    {
				    searchToLobby();

			    }
			    else if (curState == GlobalUIState.GameUI)
			    {
				    gameToLobby();

			    } 
                else if (curState == GlobalUIState.MatchUI)
                {

                    matchToLobby();
                }

                curState = GlobalUIState.LobbyUI;
			    break;

            // Runs from any current state and stores GameUI, so curState never holds ReConnUI.
            case GlobalUIState.ReConnUI:

                ReConnToGame();
                curState = GlobalUIState.GameUI;
                break;
		
        }

       
    }
	

    /// <summary>
    /// Waits passTime seconds before initialising the game; lobbyToMatch uses 0.1 s so the lobby
    /// hide has taken effect first.
    /// </summary>
    IEnumerator waitStart(float passTime)
    {
        Debug.Log("waitStart  01 ");

        yield return new WaitForSeconds(passTime);

        GameController gc = Singleton.getInstance("GameController") as GameController;
        gc.InitGame();
        Debug.Log("waitStart  02 ");
    }

    #region matchOri
    /// <summary>
    /// Reverses lobbyToMatch: the own head comes back, the enemy head is hidden, any open dialog is
    /// closed and the lobby is shown.
    /// </summary>
    void matchToLobby()
    {
        myHeadUI.SetActive(true);
        enemyHeadUI.SetActive(false);
        Messenger.Broadcast<bool>("set_my_head_back_visible_1", true);

        Messenger.Broadcast("ui_close_cur_dlg");


        Messenger.Broadcast<bool>("set_lobby_ui_visiable_1", true);
    }

    void lobbyToMatch()
    {
        Messenger.Broadcast<bool>("set_lobby_ui_visiable_1", false);
        myHeadUI.SetActive(false);
        Messenger.Broadcast<bool>("set_my_head_back_visible_1", false);

        StartCoroutine(waitStart(0.1f));
        
    }

    void MatchToGame()
    {
        Messenger.Broadcast<CameraState>("move_camera_1", CameraState.WatchHands);

        Messenger.Broadcast<bool>("set_my_head_back_visible_1", true);

        myHeadUI.SetActive(true);
        myHeadUI.GetComponent<GlobalUI>().lobbyToGame();

        enemyHeadUI.SetActive(true);
        enemyHeadUI.GetComponent<GlobalUI>().lobbyToGame();

        Messenger.Broadcast<bool>("set_lobby_ui_visiable_1", false);
    }

    void gameToMatch()
    {
        Messenger.Broadcast<CameraState>("move_camera_1", CameraState.WatchUI);

        Messenger.Broadcast("ui_close_cur_dlg");

        Messenger.Broadcast<bool>("set_my_head_back_visible_1", false);

        myHeadUI.GetComponent<GlobalUI>().gameToLobby(0);
        // The own head is hidden only after GlobalUI's battleToLobbyTime plus 0.1 s, and only if
        // curState is still MatchUI then. changeUI sets MatchUI right after this method returns,
        // but a later switch to another state before the delay ends keeps the head visible.
        StartCoroutine(Utilities.delayAction(() => { if (curState == GlobalUIState.MatchUI) myHeadUI.SetActive(false); }, myHeadUI.GetComponent<GlobalUI>().battleToLobbyTime + 0.1f));
        
        enemyHeadUI.GetComponent<GlobalUI>().gameToLobby(1);
        // The enemy head is hidden at once, while the own head is left to finish its animation.
        enemyHeadUI.SetActive(false);
    }
	#endregion

    #region original
    void lobbyToSearch()
    {
        
        myHeadUI.GetComponent<GlobalUI>().lobbyToSearch();

		enemyHeadUI.SetActive(true);
		// The enemy head is activated but given zero scale before its lobbyToSearch call, so it
		// starts invisible.
		enemyHeadUI.transform.localScale = new Vector3(0,0,0);
		enemyHeadUI.GetComponent<GlobalUI>().lobbyToSearch();

		Messenger.Broadcast<bool>("set_lobby_ui_visiable_1", false);
    }

    void searchToGame()
    {
        myHeadUI.GetComponent<GlobalUI>().searchToGame();
		enemyHeadUI.GetComponent<GlobalUI>().searchToGame();
    }

    void LobbyToGame()
    {
		enemyHeadUI.SetActive(true);
        Messenger.Broadcast<CameraState>("move_camera_1", CameraState.WatchHands);
		
        myHeadUI.GetComponent<GlobalUI>().lobbyToGame();
		enemyHeadUI.GetComponent<GlobalUI>().lobbyToGame();

        Messenger.Broadcast<bool>("set_lobby_ui_visiable_1", false);
    }

    void searchToLobby()
    {
		// The own head always gets argument 0 and the enemy head argument 1, the same as in
		// gameToLobby.
		myHeadUI.GetComponent<GlobalUI>().searchToLobby(0);
		enemyHeadUI.GetComponent<GlobalUI>().searchToLobby(1);
		Messenger.Broadcast<bool>("set_lobby_ui_visiable_1", true);
    }

    void gameToLobby()
    {
		myHeadUI.GetComponent<GlobalUI>().gameToLobby(0);
		enemyHeadUI.GetComponent<GlobalUI>().gameToLobby(1);
		enemyHeadUI.SetActive(false);
		Messenger.Broadcast<bool>("set_lobby_ui_visiable_1", true);
    }

    void ReConnToGame()
    {
        Messenger.Broadcast<CameraState>("move_camera_1", CameraState.WatchReconn);
        StartCoroutine(gameCorutine());

    }

    /// <summary>
    /// Yields one frame first, so the camera broadcast in ReConnToGame is handled before the heads
    /// move. m_isOffLine is cleared before InitGame runs.
    /// </summary>
    IEnumerator gameCorutine()
    {
        yield return null;
        myHeadUI.GetComponent<GlobalUI>().reConnMove();
        enemyHeadUI.SetActive(true);
        enemyHeadUI.GetComponent<GlobalUI>().lobbyToGame();
        Messenger.Broadcast<bool>("set_lobby_ui_visiable_1", false);

        GameController gc = Singleton.getInstance("GameController") as GameController;
        gc.m_isOffLine = false;
        gc.InitGame();
    }
    #endregion
}
