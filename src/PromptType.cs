// Kind of a marquee message; the values are the server's "type" codes, a larger one has priority.
public enum PromptType
{
    /// <summary>
    /// Numbers must match the server's codes; renumbering changes priority too.
    /// </summary>
    BroadCast = 0,
    SystemMessage = 1,
    SystemBroadCast = 2
}
