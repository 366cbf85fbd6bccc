// A purchasable item of the shop; price in fen.
public class Sku
{
    public string id;
    public string name;
    public string desc;
    public string iconURL;
    /// <summary>
    /// Whole fen: 100 means one yuan.
    /// </summary>
    public int price;
    public bool hidden;
}
