/*
 * Keeps one persistent object that authenticates the local Social user and reports the outcome
 * through a "user_authorized" message carrying the id and user name.
 */
using UnityEngine;

public class GameCenterManager : MonoBehaviour {
	private static GameCenterManager _instance;
	
	public static GameCenterManager Instance() {
		return _instance;
    }
	
	void Awake() {
        DontDestroyOnLoad(this);
        // Each Awake replaces the static reference, so Instance returns the most recent one.
        _instance = this;
		useGUILayout = false;
	}
	
	public void Authenticate() {
		Social.localUser.Authenticate(HandleAuthenticated);
	}
	
	void HandleAuthenticated(bool success) {
        Debug.Log("*** Game center HandleAuthenticated: success = " + success);

        // On failure the same message goes out with two empty strings.
        if(success)
        {
            Debug.Log("Player Id :" + Social.localUser.id + ": " + Social.localUser.userName);
			Messenger.Broadcast<string, string>("user_authorized", Social.localUser.id, Social.localUser.userName);
            Debug.Log("LocalUser :" + Social.localUser.ToString());
        }
        else
            Messenger.Broadcast<string, string>("user_authorized", string.Empty, string.Empty);
    }
}
