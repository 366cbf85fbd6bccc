/*
 * Shows one completed-task item. SetTaskData marks it dirty and unclaimed, Update copies the task
 * text into the labels on the next frame, and Claim adds the reward amount to the player's chips
 * once per task. Retain and Dismiss are coroutines that sequence the icon and card animations and
 * disable the collider meanwhile. The item deactivates itself five seconds after it was enabled.
 */
using UnityEngine;
using System.Collections;

public class TaskCompleteItemLogic : MonoBehaviour {
    private TaskData data;
    private UILabel nameLabel;
    private UILabel desc;
    private UILabel progress;
    private UILabel reward;
    private ExtremeTweenRotation iconRotate;
    private DismissCtrl cardDismissCtrl;
    private DismissCtrl iconDismissCtrl;
    private GameObject colliderObject;
    /// <summary>
    /// Starts true, so Claim does nothing until SetTaskData supplies a task.
    /// </summary>
    private bool claimed = true;
    private bool dirty;
    private float lastActiveTime;

    void Awake() {
        colliderObject = transform.FindChild("Collider").gameObject;
        nameLabel = transform.FindChild("Card/Label - Title").GetComponent<UILabel>();
        desc = transform.FindChild("Card/Label - Desc").GetComponent<UILabel>();
        progress = transform.FindChild("Card/Label - Progress").GetComponent<UILabel>();
        reward = transform.FindChild("Icon/Label").GetComponent<UILabel>();
        iconRotate = transform.FindChild("Icon").GetComponent<ExtremeTweenRotation>();
        cardDismissCtrl = transform.FindChild("Card").GetComponent<DismissCtrl>();
        iconDismissCtrl = transform.FindChild("Icon").GetComponent<DismissCtrl>();
    }

    void Update()
    {
        if (dirty) {
            nameLabel.text = data.name;
            desc.text = data.desc;
            reward.text = data.reward.desc;
            dirty = false;
        }

        // lastActiveTime is set in OnEnable, so each showing lasts about five seconds.
        if (Time.time > lastActiveTime + 5) {
            transform.gameObject.SetActive(false);
        }
    }

    void OnEnable()
    {
        lastActiveTime = Time.time;
        Utilities.playSoundEffect("goalcomplete");
    }

    public void Claim()
    {
        // Stops the reward from being added twice, or before any task has been set.
        if (claimed || null == data)
            return;
        
        claimed = true;
        MiscData.Instance().Chips += data.reward.amount;
        Messenger.Broadcast("update_my_money");
    }

    public IEnumerator Retain()
    {
        cardDismissCtrl.gameObject.SetActive(false);
        colliderObject.SetActive(false);
        iconDismissCtrl.Retain();
        iconRotate.Run();
        // Waits for the longer of the icon's retain time and rotation duration before the card
        // appears; 0.5 and 0.8 give 0.8 s.
        yield return new WaitForSeconds(iconDismissCtrl.retainTime > iconRotate.duration ?
            iconDismissCtrl.retainTime : iconRotate.duration);
        cardDismissCtrl.gameObject.SetActive(true);
        cardDismissCtrl.Retain();
        yield return new WaitForSeconds(cardDismissCtrl.retainTime);
        // The collider comes back only after both stages, so clicks cannot cut into the sequence.
        colliderObject.SetActive(true);
    }

    public IEnumerator Dismiss()
    {
        colliderObject.SetActive(false);
        iconDismissCtrl.Dismiss();
        cardDismissCtrl.Dismiss();
        // Waits for whichever dismiss animation is longer, so a caller yielding on this coroutine
        // resumes after both have finished.
        float max = iconDismissCtrl.dismissTime > cardDismissCtrl.dismissTime ?
            iconDismissCtrl.dismissTime : cardDismissCtrl.dismissTime;
        yield return new WaitForSeconds(max);
    }

    public void SetTaskData(TaskData d)
    {
        data = d;
        claimed = false;
        dirty = true;
    }
}
