using UnityEngine;

public class startGame : MonoBehaviour {

    public GameObject go; //that obj should be invisible by default

    void Awake() {
    }

	// Use this for initialization
	void Start () {
    }
	
	// Update is called once per frame
	void Update () {
	}

    /// <summary>
    /// Shows the optional effect, starts the game, then hides this button's own object so it cannot
    /// be clicked again.
    /// </summary>
    void OnClick () {
        if (go != null) {
            Debug.Log("found effect");
            go.SetActive(true);
        } else {
            Debug.Log("not found");
        }

		Debug.Log("Start Game");

		GameController gc = Singleton.getInstance ("GameController") as GameController;
		gc.startGame ();

        this.gameObject.SetActive(false);
	}
}
