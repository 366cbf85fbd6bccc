/*
 * A MonoBehaviour for one item of a rotating pizza-style menu. It stores per-item strings and
 * arguments, flips the item 180 degrees about its local Z axis when tapped or when a
 * "pizza_rotate_click_1" message names it, and passes drags on to the parent PizzaScrollView. The
 * text setters only store strings and raise a dirty flag, and Update then copies them onto the
 * child TextMeshes. InitRotValue must run after the item sits under its PizzaScrollView and before
 * any drag, because OnDrag and OnTap rely on the parent reference and offset it caches.
 */
using UnityEngine;
using System.Collections.Generic;

public class PizzaScrollViewItem : MonoBehaviour
{
	private float localYEps = 0.001f;

	/// <summary>
	/// Gets or sets the image tag.
	/// any String you like, just make sure that there is an image tagged with the same tag in same atlas
	/// </summary>
	public string itemTag;

	/// <summary>
	/// new added for "pressedRotate"
	/// </summary>
	public float pressedRotTime;
	private float dragStartScreenY;
	private Vector3 initLocalPos;
	private Vector3 localPosTarget;
	private Vector3 PRESSED_LOCAL_POS_DIFF;
	private float vLocal;

	/// <summary>
	/// normal position
	/// </summary>
	private Vector3 normalPos;
	/// <summary>
	/// 在世界坐标内，以父物体中心为原点的向量
	/// </summary>
	private Vector3 initVec;
	private PizzaScrollView pizza;
	/// <summary>
	/// 初始缩放值
	/// </summary>
	private Vector3 initLocalScale;

	// 保存本物体localRotation初始状态的值
	private Quaternion initRot;

	// rotate计算的目标角度
	private float targetRot;

	// rotate计算的当前角度
	private float curRot;

	/// <summary>
	/// Angular velocity that SmoothDampAngle reads and updates by ref each frame while the item
	/// eases toward targetRot.
	/// </summary>
	private float omega;

	// the local position of the "pressed down" item
	private Vector3 pressedPosLocal;

	public int ItemIdx{
		get;
		set;
	}
	public bool InteractDisabled{
		get;
		set;
	}

	private Dictionary<string, string> argDict;

	private TextMesh buttomTextMesh; // 摆件正面底部的文字信息，调用SetButtomText方法设置
	private string buttomText;

	private TextMesh ADTextMesh; // 底部右半部分的广告内容，调用SetADText设置
	private string ADText;

	private TextMesh entryTextMesh;
	private string entryText;

    public GameObject matchFlag;

	void Awake ()
	{
		targetRot = 0;
		curRot = 0;
		vLocal = 0f;
		PRESSED_LOCAL_POS_DIFF = new Vector3 (0f, 0f, -0.1f);

		// Each child is optional, and a missing one leaves its mesh field null. Every later use of
		// these fields checks for null.
		if (transform.FindChild ("buttomText") != null) {
			this.buttomTextMesh = transform.FindChild ("buttomText").GetComponent<TextMesh> ();
		}
		if (transform.FindChild ("ADText") != null) {
			this.ADTextMesh = transform.FindChild ("ADText").GetComponent<TextMesh> ();
		}
		if (transform.FindChild ("EntryText") != null) {
			this.entryTextMesh = transform.FindChild ("EntryText").GetComponent<TextMesh> ();
		}
		if (transform.FindChild ("prizeText") != null) {
			_prizeTextMesh = transform.FindChild ("prizeText").GetComponent<TextMesh> ();
		}
		if (transform.FindChild ("feeText") != null) {
			_feeTextMesh = transform.FindChild ("feeText").GetComponent<TextMesh> ();
		}
		if (transform.FindChild ("qi1") != null) {
			matchFlag = transform.FindChild ("qi1").gameObject;
		}
		// Every item listens to the same broadcast, and rotateClick reacts only when the object
		// passed is this item.
		Messenger.AddListener<GameObject> ("pizza_rotate_click_1", rotateClick);
	}

	void Start ()
	{
	
	}

	/// <summary>
	/// Setting this.enabled to false also stops Update and LateUpdate, so pending text and rotation
	/// easing wait until the item is visible again.
	/// </summary>
	public void ApplyVisible (bool b)
	{
		this.enabled = b;
		this.renderer.enabled = b;
		this.collider.enabled = b;

		if (buttomTextMesh != null) {
			buttomTextMesh.renderer.enabled = b;
		}
		if (ADTextMesh != null) {
			ADTextMesh.renderer.enabled = b;
		}
		if (entryTextMesh != null) {
			entryTextMesh.renderer.enabled = b;
		}
		if (textMesh != null) {
			textMesh.renderer.enabled = b;
		}
		if (_prizeTextMesh != null) {
			_prizeTextMesh.renderer.enabled = b;
		}
		if (_feeTextMesh != null) {
			_feeTextMesh.renderer.enabled = b;
		}
		if (matchFlag != null) {
			matchFlag.SetActive (b);
			matchFlag.renderer.enabled = b;
		}
	}

	/// <summary>
	/// nWhich 0 sets the remaining-time text, 1 the prize and 2 the fee. Any other value stores
	/// nothing and clears dirtyText, which also drops a refresh requested earlier in the same
	/// frame. For example, SetButtomText("a") then SetText("b", 3) leaves "a" unshown until another
	/// setter runs.
	/// </summary>
	public void SetText(string s,int nWhich = 0)
	{
		dirtyText = true;

		switch(nWhich)
		{
		case 0:
			text = s;
			break ;
		case 1:
			_prizeText = s;
			break ;
		case 2:
			_feeText = s;
			break ;
		default:
			dirtyText = false;
			break ;
		}
	}

	public void SetButtomText (string s)
	{
		buttomText = s;
		dirtyText = true;
	}

	public void SetADText (string s)
	{
		ADText = s;
		dirtyText = true;
	}

	public void SetEntryText (string s)
	{
		entryText = s;
		dirtyText = true;
	}

	/// <summary>
	/// Merges into the existing arguments: matching keys are overwritten and all other keys are
	/// kept.
	/// </summary>
	public void SetArgs (Dictionary<string, string> d)
	{
		if (argDict == null) {
			argDict = new Dictionary<string, string> ();
		}
		foreach (KeyValuePair<string, string> kvp in d) {
			argDict [kvp.Key] = kvp.Value;
		}
	}

	public void SetArg (string k, string v)
	{
		if (argDict == null) {
			argDict = new Dictionary<string, string> ();
		}
		argDict [k] = v;
	}

	/// <summary>
	/// Returns null both for an absent key and for a key stored with a null value.
	/// </summary>
	public string GetArg (string k)
	{
		if (argDict == null || !argDict.ContainsKey (k)) {
			return null;
		}
		return argDict [k];
	}

	public void InitRotValue ()
	{
		pizza = transform.parent.GetComponent<PizzaScrollView> ();
		initLocalScale = transform.localScale;
		initRot = transform.localRotation;
		normalPos = transform.position;
		// World-space vector from the parent's centre to this item, passed to RotateTo on each
		// drag.
		initVec = normalPos - pizza.transform.position;

		// init the local position
		initLocalPos = transform.localPosition;
		localPosTarget = initLocalPos;
	}

	public void ResetRot ()
	{
		transform.localRotation = initRot;
		targetRot = 0f;
		curRot = 0f;
	}

	void LateUpdate ()
	{
		// The 0.01 degree threshold stops the work once the item has settled. After a tap sets
		// targetRot to 180, the angle eases from 0 over roughly pressedRotTime seconds.
		if (Mathf.Abs (curRot - targetRot) > 0.01f) {
			float ncurRot = Mathf.SmoothDampAngle (curRot, targetRot, ref omega, pressedRotTime);
			transform.localRotation = initRot * Quaternion.Euler (new Vector3 (0, 0, ncurRot));
			curRot = ncurRot;
		}
	}

	// Update is called once per frame
	void Update ()
	{
		// One flag covers all six meshes, so each of them is rewritten and activated even if only
		// one string changed.
		if (dirtyText) {
			if (buttomTextMesh != null) {
				buttomTextMesh.text = buttomText;
				buttomTextMesh.gameObject.SetActive (true);
			}
			if (ADTextMesh != null) {
				ADTextMesh.text = ADText;
				ADTextMesh.gameObject.SetActive (true);
			}
			if (entryTextMesh != null) {
				entryTextMesh.text = entryText;
				entryTextMesh.gameObject.SetActive (true);
			}
			if (textMesh != null) {
				textMesh.text = text;
				textMesh.gameObject.SetActive (true);
			}
			if (_prizeTextMesh != null) {
				_prizeTextMesh.text = _prizeText;
				_prizeTextMesh.gameObject.SetActive (true);
			}
			if (_feeTextMesh != null) {
				_feeTextMesh.text = _feeText;
				_feeTextMesh.gameObject.SetActive (true);
			}
			dirtyText = false;
		}
	}

	void OnFingerDown (FingerDownEvent e)
	{
		if (InteractDisabled) {
			return;
		}
		Debug.Log ("fingerDown");
		Debug.DrawRay (e.Hit.point, e.Hit.normal, Color.blue, 2);

		dragStartScreenY = e.Position.y;
	}

	void OnDrag (DragGesture g)
	{
		if (InteractDisabled) {
			return;
		}
		// Combines the finger's screen X with the item's own screen Y, and the parent turns the
		// whole menu from that point.
		float itemYScreen = Camera.main.WorldToScreenPoint (transform.position).y;
		pizza.setDragStatus (g.Phase, g.DeltaMove.x);
		pizza.RotateTo (new Vector2 (g.Position.x, itemYScreen), initVec);
	}

	void OnTap (TapGesture gesture)
	{
		if (InteractDisabled) {
			return;
		}
		// Taps are ignored while the global wait is active. Otherwise the tap flips the item,
		// announces it through "pizza_click" and turns off interaction on the parent.
		if (GlobalWaitLogic.Instance ().IsWaiting) {
			return;
		}
		targetRot = 180;
		Messenger.Broadcast<GameObject> ("pizza_click", gameObject);
		Debug.Log (gameObject.name + " tapped");
		pizza.SetInteractActive (false);
	}

	private TextMesh textMesh;//剩余时间文字的mesh
	private TextMesh _prizeTextMesh;//奖品文字的mesh
	private TextMesh _feeTextMesh;//报名费文字的mesh

	private string _prizeText; // 保存文字
	private string _feeText;
	private string text;
	private bool dirtyText;

	/// <summary>
	/// Unlike OnTap, this path plays a sound, ignores InteractDisabled and the global wait, and
	/// leaves the parent's interaction on.
	/// </summary>
	private void rotateClick (GameObject obj)
	{
		if (obj == this.gameObject) {
			Utilities.playSoundEffect ("按钮点击");
			targetRot = 180;
			Messenger.Broadcast<GameObject> ("pizza_click", obj);
			Debug.Log (gameObject.name + " tapped");
		}
	}
}
