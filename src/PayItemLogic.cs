/*
 * Shows a shop entry for one Sku. SetPayItemData marks the entry dirty. The next Update fills
 * name, description and price and starts loading the icon. A click closes the current dialog and
 * starts a purchase for that Sku.
 */
using UnityEngine;
using System;

public class PayItemLogic : MonoBehaviour {

	UILabel descLabel;
    UILabel nameLabel;
    UILabel priceLabel;
    UITexture iconTex;
    GameObject loadingCircle;

    bool dirty;
    Sku sku;

	private void Awake () {
        this.descLabel = this.transform.FindChild("Label - Desc").GetComponent<UILabel>();
        this.nameLabel = this.transform.FindChild("Label - Name").GetComponent<UILabel>();
        this.priceLabel = this.transform.FindChild("Label - Price").GetComponent<UILabel>();
        this.iconTex = this.transform.FindChild("Texture - Icon").GetComponent<UITexture>();
        this.loadingCircle = this.transform.FindChild("Loading").gameObject;
    }

    private void Update()
    {
        if (this.dirty)
        {
            this.nameLabel.text = this.sku.name;
            this.descLabel.text = this.sku.desc;
            // Price is divided by 100 before display; for example, 600 shows as 6元.
            this.priceLabel.text = (this.sku.price / 100).ToString() + "元";
            try
            {
                TextureFetcher.Instance().Fetch(URLs.getFullURL(this.sku.iconURL),
                    (Texture2D t) =>
                    {
                        // A null texture leaves the old icon in place, but the loading indicator
                        // is hidden either way.
                        if (null != t)
                        {
                            this.iconTex.mainTexture = t;
                        }

                        this.loadingCircle.SetActive(false);
                    });
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                Debug.LogError(e.StackTrace);
            }

            // Cleared even if starting the fetch threw, so nothing is retried until SetPayItemData
            // is called again.
            this.dirty = false;
        }
    }

    public void SetPayItemData(Sku s)
    {
        this.sku = s;
        this.dirty = true;
    }

    void OnClick()
    {
        // Closes the current dialog before starting the purchase, then announces the click.
        Messenger.Broadcast("ui_close_cur_dlg");
        PurchaseManager.Instance().StartPurchase(this.sku.id);

        Messenger.Broadcast("notify_pay_clicked");

        if (this.gameObject.GetComponent<GUIEffect>())
        {
            this.gameObject.GetComponent<GUIEffect>().closeHighLight();
        }
    }
}
