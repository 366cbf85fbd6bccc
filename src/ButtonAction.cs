// The action of an embedded message button: its label, kind and arguments ("url", "id", "_query" args).
using System.Collections.Generic;

public class ButtonAction
{
    public string label;
    public ButtonActionType actionType;
    public Dictionary<string, string> args = new Dictionary<string, string>();
}
