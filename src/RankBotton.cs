using UnityEngine;

public class RankBotton : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Private and never called here, so only reachable by message name.
	/// </summary>
	void OnClick(){

	}
}
