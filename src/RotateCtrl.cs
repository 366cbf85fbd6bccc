/*
 * Spins the object about its local Z axis by omega degrees per second.
 */
using UnityEngine;


public class RotateCtrl : MonoBehaviour {
	public float omega;
	
	void Start() {
		
	}
	
	void Update() {
		transform.Rotate(new Vector3(0, 0, omega * Time.deltaTime));
	}
}
