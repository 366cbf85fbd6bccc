/*
 * Plays a one-shot local rotation: Run records the current rotation and start time, and each
 * Update multiplies that base by Rot scaled by the curve at elapsed time divided by duration.
 */
using UnityEngine;

public class ExtremeTweenRotation : MonoBehaviour {

    public Vector3 Rot;
    public float duration;

    public AnimationCurve curve;

    private float startTime;
    private bool running;

    private Quaternion initRot;

	void Start () {

    }

    void Update()
    {
        if(running)
        {
            if(Time.time > startTime + duration)
            {
                Debug.Log("stop rotating!!");
                running = false;
            }

            // The frame that ends the run still applies this, with a fraction just past 1.
            transform.localRotation = initRot * Quaternion.Euler(Rot * curve.Evaluate((Time.time - startTime) / duration));
        }
    }

    public void Run()
    {
        Utilities.playSoundEffect("goalOpen");
        Debug.Log("call start rotate");
        startTime = Time.time;
        running = true;
        initRot = transform.localRotation;
    }
}
