/*
 * Shows one scoring entry in two child labels but defers the write: the setters only store data
 * and raise a dirty flag, and Update turns that flag into a coroutine that writes the labels at
 * the end of the frame.
 */
using UnityEngine;
using System.Collections;

public class FanItemLogic : MonoBehaviour {

	private FanItem data;

	private bool dirty = false;

	private UILabel nameLabel;
	private UILabel numLabel;

	private bool isDoubleFlower = false;

	void Awake()
	{
		nameLabel = transform.FindChild ("FanName").GetComponent<UILabel>();
		numLabel = transform.FindChild ("FanNum").GetComponent<UILabel>();
	}

	IEnumerator doUpdateText()
	{
		yield return new WaitForEndOfFrame ();

		if (isDoubleFlower) {
			nameLabel.text = FanEnum.doubleToolName;
			numLabel.text = FanEnum.doubleToolNum;
				} else {
			nameLabel.text = data.fanName;
			numLabel.text = data.fanNum + WinningDlgLogic.fanString;
				}
	}


	void Update()
	{
		if (dirty) {
						StartCoroutine (doUpdateText ());
						dirty = false;
				}
	}

	public void SetFanItemData(FanItem d)
	{
		data = d;
		// A new item clears double-flower mode; SetIsDoubleFlower keeps the last item, which the
		// coroutine then ignores.
		isDoubleFlower = false;
		dirty = true;
	}

	public void SetIsDoubleFlower()
	{
		isDoubleFlower = true;
		dirty = true;
	}
}
