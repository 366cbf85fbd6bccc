/*
 * Scrolls two stacked sprites downward by preSpeed every FixedUpdate. After totalUpdateCount steps
 * it moves each sprite to the other's original position and swaps the references, so the loop
 * repeats with sprite1 always starting at sp1OrgPosition. "scroll_enemy_head" starts the loop.
 * "stop_scroll_enemy_head_2" switches it to Stopped, which finishes the current cycle, goes idle,
 * broadcasts a camera move if one was requested, and then broadcasts "show_vs_icon".
 */
using UnityEngine;

public class scrollerHead : MonoBehaviour
{
	private enum RunState
	{
		Invilid = 0,
		Stopped = 1,
		Running = 2,
	};
	
	public GameObject sprite1;
	public GameObject sprite2;
	Texture2D resultTex = null;
	
	
	
	private float prePicTime = 0.5f;
	
	public float pictureHeight = 256.0f;
	public float preSpeed = 5.0f;
	
	private Vector3 sp1OrgPosition;
	private Vector3 sp2OrgPosition;
	private int totalUpdateCount = 0; //固定
	private int curUpdateCount = 0;
	
	
	private bool m_moveInCamera = false;
	private RunState curState = RunState.Invilid;

	void Awake()
	{
		Messenger.AddListener("scroll_enemy_head", startScroller);
		Messenger.AddListener<Texture2D, bool>("stop_scroll_enemy_head_2", stopScroller);
	}
	
	void Start () {
		sp1OrgPosition = sprite1.transform.localPosition;
		sp2OrgPosition = sprite2.transform.localPosition;
		// The int cast truncates: 256 / 5 = 51.2 becomes 51. The step that reaches 51 snaps
		// instead of moving, so 50 moves of 5 units come before each snap.
		totalUpdateCount = (int)(pictureHeight / preSpeed);
		curUpdateCount = 0;
	}
	
	void startScroller()
	{
		curState = RunState.Running;
	}

	void findOut()
	{
	}

	void stopScroller(Texture2D tex, bool moveCamera)
	{
		Debug.LogWarning("Recv Stop Msg");
		curState = RunState.Stopped;
		m_moveInCamera = moveCamera;
		// Stored when the stop message arrives, but FixedUpdate does not read it.
		resultTex = tex;
	}
	
	void FixedUpdate () {

		if (curState == RunState.Invilid)
		{
			return;
		}
		else if (curState == RunState.Running)
		{
			++curUpdateCount;
			if (curUpdateCount == totalUpdateCount)
			{
				sprite1.transform.localPosition = sp2OrgPosition;
				sprite2.transform.localPosition = sp1OrgPosition;
				GameObject obj = sprite1;
				sprite1 = sprite2;
				sprite2 = obj;
				curUpdateCount = 0;
			}
			else
			{
				sprite1.transform.localPosition = sprite1.transform.localPosition - Vector3.up * preSpeed;
				sprite2.transform.localPosition = sprite2.transform.localPosition - Vector3.up * preSpeed;
				
			}
		}
		else if (curState == RunState.Stopped)
		{
			// A stop still scrolls to the end of the cycle so the sprites finish aligned. If the
			// stop arrives while idle, a full cycle runs before the broadcasts.
			++curUpdateCount;
			if (curUpdateCount == totalUpdateCount)
			{
				sprite1.transform.localPosition = sp2OrgPosition;
				sprite2.transform.localPosition = sp1OrgPosition;
				GameObject obj = sprite1;
				sprite1 = sprite2;
				sprite2 = obj;
				curUpdateCount = 0;
				// Back to idle with the counter at zero, so a later start message begins a clean
				// cycle.
				curState = RunState.Invilid;
				
				
				if (m_moveInCamera == true)
				{
					Messenger.Broadcast("move_camera_1", CameraState.WatchHands);
				}
				
				Messenger.Broadcast("show_vs_icon");
			}
			else
			{
				sprite1.transform.localPosition = sprite1.transform.localPosition - Vector3.up * preSpeed;
				sprite2.transform.localPosition = sprite2.transform.localPosition - Vector3.up * preSpeed;
			}
		}
	}

}
