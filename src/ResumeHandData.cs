// The unfinished online hand the server reports at login ("" when none).
public class ResumeHandData
{
    /// <summary>
    /// Starts empty rather than null, so callers need no null check.
    /// </summary>
    public string gameId = string.Empty;
}
