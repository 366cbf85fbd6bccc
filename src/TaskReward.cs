// What a task gives: a text and an amount of chips.
public class TaskReward
{
    /// <summary>
    /// This defaults to empty so a reward with no text shows blank.
    /// </summary>
    public string desc = string.Empty;
    public int amount;
}
