// The back button's handler: back_button_pressed_1(false) asks with the exit confirmation, (true) leaves at once.
// Leaving ends the game (table cleared, camera back to the lobby) or the match (back to the lobby).
using System;
using UnityEngine;

public class BackButtonCtrl : MonoBehaviour {
    void Awake()
    {
        Messenger.AddListener<bool>("back_button_pressed_1", onBackButtonPressed);
    }

    void onBackButtonPressed(bool leaveNow)
    {
        GameController gc = Singleton.getInstance("GameController") as GameController;
        if (gc.curState == GameCtrlState.Lobby)
            return;
        if (leaveNow)
            leave(gc);
        else
            Messenger.Broadcast<Action<bool>>("bring_modal_dlg_1", (bool yes) => { if (yes) leave(gc); });
    }

    void leave(GameController gc)
    {
        Debug.Log("leave " + gc.curState);
        Messenger.Broadcast<bool>("set_back_button_visible", false);
        Messenger.Broadcast("clear_enemy_info");
        Messenger.Broadcast("update_my_money");
        if (gc.curState == GameCtrlState.Match)
        {
            Messenger.Broadcast("change_global_ui_1", GlobalUIState.LobbyUI);
            return;
        }
        GameModel gm = Singleton.getInstance("GameModel") as GameModel;
        gm.clearData();
        Messenger.Broadcast("clean_table_view");
        Messenger.Broadcast<CameraState>("move_camera_1", CameraState.WatchUI);
    }
}
