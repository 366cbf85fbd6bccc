/*
 * Shows a progress notice for a task, fades it along an animation curve, and then broadcasts
 * task_partly_complete_show_dismiss with its own game object. MoveUp shifts it upward by its own
 * height plus a margin.
 */
using UnityEngine;
using System.Collections;

public class TaskPartlyCompletedNotifyLogic : MonoBehaviour {
    private UIWidget selfWidget;
    private TaskData task;
    private UILabel nameLabel;
    private UILabel descLabel;
    private UILabel progressLabel;
    private UISprite bgSprite;

    public AnimationCurve fadeCurve;
    public float duration;

    public int depthOffset;
    public float margin;

    public void MoveUp()
    {
        // Shifts up by one widget height plus margin; a height of 60 and a margin of 10 move it 70
        // units.
        transform.localPosition += new Vector3(0, margin + selfWidget.height, 0);
    }

    public void SetTaskData(TaskData t)
    {
        task = t;
        nameLabel.text = task.name;
        descLabel.text = task.desc;
        progressLabel.text = Strings.getStringByInt(task.curComplete) + "/" +
            Strings.getStringByInt(task.maxComplete);
    }

    private IEnumerator FadeOut()
    {
        float startTime = Time.time;
        while (Time.time < startTime + duration) {
            // Alpha comes from fadeCurve at normalised time 0 to 1 over duration; the last value
            // set is the one from the final frame before duration runs out.
            selfWidget.alpha = fadeCurve.Evaluate((Time.time - startTime) / duration);
            yield return new WaitForEndOfFrame();
        }

        // Passes this game object, so the listener knows which notice finished.
        Messenger.Broadcast("task_partly_complete_show_dismiss", this.gameObject);
    }

    public void StartFadeOut()
    {
        StartCoroutine(FadeOut());
    }

    // Use this for initialization
    void Awake()
    {
        selfWidget = GetComponent<UIWidget>();

        nameLabel = transform.FindChild("Label - Name").GetComponent<UILabel>();
        // The labels draw one depth above the background sprite, both shifted by depthOffset, so
        // the text stays over it.
        nameLabel.depth = depthOffset + 1;
        descLabel = transform.FindChild("Label - Desc").GetComponent<UILabel>();
        descLabel.depth = depthOffset + 1;
        progressLabel = transform.FindChild("Label - Progress").GetComponent<UILabel>();
        progressLabel.depth = depthOffset + 1;

        bgSprite = transform.FindChild("BGSprite").GetComponent<UISprite>();
        bgSprite.depth = depthOffset;
    }

    void Update () {}
}
