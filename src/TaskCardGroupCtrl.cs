/*
 * Runs the task-card popup. Prepare lays out and fills up to four numbered child cards around the
 * midpoint of cards 0 and 3. StartEffect then runs the rotation tween on cards for tasks newer
 * than the last stored check time and saves the current time as the new check. A key, a touch or
 * the timer sends hide_task_cards, which reaches Dismiss; Dismiss slides the group toward
 * dismissTargetPos and deactivates it. The Dismissed flag is shared by all these paths, so the
 * fade starts once per showing.
 */
using UnityEngine;
using System.Collections;

public class TaskCardGroupCtrl : MonoBehaviour {
    private bool inited = false;
    private Vector3 center;
    private Vector3 step;
    private GameObject title;

    public float waitBeforeEmerge;
    public float waitAfterEmerge;
    public float dismissTime;
    public Vector3 dismissTargetPos;

    /// <summary>
    /// False from StartEffect until Dismiss begins; input is ignored while it is true.
    /// </summary>
    public bool Dismissed { get; private set; }
    private static TaskCardGroupCtrl ins_;
    public Vector3 initPos;
    public static TaskCardGroupCtrl Instance()
    {
        return ins_;
    }

    void Awake()
    {
        ins_ = this;
        // Starts dismissed, so Update ignores input before the popup is first shown.
        Dismissed = true;
        Messenger.AddListener("hide_task_cards", Dismiss);
    }

    void Start()
    {
        initPos = this.transform.position;
    }

    void Update()
    {
        if (!Instance().Dismissed) {
            // Confirm, cancel and any other key close the cards. Arrow keys are matched first only
            // so that the catch-all anyKeyDown branch does not close on them.
            if (Input.GetKeyDown(KeyCode.Return) ||
                Input.GetKeyDown(KeyCode.JoystickButton0) ||
                Input.GetKeyDown(KeyCode.Joystick1Button0)) {
                Messenger.Broadcast("hide_task_cards");
            } else if (Input.GetKeyDown(KeyCode.UpArrow) ||
                Input.GetKeyDown(KeyCode.DownArrow) ||
                Input.GetKeyDown(KeyCode.RightArrow) ||
                Input.GetKeyDown(KeyCode.LeftArrow)) {
                // do nothing
            } else if (Input.GetKeyDown(KeyCode.Escape) ||
                Input.GetKeyDown(KeyCode.JoystickButton1)) {
                Messenger.Broadcast("hide_task_cards");
            } else if (Input.anyKeyDown) {
                Messenger.Broadcast("hide_task_cards");
            }
        }
    }

    void OnFingerDown(FingerDownEvent e)
    {
        if (!Dismissed)
            Messenger.Broadcast("hide_task_cards");
    }

    public void StartEffect()
    {
        // The coroutine yields on its first statement, so Dismissed is already false by the time
        // the coroutine reads it.
        StartCoroutine(Effect());
        Dismissed = false;
    }

    private IEnumerator Effect()
    {
        yield return new WaitForSeconds(waitBeforeEmerge);

        // Card i is the child named by its index, matching the layout done in Prepare.
        int n = MiscData.Instance().dataStore.taskDataList.Count;
        
        for (int i = 0; i < n; ++i) {
            ExtremeTweenRotation target = transform.FindChild(i.ToString()).GetComponent<ExtremeTweenRotation>();
            TaskData td = MiscData.Instance().dataStore.taskDataList[i];
            // Only tasks stamped at or after the last stored check time are tweened; the default
            // of 0 makes every task count as new on the first run.
            if (td.timeStamp >= PlayerPrefs.GetInt("task_last_checked_time", 0))
                target.Run();
        }

        // Saved after the loop, so every card in this showing is compared against the same earlier
        // time.
        PlayerPrefs.SetInt("task_last_checked_time", DateTimeHelper.getUnixTimeStamp());

        yield return new WaitForSeconds(waitAfterEmerge);

        // Closes on its own after waitAfterEmerge unless input has already dismissed the cards.
        if (!Dismissed)
            Messenger.Broadcast("hide_task_cards");
    }

    private IEnumerator Fadeout()
    {
        float startTime = Time.time;
        Vector3 startPos = transform.localPosition;
        // Moves by a growing fraction of dismissTargetPos from the start position; halfway through
        // dismissTime it sits at startPos plus half the offset. The loop can end short of the full
        // offset, and the object is then deactivated.
        while (Time.time < startTime + dismissTime) {
            transform.localPosition = startPos + Vector3.Lerp(Vector3.zero, dismissTargetPos, (Time.time - startTime) / dismissTime);
            yield return new WaitForEndOfFrame();
        }

        this.gameObject.SetActive(false);
    }

    public void Dismiss()
    {
        // Repeated hide messages start only one fade.
        if (Dismissed)
            return;
        
        Dismissed = true;
        StartCoroutine(Fadeout());
    }

    public void Prepare()
    {
        // Card spacing is measured once, from where cards 0 and 3 sit before this method has moved
        // any of them.
        if (!inited) {
            Vector3 pos0 = transform.FindChild("0").position;
            Vector3 pos3 = transform.FindChild("3").position;
            title = transform.FindChild("Title").gameObject;
            center = (pos0 + pos3) / 2;
            step = (pos3 - pos0) / 3;

            inited = true;
        }
        title.SetActive(true);

        int n = MiscData.Instance().dataStore.taskDataList.Count;
        // Centres n cards on the midpoint; with n = 2, the first sits half a step before center
        // and the second half a step after.
        Vector3 pos = center - (float)(n - 1) / 2 * step;
        for (int i = 0; i < n; ++i)
        {
            Transform obj = transform.FindChild(i.ToString());
            obj.position = pos + step * i;
            TaskCardCtrl ctrl = obj.GetComponent<TaskCardCtrl>();
            obj.gameObject.SetActive(true);
            TaskData td = MiscData.Instance().dataStore.taskDataList[i];
            ctrl.SetData(td);
            // Cards for tasks older than the last check are rotated -180 degrees about X here,
            // while StartEffect tweens only the newer ones.
            if (td.timeStamp < PlayerPrefs.GetInt("task_last_checked_time", 0))
                obj.localRotation *= Quaternion.Euler(new Vector3(-180, 0, 0));
        }

        // Cards beyond the task count, among the four named 0 to 3, are hidden.
        for (int i = n; i < 4; ++i) {
            Transform obj = transform.FindChild(i.ToString());
            obj.gameObject.SetActive(false);
        }
    }
}
