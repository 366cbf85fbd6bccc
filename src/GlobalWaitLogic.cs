/*
 * Shows or hides a global wait overlay in reply to the "globalwait_set_active" message: showing
 * fades a black background in to maxAlpha and spins a circle at omega degrees per second, and
 * hiding fades it out and stops the spin.
 */
using UnityEngine;

public class GlobalWaitLogic : MonoBehaviour {
	
    private GameObject blackBG;
    private GameObject circle;
    private static GlobalWaitLogic ins_;

    public float omega;
    public float maxAlpha;

    private bool rot;
    private bool dismissed;

    public static GlobalWaitLogic Instance()
    {
        return ins_;
    }

    public bool IsWaiting
    {
        get
        {
            return !dismissed;
        }
    }

    void Awake()
    {
        ins_ = this;

        blackBG = transform.FindChild("GlobalWait").gameObject;
        circle = blackBG.transform.FindChild("Circle").gameObject;
        // The overlay starts out dismissed, so the first true message fades it in.
        dismissed = true;

        Messenger.AddListener<bool>("globalwait_set_active", onSet);
    }

    void onSet(bool active)
    {
        if (active)
        {
            Retain();
        }
        else
        {
            Dismiss();
        }
    }

    void Start () {
	
	}


    void Update()
    {
        if (rot)
        {
            circle.transform.Rotate(new Vector3(0, 0, omega) * Time.deltaTime);
        }
    }

    public void SetRotEnable(bool b)
    {
        rot = b;
    }

    private void Retain()
    {
        // Repeated true messages are ignored until a false one arrives, and the reverse in
        // Dismiss, so each fade runs once per change of state.
        if (!dismissed)
        {
            return;
        }
        TweenAlpha a = blackBG.GetComponent<TweenAlpha>();
        SetRotEnable(true);
        a.from = 0;
        a.to = maxAlpha;
        // Rewinding lets the same TweenAlpha replay with the new from and to values.
        a.ResetToBeginning();
        a.PlayForward();
        dismissed = false;
    }

    private void Dismiss()
    {
        if (dismissed)
        {
            return;
        }
        TweenAlpha a = blackBG.GetComponent<TweenAlpha>();
        SetRotEnable(false);
        a.from = maxAlpha;
        a.to = 0;
        a.ResetToBeginning();
        a.PlayForward();
        dismissed = true;
    }
}
