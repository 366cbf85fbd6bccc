/*
 * Moves the scene camera along one of three Bezier paths when a "move_camera_1" message arrives,
 * and remembers which view it last moved to. moveCamera hands each CameraState to a helper that
 * sets a path's play mode and plays it, then records the new state. beginGame reads that recorded
 * state to choose which path to reverse, so the state must be stored after every move. Entering
 * the hands view from the UI view fades the table material from grey up to white over the path's
 * duration, then starts the game and switches the music; entering the UI view fades it back down.
 */
using UnityEngine;
using System.Collections;

public class CameraController : MonoBehaviour {
    
	public GameObject cameraPath = null;
	public GameObject cameraWinPath = null;
	public GameObject cameraFailPath = null;
	public GameObject mainCamera;
	/// <summary>
	/// Holds the enum's zero value until the first move; beginGame branches on it, so it must be
	/// updated after every move.
	/// </summary>
	CameraState curCameraState;
	[SerializeField]
	GameObject table;

	int blurMaxCount = 10;
	int COUNT = 20;

    void Awake() {
        Messenger.AddListener<CameraState>("move_camera_1", moveCamera);
    }

    void moveCamera(CameraState cs) {
		switch(cs){
			case(CameraState.WatchHands):
				beginGame();
				curCameraState = CameraState.WatchHands;
				break;
			case(CameraState.WatchUI):
				moveAway();
				curCameraState = CameraState.WatchUI;
				break;
			case(CameraState.WatchMyWin):
				moveWin();
				curCameraState = CameraState.WatchMyWin;
				break;
			case(CameraState.WatchOtherWin):
				moveLose();
				curCameraState = CameraState.WatchOtherWin;
				break;
			case(CameraState.WatchReconn):
				// A reconnect replays the main path forward but is recorded as WatchHands, so a
				// later WatchHands message makes beginGame do nothing.
				reconnGame();
				curCameraState = CameraState.WatchHands;
				break;
			default:
				break;
		}
	}
	void reconnGame(){
		CameraPathBezierAnimator cameraPathBA = cameraPath.GetComponent<CameraPathBezierAnimator>();
		cameraPathBA.mode = CameraPathBezierAnimator.modes.once;
		cameraPathBA.Play();
	}

	void beginGame(){
		// Returning from a win or loss view replays that same path in reverse, without fading the
		// table or starting the game.
		if(curCameraState == CameraState.WatchMyWin){
			CameraPathBezierAnimator cameraPathBA = cameraWinPath.GetComponent<CameraPathBezierAnimator>();
			cameraPathBA.mode = CameraPathBezierAnimator.modes.reverse;
			cameraPathBA.Play();
		}else if(curCameraState == CameraState.WatchOtherWin){
			CameraPathBezierAnimator cameraPathBA = cameraFailPath.GetComponent<CameraPathBezierAnimator>();
			cameraPathBA.mode = CameraPathBezierAnimator.modes.reverse;
			cameraPathBA.Play();
		}else if(curCameraState != CameraState.WatchHands){
			CameraPathBezierAnimator cameraPathBA = cameraPath.GetComponent<CameraPathBezierAnimator>();
			cameraPathBA.mode = CameraPathBezierAnimator.modes.once;
			cameraPathBA.Play();
			float pathTime = cameraPathBA.pathTime;
			StartCoroutine(waitStart(pathTime));
			// Uses 30 steps of pathTime/30 seconds each; with pathTime 3, brightness rises by
			// about 0.0167 every 0.1 s, from 0.5 to 1.0.
			StartCoroutine(changeColorByTimes(0.5f,1.0f,pathTime,30));
		}
	}

	IEnumerator waitStart(float pathTime){
		// Waits until the camera path has finished before starting play.
		yield return new WaitForSeconds(pathTime);
		GameController gc = Singleton.getInstance ("GameController") as GameController;
        // gc.startGame returns at once when online, so online only the UI changes here, and
        // offline the game is started.
        if (!gc.m_isOffLine) {
            Messenger.Broadcast("change_global_ui_1", GlobalUIState.GameUI);
        }
		gc.startGame ();
		mainCamera.GetComponent<AudioSource>().clip = 
			SoundManager.sharedInstance.getAudioClip("BGM_002");
		mainCamera.GetComponent<AudioSource>().Play();
	}


    /// <summary>
    /// Switches to the lobby UI at once rather than after pathTime; the single yield only makes
    /// this a coroutine.
    /// </summary>
    IEnumerator moveBack(float pathTime) {
        Messenger.Broadcast("change_global_ui_1", GlobalUIState.LobbyUI);
		yield return null;
	}


	void moveAway(){
        Debug.Log("Yo");
		CameraPathBezierAnimator cameraPathBA = cameraPath.GetComponent<CameraPathBezierAnimator>();
		cameraPathBA.mode = CameraPathBezierAnimator.modes.reverse;
		cameraPathBA.Play();
		float pathTime = cameraPathBA.pathTime;
		StartCoroutine(moveBack(pathTime));
		// Dims the table from 1.0 to 0.5 while the main path plays backward, mirroring the fade in
		// beginGame.
		StartCoroutine(changeColorByTimes(1.0f,0.5f,pathTime,30));
		mainCamera.GetComponent<AudioSource>().clip = 
			SoundManager.sharedInstance.getAudioClip("BGM_001");
		mainCamera.GetComponent<AudioSource>().Play();
	}

	IEnumerator changeColorByTimes(float from,float to,float pathTime,int times){
		// For example, from 1.0 to 0.5 in 30 steps gives a step of about -0.0167; with times 0 the
		// loop never runs, so the step is never applied.
		float delatValue = (to - from) / times;
		float curValue = from;
		for(int i = 0 ; i < times; i ++){
			// The wait comes before each change, so the final value is reached at pathTime and the
			// first change comes one step late.
			yield return new WaitForSeconds(pathTime / times);
			curValue += delatValue;
			// Setting the same value on red, green and blue keeps the tint a neutral grey.
			table.renderer.material.color = new Color(curValue,curValue,curValue);
		}
	}

	void moveWin(){
		// The win and lose paths play forward once here; beginGame later plays them in reverse.
		CameraPathBezierAnimator cameraPathBA = cameraWinPath.GetComponent<CameraPathBezierAnimator>();
		cameraPathBA.mode = CameraPathBezierAnimator.modes.once;
		cameraPathBA.Play();
	}

	void moveLose(){
		CameraPathBezierAnimator cameraPathBA = cameraFailPath.GetComponent<CameraPathBezierAnimator>();
		cameraPathBA.mode = CameraPathBezierAnimator.modes.once;
		cameraPathBA.Play();
	}
}
