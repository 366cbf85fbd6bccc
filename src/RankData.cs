// One row of a leaderboard.
public class RankData
{
    public string name;
    /// <summary>
    /// Shown as given; BuildItems keeps list order and never sorts by it.
    /// </summary>
    public string value;
    public string faceURL;
}
