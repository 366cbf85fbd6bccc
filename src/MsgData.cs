// A message or announcement, with its action buttons.
using System.Collections.Generic;

public class MsgData
{
    public string title;
    public string content;
    public string icon;
    public int timeStamp;
    /// <summary>
    /// Starts as an empty list, so a new message can be iterated without a null check.
    /// </summary>
    public List<ButtonAction> buttons = new List<ButtonAction>();
}
