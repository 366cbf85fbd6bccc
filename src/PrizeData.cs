// One prize of a match field: its amount of chips.
public class PrizeData
{
    /// <summary>
    /// Plain int; no bounds are enforced here.
    /// </summary>
    public int _count;
}
