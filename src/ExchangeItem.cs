// An item of the shop's exchange tab, paid in chips.
public class ExchangeItem
{
    public string id;
    public string name;
    public string desc;
    /// <summary>
    /// Cost in chips, shown with the 筹码 suffix.
    /// </summary>
    public int price;
    public bool hidden;
}
