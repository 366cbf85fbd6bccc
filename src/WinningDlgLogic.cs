/**
 * logic of winning dialog
 * */

using UnityEngine;
using System.Collections;

/// <summary>
/// SetResultData stores a result and sums its fans, and the next Update writes the labels, places
/// the widgets and rebuilds the fan list. Every frame Update also runs the auto-close countdown.
/// </summary>
public class WinningDlgLogic : MonoBehaviour {
	
	
	// 主界面中高亮的番型 与 提示 到边框的距离
	public int highLightedComboWidgetMargin;
    public int promptCntWidgetMargin;
	
	
	// 文案
	public static string fanString = "番";
	
	public Color winMoneyColor;
	public Color loseMoneyColor;
	
	public GameObject fanItemPrefab;
	
	/// <summary>
	/// Set by SetResultData and cleared by Update after one redraw, so labels and fan items are
	/// rebuilt once per result.
	/// </summary>
	private bool dirty = false;
	// 当番型url下载之前，需要将番型项的上边锚定在中间区域上。下载之后需释放。
	private bool needReleaseAnchor = false;
	// 之所以要保留这个引用是因为在下载完之后还需要将其顶部的锚定取消(否则在i-1次下载新的文字后，第i项的字体没变，因为第i项依赖于改变后的第i-1项，
	// 并且当放下载英文不依赖文字的项的时候，会破坏本来的样子.. 
	// 总之：只要有番型被锚定在前一项的底部，那么该项部必须被释放，因为番型贴图下载适当后，该项长度不正确
	private UIWidget firstFanItem;
	
	/// <summary>
	/// Each Awake overwrites this, so Instance returns the most recently awoken dialog, or null
	/// before any Awake.
	/// </summary>
	private static WinningDlgLogic _ins;
	
	public bool dismissed;
	
	private HandResult result;
	
	
	/// <summary>
	/// Seconds from SetResultData until auto-close; the prompt shows the floor of the time left.
	/// </summary>
	public int cntDownSecond;
	
	private UIWidget middleWidget;
	private UIPanel fanView;
	private UILabel totalFanLabel;
	private UILabel totalFanDoubledLabel;
	private UILabel doubleCntLabel;
	private UILabel totalMoneyLabel;
	private UISprite winLoseUISprite;
	private int totalFanDoubled;
	private int totalFan;
	
	private UILabel highLightedComboLabel;
	private UIWidget highLightedComboWidget;
	private string highLightedCombo;
	
	private UIWidget promptCntWidget;
	// 关闭倒数
	private UILabel promptCntLabel;
	
	/// <summary>
	/// Time.time at which auto-close fires, set to Time.time plus cntDownSecond in SetResultData.
	/// </summary>
	private float cntDownEnd;
	
	private UIWidget opponentDefeatedWidget;
	private UILabel opponentDefeatedLabel;
	
	public static WinningDlgLogic Instance() {
		return _ins;
	}
	
	void Awake() {
		_ins = this;
		
		// Paths are relative to this object; a missing child makes FindChild return null and the
		// GetComponent call throw.
		middleWidget = transform.FindChild("Middle").GetComponent<UIWidget>();
		fanView = transform.FindChild("Middle/ComboList/FanListView").GetComponent<UIPanel>();
		totalFanLabel = transform.FindChild("Middle/ComboList/Label - TotalFan").GetComponent<UILabel>();
		totalFanDoubledLabel = transform.FindChild("Middle/MoneyCalc/Label - TotalFanDoubled").GetComponent<UILabel>();
		doubleCntLabel = transform.FindChild("Middle/MoneyCalc/Label - DoubleCnt").GetComponent<UILabel>();
		totalMoneyLabel = transform.FindChild( "Middle/MoneyCalc/Label - TotalMoney" ).GetComponent<UILabel>();
		winLoseUISprite = transform.FindChild( "Middle/MoneyCalc/Sprite - WinLose" ).GetComponent<UISprite>();
		
		highLightedComboWidget = transform.FindChild( "HighLightedCombo" ).GetComponent<UIWidget>();
		highLightedComboLabel = transform.FindChild( "HighLightedCombo/Label" ).GetComponent<UILabel>();
		
		promptCntWidget = transform.FindChild( "PromptCnt" ).GetComponent<UIWidget>();
		promptCntLabel = transform.FindChild( "PromptCnt/Label" ).GetComponent<UILabel>();
		
		opponentDefeatedWidget = transform.FindChild( "OpponentDefeated" ).GetComponent<UIWidget>();
		opponentDefeatedLabel = transform.FindChild( "OpponentDefeated/Label" ).GetComponent<UILabel>();
	}
	
	// Update is called once per frame
	void Update () 
    {
	   		
		if ( dirty ) {
			totalFanLabel.text = "共计: " + totalFan + fanString;
			totalFanDoubledLabel.text = "总计: " + Strings.getStringByInt( totalFanDoubled ) + fanString;
			string doubleCnt = "加倍: " + Strings.getStringByInt( result.doubleCnt ) + "次";
			// With doubleCnt 3 this appends 2^3 = 8 as the multiplier; with 0 the multiplier part
			// is left out.
			if ( result.doubleCnt > 0 ) doubleCnt += Strings.getStringByInt( Mathf.CeilToInt( Mathf.Pow( 2, result.doubleCnt ) ) ) + "倍";
			doubleCntLabel.text = doubleCnt;
			// Only 1 and -1 change the money label, sound, sprite and layout; any other value
			// keeps the previous state and updates only the combo label and fan list.
			if ( result.result == 1 ) {
				totalMoneyLabel.text = "+" + Strings.getStringByInt( result.totalChips );
				totalMoneyLabel.color = winMoneyColor;
				Utilities.playSoundEffect("胜利");
				winLoseUISprite.spriteName = "z_ying";
				// On a win the highlighted combo sits below the middle area and the prompt above
				// it; the loss branch swaps them.
				DlgLayoutUtil.PutBelow( highLightedComboWidget, middleWidget.transform, highLightedComboWidgetMargin );
				DlgLayoutUtil.PutAbove( promptCntWidget, middleWidget.transform, promptCntWidgetMargin );
				// The opponent-defeated banner shows only on a win with defeated set; the loss
				// branch hides it.
				if ( result.defeated ) {
					opponentDefeatedWidget.gameObject.SetActive( true );
				}
				else {
					opponentDefeatedWidget.gameObject.SetActive( false );
				}
			}
			else if ( result.result == -1 ) {
				totalMoneyLabel.text = "-" + Strings.getStringByInt( result.totalChips );
				totalMoneyLabel.color = loseMoneyColor;
				Utilities.playSoundEffect("失败");
				winLoseUISprite.spriteName = "z_shu";
				DlgLayoutUtil.PutAbove( highLightedComboWidget, middleWidget.transform, highLightedComboWidgetMargin );
				DlgLayoutUtil.PutBelow( promptCntWidget, middleWidget.transform, promptCntWidgetMargin );
				
				opponentDefeatedWidget.gameObject.SetActive( false );
			}
			else {
			}
			
			highLightedComboLabel.text = highLightedCombo;
			
			// BuildFanItems may set needReleaseAnchor, which the block at the end of this same
			// Update then acts on.
			BuildFanItems( result.fanList, result.hasDoubleFlower );
			dirty = false;
			// Reset so the new result can be closed once more by countdown, click or back.
			dismissed = false;
		}
		
		
		// With cntDownSecond 10 set at Time.time 100, cntDownEnd is 110; at 103.4 left is 6, and
		// once time passes 109 left is 0 and the dialog closes.
		int left = Mathf.FloorToInt( cntDownEnd - Time.time );
		if ( left > 0 ) {
			promptCntLabel.text = left.ToString() + "秒后自动开始，点击屏幕立即开始！";
		}
		else {
		    promptCntLabel.text = string.Empty;
			// The flag makes the broadcast fire once instead of every frame while left stays at or
			// below zero.
			if ( !dismissed ) {
				dismissed = true;
				Messenger.Broadcast<bool>( "close_hand_end_dlg_1", true );
			}
		}
		
		
		// Starts the release coroutine once per build, then clears the flag so later frames do not
		// start it again.
		if ( needReleaseAnchor ) {
			StartCoroutine( ReleaseItemAnchor() );
			needReleaseAnchor = false;
		}
			
	}
	
	// release after 0.5 seconds
	IEnumerator ReleaseItemAnchor() {
		// firstFanItem is read after the wait, so a rebuild within it means the new first item is
		// freed; only that item is detached, and later items stay anchored to the one above.
		yield return new WaitForSeconds( 0.5f );
		firstFanItem.topAnchor.target = null;
		firstFanItem.bottomAnchor.target = null;
	}
	
	private void clearFanItems() {
		// Destroy is deferred to the end of the frame, so old items are still children while the
		// new ones are added.
		foreach ( Transform trans in fanView.transform ) {
			Destroy( trans.gameObject );
		}
	}
	
	/// <summary>
	/// Each item is stretched across fanView's width and stacked: the first hangs from fanView's
	/// top, every later one from the previous item's bottom, each keeping its prefab height.
	/// </summary>
	private void BuildFanItems( System.Collections.Generic.List<FanItem> fis, bool hasDoubleFlower ) {
		clearFanItems();
		
		GameObject prevFanItemObj = null;
		int cnt = 0;
		foreach ( FanItem fi in fis ) {
			cnt++;
			GameObject fanItemObj = NGUITools.AddChild( fanView.gameObject, fanItemPrefab );
			
			UIWidget fanItemWidget = fanItemObj.GetComponent<UIWidget>();
			
			// An item without a UIWidget stays in the view unanchored and does not become
			// prevFanItemObj.
			if ( !fanItemWidget ) continue;
			
			// 左右锚定
			// 锚定左边到FanListView左边
			fanItemWidget.leftAnchor.target = fanView.transform;
			fanItemWidget.leftAnchor.relative = 0;
			fanItemWidget.leftAnchor.absolute = 0;
			// 锚定右边到FanListView右边
			fanItemWidget.rightAnchor.target = fanView.transform;
			fanItemWidget.rightAnchor.relative = 1;
			fanItemWidget.rightAnchor.absolute = 0;
			
			// 上下锚定
			// 按上一项是否存在决定这一项上下锚定位置
			if ( prevFanItemObj ) {
		        // 锚定上边到上一项的下边
		        fanItemWidget.topAnchor.target = prevFanItemObj.transform;
		        fanItemWidget.topAnchor.relative = 0;
		        fanItemWidget.topAnchor.absolute = 0;
				
				// 锚定下边到上边减去这一项高度
				fanItemWidget.bottomAnchor.target = prevFanItemObj.transform;
				fanItemWidget.bottomAnchor.relative = 0;
				// Bottom uses the same edge as the top offset by minus the height; with height 40
				// the bottom sits 40 units under the previous item's bottom.
				fanItemWidget.bottomAnchor.absolute = -fanItemWidget.height;
			}
			else {
				firstFanItem = fanItemWidget;
		        
				// 锚定上边到FanListView的上边
		        fanItemWidget.topAnchor.target = fanView.transform;
		        fanItemWidget.topAnchor.relative = 1;
		        fanItemWidget.topAnchor.absolute = 0;
				
				// 锚定下边到FanListView的上边减去这一项的高度
				fanItemWidget.bottomAnchor.target = fanView.transform;
				fanItemWidget.bottomAnchor.relative = 1;
				fanItemWidget.bottomAnchor.absolute = -fanItemWidget.height;
				
				// Tells Update to start ReleaseItemAnchor for this first item.
				needReleaseAnchor = true;
			}
			
			prevFanItemObj = fanItemObj;
			
			FanItemLogic fil = fanItemObj.GetComponent<FanItemLogic>();
			// Without FanItemLogic the item stays blank but still anchors the next one.
			if ( !fil ) continue;
			
			fil.SetFanItemData( fi );
		}
		
		// The double-flower entry is appended after the regular fans; with an empty list it
		// becomes the first item itself.
		if ( hasDoubleFlower ) {
			GameObject fanItemObj = NGUITools.AddChild( fanView.gameObject, fanItemPrefab );
			
			UIWidget fanItemWidget = fanItemObj.GetComponent<UIWidget>();
			
			// 左右锚定
			// 锚定左边到FanListView左边
			fanItemWidget.leftAnchor.target = fanView.transform;
			fanItemWidget.leftAnchor.relative = 0;
			fanItemWidget.leftAnchor.absolute = 0;
			// 锚定右边到FanListView右边
			fanItemWidget.rightAnchor.target = fanView.transform;
			fanItemWidget.rightAnchor.relative = 1;
			fanItemWidget.rightAnchor.absolute = 0;
			
			// 上下锚定
			// 按上一项是否存在决定这一项上下锚定位置
			if ( prevFanItemObj ) {
		        // 锚定上边到上一项的下边
		        fanItemWidget.topAnchor.target = prevFanItemObj.transform;
		        fanItemWidget.topAnchor.relative = 0;
		        fanItemWidget.topAnchor.absolute = 0;
				
				// 锚定下边到上边减去这一项高度
				fanItemWidget.bottomAnchor.target = prevFanItemObj.transform;
				fanItemWidget.bottomAnchor.relative = 0;
				fanItemWidget.bottomAnchor.absolute = -fanItemWidget.height;
			}
			else {
				firstFanItem = fanItemWidget;
		        
				// 锚定上边到FanListView的上边
		        fanItemWidget.topAnchor.target = fanView.transform;
		        fanItemWidget.topAnchor.relative = 1;
		        fanItemWidget.topAnchor.absolute = 0;
				
				// 锚定下边到FanListView的上边减去这一项的高度
				fanItemWidget.bottomAnchor.target = fanView.transform;
				fanItemWidget.bottomAnchor.relative = 1;
				fanItemWidget.bottomAnchor.absolute = -fanItemWidget.height;
				
				needReleaseAnchor = true;
			}
			
			prevFanItemObj = fanItemObj;
			
			FanItemLogic fil = fanItemObj.GetComponent<FanItemLogic>();
			if ( !fil ) return;
			
			fil.SetIsDoubleFlower();
		}
	}

	// 番种信息赋值在这里
	public void SetResultData( HandResult r ) {
		// Starting at -1 lets any fanNum of 0 or more win; the strict test keeps the earlier entry
		// on ties, and an empty list keeps the previous highLightedCombo with totalFan 0.
		int highestFan = -1;
		
		result = r;
		totalFan = 0;
		
		foreach ( FanItem fi in r.fanList ) {
			totalFan += fi.fanNum;
			if ( highestFan < fi.fanNum ) {
				highestFan = fi.fanNum;
				highLightedCombo = fi.fanName;
			}
		}
		
		if ( result.hasDoubleFlower ) {
			// Double flower doubles the summed fans before the doubling multiplier is applied.
			totalFan *= 2;
		}
		
		// Fans 2 and 6 with double flower give totalFan 16; doubleCnt 2 multiplies by 2^2 = 4,
		// giving 64.
		totalFanDoubled = totalFan * Mathf.CeilToInt( Mathf.Pow( 2, result.doubleCnt ) );
		
		// Restarts the auto-close countdown each time a result is set.
		cntDownEnd = Time.time + cntDownSecond;
		
		// Labels are not touched here; the next Update does the redraw.
		dirty = true;
	}
}
