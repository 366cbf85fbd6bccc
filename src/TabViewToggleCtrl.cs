using UnityEngine;

public class TabViewToggleCtrl : MonoBehaviour {
    public ToggleIndicator indicator;

	// Use this for initialization
	void Start () {}
	
	// Update is called once per frame
	void Update () {}

    public void onChange()
    {
        Debug.Log("onChange! " + base.name + UIToggle.current.value);
        // Only a toggle turning on moves the indicator; turning off leaves it.
        if (UIToggle.current.value) {
            indicator.target = this.transform;
        }
    }


}
