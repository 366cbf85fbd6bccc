using UnityEngine;

public class TaskCompleteDismissCollider : MonoBehaviour {
	// Use this for initialization
	void Start () {}
	
	// Update is called once per frame
	void Update () {}

    /// <summary>
    /// Click only broadcasts; listeners registered under this exact event name handle it.
    /// </summary>
    void OnClick()
    {
        Messenger.Broadcast("task_complete_show_dismiss");
    }
}
