// A button inside a message item: shows the action's label and holds the action for MiscUICtrl.
using UnityEngine;

public class EmbeddedButtonLogic : MonoBehaviour {
    ButtonAction action;

    /// <summary>
    /// Keeps the action for later lookup and shows its label; a must not be null.
    /// </summary>
    public void SetButtonData(ButtonAction a)
    {
        action = a;
        transform.FindChild("Label").GetComponent<UILabel>().text = a.label;
    }

    public ButtonAction GetButtonAction()
    {
        return action;
    }
}
