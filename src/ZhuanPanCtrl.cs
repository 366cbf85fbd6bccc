using UnityEngine;

public class ZhuanPanCtrl : MonoBehaviour 
{
    public Vector3 omega;

	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
        // Right-multiplying applies omega, in degrees per second, about local axes.
        transform.localRotation = transform.localRotation * Quaternion.Euler(omega * Time.deltaTime);
	}
}
