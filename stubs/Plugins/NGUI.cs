// Stands in for NGUI as the game uses it: widgets keep their data, tweens run over virtual time,
// UICamera does NGUI's part of input (focus, Return = OnClick, arrows = OnKey, touch/mouse clicks), toggles flip.
using System;
using System.Collections.Generic;
using UnityEngine;

// An inspector-wired callback: a public parameterless method of a target behaviour.
[Serializable]
public class EventDelegate
{
    public MonoBehaviour target;
    public string methodName;
    public EventDelegate(MonoBehaviour target, string methodName) { this.target = target; this.methodName = methodName; }

    public static void Execute(List<EventDelegate> list)
    {
        foreach (EventDelegate d in list.ToArray())
            if (d.target) d.target.GetType().GetMethod(d.methodName, Type.EmptyTypes).Invoke(d.target, null);
    }
}

public abstract class UIRect : MonoBehaviour
{
    [Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;
    }

    public AnchorPoint leftAnchor = new AnchorPoint(), rightAnchor = new AnchorPoint { relative = 1 },
        bottomAnchor = new AnchorPoint(), topAnchor = new AnchorPoint { relative = 1 };
    public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
    public Color color = Color.white;
    public int depth, width = 100, height = 100;
    public override float alpha { get => color.a; set => color.a = value; }
    public void SetDimensions(int w, int h) { width = w; height = h; }

    // anchors, every frame: a side is its target widget's side (relative from its left/bottom to its right/top),
    // or a plain target's place, plus absolute; the widget takes its place and size from its sides
    void LateUpdate()
    {
        if (!leftAnchor.target && !rightAnchor.target && !bottomAnchor.target && !topAnchor.target) return;
        Vector3 p = transform.position;
        float l = Side(leftAnchor, p.x - width / 2f, true), r = Side(rightAnchor, p.x + width / 2f, true);
        float b = Side(bottomAnchor, p.y - height / 2f, false), t = Side(topAnchor, p.y + height / 2f, false);
        transform.position = new Vector3((l + r) / 2, (b + t) / 2, p.z);
        width = (int)Math.Round(r - l);
        height = (int)Math.Round(t - b);
    }

    static float Side(AnchorPoint a, float own, bool x)
    {
        if (!a.target) return own;
        Vector3 c = a.target.position;
        UIWidget w = a.target.GetComponent<UIWidget>();
        float size = w == null ? 0 : x ? w.width : w.height;
        return (x ? c.x : c.y) + size * (a.relative - 0.5f) + a.absolute;
    }
}

public abstract class UIBasicSprite : UIWidget
{
    public enum Type { Simple, Sliced }
    public Type type;
}

public class UISprite : UIBasicSprite
{
    public UIAtlas atlas;
    public string spriteName;
}

public class UITexture : UIBasicSprite
{
    public Texture mainTexture;
}

public class UILabel : UIWidget
{
    public string text;
}

public class UIPanel : UIRect
{
    public override float alpha { get; set; } = 1f;
}

public class UIRoot : MonoBehaviour
{
    public int activeHeight = 720;
}

public class UIAtlas : MonoBehaviour { }
public class UIPlaySound : MonoBehaviour { }

public class UIScrollView : MonoBehaviour
{
    public void ResetPosition() { }
}

public class UIProgressBar : MonoBehaviour
{
    public float value;
}

public class UIScrollBar : UIProgressBar { }

// A disabled button keeps its collider off, so touches miss it.
public class UIButton : MonoBehaviour
{
    public bool isEnabled
    {
        get { Collider c = collider; return enabled && (c == null || c.enabled); }
        set { Collider c = collider; if (c != null) c.enabled = value; else enabled = value; }
    }
}

// Remote-key navigation: the arrow keys (OnKey from UICamera) move the focus to a neighbour.
public class UIButtonKeys : MonoBehaviour
{
    public UIButtonKeys selectOnUp, selectOnDown, selectOnLeft, selectOnRight;

    void OnKey(KeyCode key)
    {
        UIButtonKeys next = key == KeyCode.UpArrow ? selectOnUp : key == KeyCode.DownArrow ? selectOnDown
            : key == KeyCode.LeftArrow ? selectOnLeft : key == KeyCode.RightArrow ? selectOnRight : null;
        if (enabled && next && next.gameObject.activeInHierarchy) UICamera.selectedObject = next.gameObject;
    }
}

// A click flips the value (a toggle of a group only turns on, and turns the others of its group off).
public class UIToggle : MonoBehaviour
{
    public static UIToggle current;
    static readonly List<UIToggle> active = new List<UIToggle>();
    public int group;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    [SerializeField] bool state;

    public bool value
    {
        get => state;
        set
        {
            if (state == value) return;
            state = value;
            if (value && group != 0)
                foreach (UIToggle t in active.ToArray())
                    if (t != this && t.group == group) t.value = false;
            UIToggle before = current;
            current = this;
            try { EventDelegate.Execute(onChange); } finally { current = before; }
        }
    }

    void OnEnable() => active.Add(this);
    void OnDisable() => active.Remove(this);
    void OnClick() { if (enabled && !(group != 0 && state)) value = !state; }
}

public class UICamera : MonoBehaviour
{
    static GameObject selected;
    static readonly KeyCode[] arrows = { KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.RightArrow };

    public static GameObject selectedObject
    {
        get => selected;
        set
        {
            if (selected == value) return;
            GameObject old = selected;
            selected = value;
            Notify(old, "OnSelect", false);
            Notify(value, "OnSelect", true);
        }
    }

    static void Notify(GameObject go, string message, object arg)
    {
        if (go && go.activeInHierarchy) go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
    }

    // A touch or mouse click on go: it takes the focus and gets OnClick (unless its collider or button is off).
    public static void Click(GameObject go)
    {
        Collider c = go.GetComponent<Collider>();
        UIButton b = go.GetComponent<UIButton>();
        if ((c != null && !c.enabled) || (b != null && !b.isEnabled)) { Debug.Log("click missed: " + go.name + " is disabled"); return; }
        selectedObject = go;
        Notify(go, "OnClick", null);
    }

    // Return presses the selected object on its key-down and clicks it on the release, a frame later.
    GameObject pressed;

    void Update()
    {
        if (FindObjectOfType<UICamera>() != this) return;
        if (pressed != null && !Input.GetKeyDown(KeyCode.Return)) { Notify(pressed, "OnClick", null); pressed = null; }
        if (Input.GetKeyDown(KeyCode.Return)) pressed = selected;
        foreach (KeyCode k in arrows)
            if (Input.GetKeyDown(k)) Notify(selected, "OnKey", k);
    }
}

public static class NGUITools
{
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab);
        Transform t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        return go;
    }
}

// Tweens: Play/PlayForward/PlayReverse run the value toward to/from over duration, then the tween
// disables itself and calls onFinished.
public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    float factor;
    int direction = 1;

    public void Play() => Play(true);
    public void PlayForward() => Play(true);
    public void PlayReverse() => Play(false);
    void Play(bool forward) { direction = forward ? 1 : -1; enabled = true; }

    public void ResetToBeginning()
    {
        factor = direction > 0 ? 0 : 1;
        Sample(factor);
    }

    void Update()
    {
        factor += direction * (duration > 0 ? Time.deltaTime / duration : 1f);
        bool done = factor >= 1 || factor <= 0;
        factor = Mathf.Clamp01(factor);
        Sample(factor);
        if (!done) return;
        enabled = false;
        EventDelegate.Execute(onFinished);
    }

    protected abstract void Sample(float f);
}

public class TweenAlpha : UITweener
{
    public float from = 1, to = 1;
    protected override void Sample(float f)
    {
        UIRect r = GetComponent<UIRect>();
        if (r != null) r.alpha = Mathf.Lerp(from, to, f);
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from, to;
    protected override void Sample(float f) => transform.localPosition = Vector3.Lerp(from, to, f);
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one, to = Vector3.one;
    protected override void Sample(float f) => transform.localScale = Vector3.Lerp(from, to, f);
}
