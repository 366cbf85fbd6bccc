// An event or promotion shown in the event dialog.
public class EventData
{
    /// <summary>
    /// EventDlgLogic puts title and content into each item's two labels.
    /// </summary>
    public string title;
    public string content;
    public int timeStamp;
}
