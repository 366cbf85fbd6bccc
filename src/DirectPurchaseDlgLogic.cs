// The one-tap purchase offer: shows the shop's first visible sku; OK buys it.
using System.Collections;
using UnityEngine;

public class DirectPurchaseDlgLogic : MonoBehaviour {
    UILabel descLabel;
    Sku sku;

    void Awake()
    {
        descLabel = transform.FindChild("Label - Desc").GetComponent<UILabel>();
    }

    void OnEnable()
    {
        // Cleared on each opening. If shop data is not ready or every sku is hidden, the dialog
        // shows the not-open text and OK buys nothing.
        sku = null;
        if (MiscData.Instance().ShopDataReady)
        {
            foreach (Sku s in MiscData.Instance().SkuData)
            {
                if (!s.hidden)
                {
                    sku = s;
                    break;
                }
            }
        }
        // The price is shown divided by 100 and followed by 元; for example, a price of 600 shows
        // as 6.
        descLabel.text = sku == null ? Strings.getString(StringEnum.NOT_OPEN) : sku.name + " " + (sku.price / 100) + "元";
        StartCoroutine(DelayUpdateClickableObject(Global.getDlgTouchBtn(transform)));
    }

    IEnumerator DelayUpdateClickableObject(ArrayList res)
    {
        // Waits for the end of the frame so the dialog's buttons are active before the list is
        // sent. The last button in the list gets the focus.
        yield return new WaitForEndOfFrame();
        if (res.Count > 0)
            Messenger.Broadcast<ArrayList, GameObject>("update_clickable_objects", res, (GameObject)res[res.Count - 1]);
    }

    public void onOK()
    {
        // The dialog closes first. With no sku, OK only closes it.
        Messenger.Broadcast("ui_close_cur_dlg");
        if (sku != null)
            PurchaseManager.Instance().StartPurchase(sku.id);
    }
}
