// Round of a match; QUARTER..FINAL index the per-stage arrays, NOSTAGE is before the first.
public enum MatchStage
{
    NOSTAGE = -1,
    /// <summary>
    /// Passed around as int and compared through casts.
    /// </summary>
    QUARTER = 0,
    SEMI = 1,
    FINAL = 2
}
