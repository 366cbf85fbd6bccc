using UnityEngine;
using UnityEngine.SceneManagement;


public class ButtonActionCtrl : MonoBehaviour{

    private  static ButtonActionCtrl ins_;

    /// <summary>
    /// Returns the latest instance to run Awake; null before any has awoken.
    /// </summary>
    public static ButtonActionCtrl Instance()
    {
        return ins_;
    }

    void Awake()
    {
        ins_ = this;
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

	}
}
