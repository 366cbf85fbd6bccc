// A card of the shop's exchange tab; a click exchanges chips for the item.
using UnityEngine;

public class ExchangeItemLogic : MonoBehaviour {
    UILabel nameLabel;
    UILabel descLabel;
    UILabel priceLabel;
    ExchangeItem item;

    void Awake()
    {
        nameLabel = transform.FindChild("Label - Name").GetComponent<UILabel>();
        descLabel = transform.FindChild("Label - Desc").GetComponent<UILabel>();
        priceLabel = transform.FindChild("Label - Price").GetComponent<UILabel>();
    }

    /// <summary>
    /// Must be called before a click, since OnClick exchanges item.id.
    /// </summary>
    public void SetExchangeItemData(ExchangeItem e)
    {
        item = e;
        nameLabel.text = e.name;
        descLabel.text = e.desc;
        priceLabel.text = Strings.getStringByInt(e.price) + "筹码";
    }

    /// <summary>
    /// Closes the shop dialog before the request starts. ExchangeManager ignores the click while an
    /// earlier exchange is still waiting.
    /// </summary>
    void OnClick()
    {
        Messenger.Broadcast("ui_close_cur_dlg");
        ExchangeManager.Instance().StartExchange(item.id);
    }
}
