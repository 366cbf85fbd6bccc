// The close (X) button of a lobby dialog: closes the dialog that is open.
using UnityEngine;

public class DlgCloseButton : MonoBehaviour {
    /// <summary>
    /// NGUI calls this on click; it closes whichever dialog is current.
    /// </summary>
    void OnClick()
    {
        Messenger.Broadcast("ui_close_cur_dlg");
    }
}
