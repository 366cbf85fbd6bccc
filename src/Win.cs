/*
 * Empty MonoBehaviour whose Start and Update do nothing.
 */
using UnityEngine;

public class Win : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {

	}
}
