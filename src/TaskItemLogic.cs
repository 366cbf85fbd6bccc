/*
 * Shows a task's name, description, reward and progress in child labels. SetTaskData only stores
 * the task and marks it dirty, and the next Update copies the values. Data set before Start is
 * therefore shown once the labels have been found.
 */
using UnityEngine;

public class TaskItemLogic : MonoBehaviour {
    private TaskData data;

    private UILabel nameLabel;
    private UILabel desc;
    private UILabel progress;
    private UILabel reward;

    private bool dirty = false;

    // Use this for initialization
    void Start () {
        nameLabel = transform.FindChild("Label - Title").GetComponent<UILabel>();
        desc = transform.FindChild("Label - Desc").GetComponent<UILabel>();
        progress = transform.FindChild("Label - Progress").GetComponent<UILabel>();
        reward = transform.FindChild("Icon/Label").GetComponent<UILabel>();
    }
    
    // Update is called once per frame
    void Update () {
        // Labels are written once per SetTaskData call, not every frame.
        if (dirty) {
            nameLabel.text = data.name;
            desc.text = data.desc;
            reward.text = data.reward.desc;
            progress.text = Strings.getStringByInt(data.curComplete) + 
                " / " + Strings.getStringByInt(data.maxComplete);
            dirty = false;
        }
    }

    public void SetTaskData(TaskData d)
    {
        data = d;
        dirty = true;
    }
}
