/*
 * Runs the settings dialog's audio toggle. Start gathers every UIPlaySound under the parent,
 * inactive ones included, and the AudioListener of each camera. OnAudioSettingChanged reads
 * UIToggle.current. When the toggle is on, it disables the UI sounds and sets the global listener
 * volume to 0; when it is off, it re-enables them and sets the volume back to 1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SettingDlgLogic : MonoBehaviour {
	void Start() {
		uiSounds = transform.parent.GetComponentsInChildren<UIPlaySound>(true);
		cameraAudioListeners = new List<AudioListener>();
		foreach (var camera in Camera.allCameras) {
			AudioListener al = camera.GetComponent<AudioListener>();
			if (al != null) {
				cameraAudioListeners.Add(al);
			}
		}
    }

	void Update() {

	}

	public void OnAudioSettingChanged() {
		if(uiSounds != null)
		{
			foreach(var us in uiSounds)
			{
				us.enabled = !UIToggle.current.value;
			}
		}

		if (UIToggle.current.value)
			AudioListener.volume = 0.0f;
		else
			AudioListener.volume = 1.0f;
	}

	void OnEnable() {
		StartCoroutine(DelayUpdateClickableObject(Global.getDlgTouchBtn(transform)));
	}
	
	/// <summary>
	/// Appends the audio control to the dialog's touch buttons. It then broadcasts the list with
	/// that control, now last, as the default focus.
	/// </summary>
	IEnumerator DelayUpdateClickableObject(ArrayList res){
		yield return new WaitForEndOfFrame();
		GameObject check = transform.FindChild("Control - Audio").gameObject;
		if(check){
			res.Add(check);
		}
		Messenger.Broadcast ("update_clickable_objects", res,res[res.Count-1] as GameObject);
	}
    UIPlaySound[] uiSounds = null;
	List<AudioListener> cameraAudioListeners;
}
