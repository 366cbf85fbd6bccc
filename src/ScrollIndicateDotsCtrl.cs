/*
 * Works as a page indicator. BuildDots clones the Sprite child into cnt faded background dots
 * centered on x = 0. Each frame, Update eases the original dot toward the background dot whose
 * normalized position is nearest the scroll bar value.
 */
using UnityEngine;

using System;
public class ScrollIndicateDotsCtrl : MonoBehaviour {
	public UIScrollBar scrollBar;

    public float dotXStep;
    public float BGDotAlpha;
    public float dotMoveTime;
    int itemCnt = 0;

    float xoff;
    Vector3 dotTargetPos;
    Vector3 dotV;

    GameObject dot;

	void Awake() {
        dot = transform.FindChild("Sprite").gameObject;
	}

	void Update() {
        int idx = getProperIdx(scrollBar.value);
        dotTargetPos = new Vector3(xoff + dotXStep * idx, 0, 0);
        dot.transform.localPosition = Vector3.SmoothDamp(dot.transform.localPosition, dotTargetPos, ref dotV, dotMoveTime);
    }

    /// <summary>
    /// Item i sits at i/(itemCnt-1). Example: with 3 items the positions are 0, 0.5 and 1, so a
    /// value of 0.7 picks index 1. The method returns 0 when itemCnt is 0, and also when it is 1,
    /// since 0/0 is NaN and never compares less.
    /// </summary>
    int getProperIdx(float scrollValue) {
        float dist = 2.0f;
        int ans = 0;

        for (int i = 0; i < itemCnt; i++) {
            float d = Mathf.Abs(scrollValue - (float)i/(itemCnt-1));
            if (d < dist) {
                ans = i;
                dist = d;
            }
        }

        return ans;
    }

    public void BuildDots(int cnt) {
        // Example: cnt 5 with a step of 20 gives xoff -40, which places the dots at -40, -20, 0,
        // 20 and 40.
        xoff = -(cnt-1)*dotXStep/2;
        itemCnt = cnt;
        for (int i = 0; i < cnt; i++) {
            GameObject go = NGUITools.AddChild(gameObject, dot);
            go.name = "BGDot"+i;
            go.transform.localPosition = new Vector3(xoff + dotXStep * i, 0, 0);
            go.GetComponent<UISprite>().alpha = BGDotAlpha;
        }

    }

    /// <summary>
    /// Matches only the clones by their BGDot name prefix, so the original Sprite is kept.
    /// </summary>
    public void ClearDots() {
        foreach (Transform t in transform) {
           if (t.name.Contains("BGDot")) {
                Destroy(t.gameObject);
           }
        }
    }
}
