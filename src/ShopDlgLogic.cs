/*
 * Builds the shop dialog's pay and exchange tabs. Update polls MiscData until ShopDataReady and
 * stores the SKU and exchange lists through setters that set dirty. On the next frame, Update
 * rebuilds both tabs and broadcasts the pay items as clickable objects. Pay items form a
 * two-column grid and exchange items a single column; hidden entries are skipped in both. OnEnable
 * refreshes the chips label and, once the data is loaded, reselects the pay tab and broadcasts
 * again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShopDlgLogic : MonoBehaviour {
    /// <summary>
    /// Cleared after the first read of the shop data and never reset, so the data is read once per
    /// lifetime.
    /// </summary>
    bool needData = true;

    public GameObject payItemPrefab;
    public GameObject exchangeItemPrefab;

    public int payItemHorizonMargin;
    public int payItemVerticalMargin;
    public int exchangeItemVerticalMargin;

    List<Sku> skus;
    List<ExchangeItem> exchangeItems;
    UILabel curMoneyLabel;
    UILabel exchangeEmptyLabel;
    UIScrollView payView;
    UIScrollView exchangeView;
    GameObject closeIconObj;
    /// <summary>
    /// Set by the two setters and consumed at the top of Update.
    /// </summary>
    bool dirty;
    UIWidget firstPayItem;
    UIWidget firstExchangeItem;

    GameObject loadingCircle;

    /// <summary>
    /// Holds the pay items in build order and is refilled on each BuildPayItems.
    /// </summary>
    ArrayList clickableObjects_pay;
    GameObject defaultFocusItem_pay;

    ArrayList clickableObjects_exchange;
    GameObject defaultFocusItem_exchange;

    GameObject payToggleHead;

    void Awake() {
        curMoneyLabel = transform.FindChild("Label - CurMoney").GetComponent<UILabel>();
        payView = transform.FindChild("tab0 - Pay/Scroll View").GetComponent<UIScrollView>();
        exchangeView = transform.FindChild("tab1 - Exchange/Scroll View").GetComponent<UIScrollView>();
        loadingCircle = transform.FindChild("Loading").gameObject;
        curMoneyLabel = transform.FindChild("Label - CurMoney").GetComponent<UILabel>();
        exchangeEmptyLabel = transform.FindChild("tab1 - Exchange/Label - EmptyPrompt").GetComponent<UILabel>();
        closeIconObj = transform.FindChild("BGSprite/Close").gameObject;
        payToggleHead = transform.FindChild("Toggles/Label0 - Pay").gameObject;
                
		clickableObjects_pay = new ArrayList ();
		defaultFocusItem_pay = null;
		
		clickableObjects_exchange = new ArrayList ();		
    }

    /// <summary>
    /// Broadcasts a copy, so clearing clickableObjects_pay in a later rebuild leaves the pending
    /// coroutine's list unchanged.
    /// </summary>
    void BroadcastClickableObjectsList() {
        ArrayList l = new ArrayList();
        l.AddRange(clickableObjects_pay);
        StartCoroutine(DelayUpdateClickableObject(l));
    }

	/// <summary>
	/// res must hold at least two items, because res[0] and res[1] are indexed directly. Down from
	/// Pay leads to the first item and down from Exchange to the second, the right-hand pay cell.
	/// Up from each of those returns to its tab.
	/// </summary>
	IEnumerator DelayUpdateClickableObject(ArrayList res){
		yield return new WaitForEndOfFrame();
			
		Messenger.Broadcast ("update_clickable_objects",res,defaultFocusItem_pay);
		
		GameObject pay = transform.FindChild("Toggles/Label0 - Pay").gameObject;
		GameObject exchange = transform.FindChild("Toggles/Label1 - Exchange").gameObject;		

		UIButtonKeys payKey = LocationSetter.addChooseFocus (pay, GUIEffectType.dialog);
		UIButtonKeys exchangeKey = LocationSetter.addChooseFocus (exchange, GUIEffectType.dialog);
		UIButtonKeys closeKey = LocationSetter.addChooseFocus (closeIconObj, GUIEffectType.close);
		UIButtonKeys firstItem = ((GameObject)res[0]).GetComponent<UIButtonKeys>();
		UIButtonKeys secondItem = ((GameObject)res[1]).GetComponent<UIButtonKeys>();
		payKey.selectOnLeft = exchangeKey;
		payKey.selectOnRight = exchangeKey;
		payKey.selectOnUp = closeKey;
		payKey.selectOnDown = firstItem;
				
		exchangeKey.selectOnLeft = payKey;
		exchangeKey.selectOnRight = payKey;
		exchangeKey.selectOnUp = closeKey;
		exchangeKey.selectOnDown = secondItem;
		
		closeKey.selectOnDown = payKey;
		
		firstItem.selectOnUp = payKey;
		secondItem.selectOnUp = exchangeKey;
    }

    /// <summary>
    /// The rebuild check runs before the data check. The setters set dirty in the frame that reads
    /// the data, so building happens one frame later.
    /// </summary>
    void Update() {
		if (dirty) {
			BuildPayItems();
			BuildExchangeItems();
			
			dirty = false;
			
			BroadcastClickableObjectsList();
		}

        // After the data is read, the loading circle is hidden every frame.
        if (!needData) {
            loadingCircle.SetActive(false);
            return;
        }

        if (MiscData.Instance().ShopDataReady) {
            SetExchangeItems(MiscData.Instance().ExchangeData);
            SetPayItems(MiscData.Instance().SkuData);
            needData = false;
        }
    }

    void OnEnable() {
        // Shows the current chips after the CUR_MONEY text and a colon, refreshed on every enable.
        curMoneyLabel.text = Strings.getString(StringEnum.CUR_MONEY) + ':' + MiscData.Instance().Chips;

        loadingCircle.SetActive(true);
        // On the first open the data is not loaded yet, so the broadcast waits for the build in
        // Update.
        if (!needData) {
		    // Sends OnClick to the pay tab label so that the pay tab is shown on reopen.
		    payToggleHead.SendMessage("OnClick");
            BroadcastClickableObjectsList();
        }
    }

    void clearPayItems() {
		foreach (Transform t in payView.transform) {
			Destroy(t.gameObject);
		}
        payView.ResetPosition();
    }

    void clearExchangeItems() {
		foreach (Transform t in exchangeView.transform) {
			Destroy(t.gameObject);
		}
        exchangeView.ResetPosition();
    }
    
    /// <summary>
    /// i counts visible entries, including any whose prefab lacks a widget. If i is 0, the NOT_OPEN
    /// prompt shows. The first visible item is recorded, and each later one goes below the previous
    /// with exchangeItemVerticalMargin.
    /// </summary>
    void BuildExchangeItems() {
        clearExchangeItems();

        GameObject lastItem = null;
        int i = 0;
        foreach (ExchangeItem item in exchangeItems) {
			if (item.hidden) continue;
			i++;
            GameObject newItem = NGUITools.AddChild(exchangeView.gameObject, exchangeItemPrefab);

            UIWidget wid = newItem.GetComponent<UIWidget>();
            if (!wid) { 
                continue;
            }
            
            wid.leftAnchor.target = exchangeView.transform;
            wid.leftAnchor.relative = 0;
            wid.leftAnchor.absolute = 0;

            wid.rightAnchor.target = exchangeView.transform;
            wid.rightAnchor.relative = 1f;
            wid.rightAnchor.absolute = 0;

            if (lastItem) {	
                DlgLayoutUtil.PutBelow(wid,lastItem.transform,exchangeItemVerticalMargin);
            } else {
                firstExchangeItem = wid;
            }

            lastItem = newItem;
            
            ExchangeItemLogic logic = newItem.GetComponent<ExchangeItemLogic>();
            if (!logic) {
                continue;
            }
            logic.SetExchangeItemData(item);
		}
		
		if(i==0){
			exchangeEmptyLabel.text = Strings.getString(StringEnum.NOT_OPEN);
			exchangeEmptyLabel.gameObject.SetActive(true);
		}else {
			exchangeEmptyLabel.gameObject.SetActive(false);
		}
		exchangeView.GetComponent<UIScrollView>().ResetPosition();
    }

    /// <summary>
    /// Odd i fills the left column and even i fills the right. Example: with a margin of 20, the
    /// left cell ends 10 units before the center and the right cell starts 10 units after it. The
    /// margin is halved with integer division, so 15 gives 7. Only items with a PayItemLogic join
    /// the clickable list.
    /// </summary>
    void BuildPayItems() {
        clearPayItems();
		clickableObjects_pay.Clear ();
        
        GameObject lastItem = null;
        int i = 0;
        foreach (Sku sku in skus) {
            if (sku.hidden){
				continue;
            }
            i++;
            GameObject newItem = NGUITools.AddChild(payView.gameObject, payItemPrefab);

            UIWidget wid = newItem.GetComponent<UIWidget>();
            if (!wid) {
                continue;
            }

			if(i==1){
				defaultFocusItem_pay = newItem;
			}
			
            if (i % 2 == 1) {
                wid.leftAnchor.target = payView.transform;
                wid.leftAnchor.relative = 0;
                wid.leftAnchor.absolute = 0;

                wid.rightAnchor.target = payView.transform;
                wid.rightAnchor.relative = 0.5f;
                wid.rightAnchor.absolute = -payItemHorizonMargin/2;

				// Each new row goes below lastItem, which is the previous row's right cell. The
				// first item keeps the prefab's vertical position.
				if (lastItem) {
					DlgLayoutUtil.PutBelow(wid,lastItem.transform, payItemVerticalMargin);
				}
            } else {
                wid.leftAnchor.target = payView.transform;
                wid.leftAnchor.relative = 0.5f;
                wid.leftAnchor.absolute = payItemHorizonMargin/2;

                wid.rightAnchor.target = payView.transform;
                wid.rightAnchor.relative = 1f;
                wid.rightAnchor.absolute = 0;

                // The right cell takes the top and bottom edges of lastItem, the left cell of the
                // same row, so both cells share one vertical span.
                wid.topAnchor.target = lastItem.transform;
                wid.topAnchor.relative = 1f;
                wid.topAnchor.absolute = 0;

                wid.bottomAnchor.target = lastItem.transform;
                wid.bottomAnchor.relative = 0;
                wid.bottomAnchor.absolute = 0;
            }
            
            lastItem = newItem;

            PayItemLogic logic = newItem.GetComponent<PayItemLogic>();
            if (!logic) {
                continue;
            }
            logic.SetPayItemData(sku);
			
			clickableObjects_pay.Add(newItem);
        }
		
        payView.ResetPosition();
    }

    /// <summary>
    /// Only stores the list and marks dirty. The build itself waits for the next Update.
    /// </summary>
    void SetPayItems(List<Sku> ls) {
        skus = ls;
        dirty = true;
    }

    void SetExchangeItems(List<ExchangeItem> eis) {
        exchangeItems = eis;
        dirty = true;
    }
}
