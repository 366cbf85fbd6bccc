// On a lobby or dialog button: tells MiscUICtrl and TVLobby that it was clicked (touch, mouse or the TV's OK).
using UnityEngine;

public class ButtonClickNotify : MonoBehaviour
{
    void OnClick()
    {
        Messenger.Broadcast<GameObject>("ui_button_click", gameObject);
    }
}
