using UnityEngine;

public class chiPlaneLogic : MonoBehaviour {

	public GameObject thrownTile;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
