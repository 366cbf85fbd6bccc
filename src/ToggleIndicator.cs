using UnityEngine;

public class ToggleIndicator : MonoBehaviour {
    public Transform target;
    public Vector3 targetPosOffset;
    public float moveTime;

    private Vector3 velocity;

    // Use this for initialization
    void Start () {}
    
    // Update is called once per frame
    void Update () {
        // Eases toward the target plus offset. moveTime is the smoothing time in seconds.
        transform.position = Vector3.SmoothDamp(transform.position, target.position + targetPosOffset, ref velocity, moveTime);
	}
}
