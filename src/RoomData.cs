// An online room of the lobby (from the server's lobby data).
public class RoomData
{
    /// <summary>
    /// Plain data: unset ints stay 0 and unset strings stay null.
    /// </summary>
    public string name;
    public int baseBet;
    public int buyin;
    public int entry;
    public int roundTime;
    public int initWaitTime;
    public int nextWaitTime;
    public string backMtlName;
}
