/*
 * Tweens the object's local position, scale and Euler angles from wherever they are when Run is
 * called to the configured target values over duration seconds, shaping progress with curve.
 */
using UnityEngine;
using System.Collections;

public class MoveCtrl : MonoBehaviour
{
    ///持续时间
    public float duration;

    ///目标位置
    public Vector3 target;

    ///目标角度
    public Vector3 rot;

    ///目标缩放
    public Vector3 scale;

    ///时间变化曲线
    public AnimationCurve curve;

    bool running;

    Vector3 initPos;
    Vector3 initScale;
    Vector3 initRot;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Progress is elapsed time divided by duration, fed through curve; for example, duration 2
    /// with 0.5 s elapsed evaluates curve at 0.25. Vector3.Lerp clamps the curved value to 0..1.
    /// </summary>
    IEnumerator Action()
    {
        float startTime = Time.time;
        while (Time.time < startTime + duration)
        {
            float curvedTime = curve.Evaluate((Time.time - startTime) / duration);
            transform.localPosition = Vector3.Lerp(initPos, target, curvedTime);
            transform.localScale = Vector3.Lerp(initScale, scale, curvedTime);
            transform.localEulerAngles = Vector3.Lerp(initRot, rot, curvedTime);
            yield return new WaitForEndOfFrame();
        }
        // Applies the curve's end value, since the loop exits before progress reaches 1.
        transform.localPosition = Vector3.Lerp(initPos, target, curve.Evaluate(1f));
        transform.localScale = Vector3.Lerp(initScale, scale, curve.Evaluate(1f));
        transform.localEulerAngles = Vector3.Lerp(initRot, rot, curve.Evaluate(1f));
    }

    public void Run()
    {
        // Start values are captured here, so the tween always begins from the current transform.
        initPos = transform.localPosition;
        initScale = transform.localScale;
        initRot = transform.localEulerAngles;
        StartCoroutine(Action());
    }
}
