// Fades a part of the task-complete pop-up in (Retain) or out (Dismiss) over the given times.
using System.Collections;
using UnityEngine;

public class DismissCtrl : MonoBehaviour {
    public float retainTime = 0.5f;
    public float dismissTime = 0.5f;

    public void Retain()
    {
        StartCoroutine(Fade(0f, 1f, retainTime));
    }

    public void Dismiss()
    {
        StartCoroutine(Fade(1f, 0f, dismissTime));
    }

    IEnumerator Fade(float from, float to, float duration)
    {
        UIWidget w = GetComponent<UIWidget>();
        // Without a UIWidget there is nothing to fade.
        if (!w)
            yield break;
        float startTime = Time.time;
        // A zero duration skips the loop, so there is no division by zero and alpha jumps straight
        // to the end value.
        while (Time.time < startTime + duration)
        {
            w.alpha = Mathf.Lerp(from, to, (Time.time - startTime) / duration);
            yield return null;
        }
        w.alpha = to;
    }
}
