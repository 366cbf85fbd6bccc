/*
 * Displays one message row. Title, content and icon are copied into child labels on the next
 * Update after SetMsgData. The message's buttons are created at once and laid out right to left
 * along the row's right edge.
 */
using UnityEngine;

public class MsgItemLogic : MonoBehaviour {

    UILabel labelPrimary;
    UILabel labelSecondary;
    UISprite texIcon;

    const int buttonMargin = 10;
    MsgData data;
    bool dirty;

	void Awake ()
    {
	}

    void Start()
    {
        // Children are looked up in Start, which Unity runs before the first Update, so the dirty
        // refresh always has its labels.
        this.labelPrimary = this.transform.FindChild("Label - Primary").GetComponent<UILabel>();
        this.labelSecondary = this.transform.FindChild("Label - Secondary").GetComponent<UILabel>();
        this.texIcon = this.transform.FindChild("Icon").GetComponent<UISprite>();
        // Keeps the refresh pending even if SetMsgData was called before Start.
        this.dirty = true;
    }



	void Update ()
    {
        if (this.dirty)
        {
            this.labelPrimary.text = this.data.title;
            this.labelSecondary.text = this.data.content;
            this.texIcon.spriteName = this.data.icon;

            this.dirty = false;
        }
	}

    public void SetMsgData(MsgData v, GameObject buttonPrefab)
    {
        this.data = v;
        this.dirty = true;

        GameObject below = null;
        // Walks the buttons from last to first, so the last button sits at the far right and the
        // row reads in list order from left to right.
        for (int i = v.buttons.Count - 1; i >= 0; i--)
        {
            GameObject go = NGUITools.AddChild(this.gameObject, buttonPrefab);
            go.name = "button_embedded";
            UIWidget w = go.GetComponent<UIWidget>();
            if (!w)
            {
                continue;
            }

            w.topAnchor.target = this.transform;
            w.topAnchor.absolute = 0;
            w.bottomAnchor.target = this.transform;
            w.bottomAnchor.absolute = 0;
            if (below)
            {
                w.rightAnchor.target = below.transform;
                w.rightAnchor.relative = 0f;
                w.rightAnchor.absolute = -buttonMargin;
                w.leftAnchor.target = below.transform;
                w.leftAnchor.relative = 0;
                // Each later button ends 10 units left of the previous one and keeps its own
                // width. For example, width 100 puts its left edge 110 units left of the previous
                // button's left edge.
                w.leftAnchor.absolute = -(w.width + buttonMargin);
            }
            else
            {
                w.rightAnchor.target = this.transform;
                // The first placed button has its left edge 110 units in from the item's right
                // edge and its right edge offset by -10.
                w.rightAnchor.absolute = -10;
                w.leftAnchor.target = this.transform;
                w.leftAnchor.relative = 1f;
                w.leftAnchor.absolute = -110;
            }

            below = go;

            EmbeddedButtonLogic l = go.GetComponent<EmbeddedButtonLogic>();
            if (!l)
            {
                continue;
            }

            Debug.Log("setButtonData " + i);
            l.SetButtonData(v.buttons[i]);
        }
    }
}
