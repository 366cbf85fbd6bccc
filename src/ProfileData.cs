// A player's statistics (the server's "metrics").
public class ProfileData
{
    public int matchWinCnt;
    public int duelWinCnt;
    /// <summary>
    /// Not a count: shown through FanLogic.getName as a name.
    /// </summary>
    public int bestCombo;
    public int bigFan;
}
