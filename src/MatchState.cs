// State of a match as the server's "state" code; ordered, NOMATCH lowest.
public enum MatchState
{
    /// <summary>
    /// Values must stay equal to the codes they are read from.
    /// </summary>
    NOMATCH = 0,
    WAITING = 1,
    PLAYING = 2,
    PRIZING = 3
}
