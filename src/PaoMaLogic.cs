/*
 * Runs a scrolling announcement banner fed by two message events. Incoming prompts go into a
 * static queue shared by every instance. Plain broadcasts join the end, while system messages are
 * inserted ahead of entries with a lower type value. Update checks the queue every half second
 * and, when nothing is showing, starts Move. Move takes the head entry, slides it up into view,
 * holds it, slides it out, and fades the banner once the queue is empty. The _Showing flag keeps
 * one Move running per instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PromptMessage
{
    public int type;
    public string message;
    /// <summary>
    /// Seconds the message stays up, including its slide-in and slide-out.
    /// </summary>
    public float delay = 5.0f;

}

public class PaoMaDengCtrl : MonoBehaviour
{
    /// <summary>
    /// 公告对象
    /// </summary>
    [SerializeField]
    GameObject _gonggaoObj;

    [SerializeField]
    UILabel contentLabel;

    /// <summary>
    /// 移动耗时
    /// </summary>
    [SerializeField]
    float moveTime;

    /// <summary>
    /// 垂直方向移动距离
    /// </summary>
    [SerializeField]
    float moveY;

    /// <summary>
    /// Static, so every banner instance reads and writes the same queue.
    /// </summary>
    static List<PromptMessage> _listMessage = new List<PromptMessage>();

    private float lastSwitchTime;

    public AnimationCurve switchCurve;

    bool _Showing;

    /// <summary>
    /// Label's resting position, captured in Awake and used as the end point of each slide-in.
    /// </summary>
    Vector3 _originPosition = new Vector3();
    /// <summary>
    /// -1 matches no type, so the first message always sets the label colour.
    /// </summary>
    int _lastType = -1;

    void Awake()
    {
        // show_prompt queues a type-1 message with the given delay; show_prompt_3 also carries a
        // type and an optional delay.
        Messenger.AddListener<string, float>("show_prompt", this.onShowPrompt);
        Messenger.AddListener<string, int, float>("show_prompt_3", this.onShowPrompt3);
        this._gonggaoObj.SetActive(false);
        this._originPosition = this.contentLabel.transform.localPosition;
    }

    void Start()
    {
        this.lastSwitchTime = 0;
    }

    void onShowPrompt(string message, float delay)
    {
        PromptMessage pm = new PromptMessage();
        if (null != pm)
        {
            pm.message = message;
            pm.type = 1;
            pm.delay = delay;

            lock (this)
            {
                // Fades the banner in when this is the first queued message.
                if (_listMessage.Count == 0)
                    this.easeOut(0.5f);

                PaoMaDengCtrl._listMessage.Add(pm);
            }
        }
    }

    /// <summary>
    /// Sets up a 1-to-0 alpha tween and deactivates the banner in the same call.
    /// </summary>
    void easeIn(float t)
    {
        TweenAlpha tw = this._gonggaoObj.GetComponent<TweenAlpha>();
        tw.from = 1;
        tw.to = 0;
        tw.duration = t;
        tw.ResetToBeginning();
        tw.PlayForward();
        this._gonggaoObj.gameObject.SetActive(false);
    }

    void easeOut(float t)
    {
        // Activated before tweening, because components on an inactive object do not update.
        this._gonggaoObj.gameObject.SetActive(true);

        TweenAlpha tw = this._gonggaoObj.GetComponent<TweenAlpha>();
        tw.from = 0;
        tw.to = 1;
        tw.duration = t;
        tw.ResetToBeginning();
        tw.PlayForward();
    }

    void onShowPrompt3(string message, int type, float delay = -1)
    {
        PromptMessage pm = new PromptMessage();
        if (null != pm)
        {
            if (_listMessage.Count == 0)
                this.easeOut(0.5f);

            pm.message = message;
            pm.type = type;
            // A negative delay selects a default: 5 seconds, 7 for SystemMessage, 15 for
            // SystemBroadCast.
            if (delay < 0)
            {
                pm.delay = 5;
                if (type == (int)PromptType.SystemMessage)
                {
                    pm.delay = 7;
                }
                else if (type == (int)PromptType.SystemBroadCast)
                {
                    pm.delay = 15;
                }
            }
            else
            {
                pm.delay = delay;
            }
            
            // Types other than these three are not queued.
            switch ((PromptType)type)
            {
                case PromptType.BroadCast:
                    lock (this)
                    {
                        PaoMaDengCtrl._listMessage.Add(pm);
                    }
                    break;

                case PromptType.SystemMessage:
                case PromptType.SystemBroadCast:
                    lock (this)
                    {
                        if (PaoMaDengCtrl._listMessage.Count == 0)
                        {
                            PaoMaDengCtrl._listMessage.Add(pm);
                        }
                        else
                        {
                            // Inserts before the first entry whose type value is lower, so higher
                            // types jump ahead and equal types keep arrival order. For example,
                            // with queued types 3, 1, 1, a type-2 message lands at index 1. If no
                            // entry is lower, it goes to the end.
                            bool inserted = false;
                            for (int i = 0; i < PaoMaDengCtrl._listMessage.Count; i++)
                            {
                                if (PaoMaDengCtrl._listMessage[i].type < type)
                                {
                                    PaoMaDengCtrl._listMessage.Insert(i, pm);
                                    inserted = true;
                                    break;
                                }
                            }

                            if (!inserted)
                            {
                                PaoMaDengCtrl._listMessage.Add(pm);
                            }
                        }
                    }
                    break;

                default:
                    break;
            }
        }
    }

    private IEnumerator Move()
    {
        // Fades in again whenever the banner is active and more messages are waiting.
        if (this._gonggaoObj.activeInHierarchy && PaoMaDengCtrl._listMessage.Count > 0)
            this.easeOut(1f);

        PromptMessage pm = null;

        lock (this)
        {
            if (PaoMaDengCtrl._listMessage.Count > 0)
            {
                pm = PaoMaDengCtrl._listMessage[0];
                PaoMaDengCtrl._listMessage.RemoveAt(0);
            }
        }

        if (pm != null)
        {
            // Waits for the end of the frame before changing the label text.
            yield return new WaitForEndOfFrame();
            this.contentLabel.text = pm.message;

            this.moveTime = pm.delay;

            // Colour changes only when the type differs from the previous message: white for
            // BroadCast, yellow for SystemMessage, red for SystemBroadCast, green otherwise.
            if (this._lastType != pm.type)
            {
                this._lastType = pm.type;
                if (pm.type == (int)PromptType.BroadCast)
                {
                    this.contentLabel.color = Color.white;

                }
                else if (pm.type == (int)PromptType.SystemMessage)
                {
                    this.contentLabel.color = Color.yellow;

                }
                else if (pm.type == (int)PromptType.SystemBroadCast)
                {
                    this.contentLabel.color = Color.red;

                }
                else
                {
                    this.contentLabel.color = Color.green;

                }
            }

        }

        float moveTimeHalf = 0.5f;

        //拉开动画
        float startTime = Time.time;
        
        //初始位置
        Vector3 startPos = this._originPosition;
        //移动距离
        Vector3 diffPos = Vector3.up * this.moveY;

        if (pm != null)
        {
            // Places the label moveY below its resting position, then raises it by moveY over 0.5
            // s along switchCurve.
            this.contentLabel.transform.localPosition = startPos - diffPos;
            startPos = this.contentLabel.transform.localPosition;

            // Reset timer
            startTime = Time.time;
            while (Time.time < startTime + moveTimeHalf)
            {
                //当前动画进度
                float par = ((Time.time - startTime) / moveTimeHalf);

                this.contentLabel.transform.localPosition = startPos + diffPos * this.switchCurve.Evaluate(par);
                yield return new WaitForEndOfFrame();
            }
        }

        startTime = Time.time;

        if (pm != null)
        {
            startTime = Time.time;
            // Holds for delay minus 1 second, so the two half-second slides bring the total to the
            // delay. For example, a delay of 7 gives 0.5 + 6 + 0.5 seconds.
            while (Time.time < startTime + this.moveTime - 1f)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        if (pm != null)
        {
            //缩回动画
            startPos = this.contentLabel.transform.localPosition;

            startTime = Time.time;
            while (Time.time < startTime + moveTimeHalf)
            {
                //当前动画进度
                float par = ((Time.time - startTime) / moveTimeHalf);

                this.contentLabel.transform.localPosition = startPos + diffPos * this.switchCurve.Evaluate(par);
                yield return new WaitForEndOfFrame();
            }

            this.contentLabel.transform.localPosition = startPos + diffPos;
        }

        // Fades the banner out only if nothing else was queued during this display.
        if (pm != null && this._gonggaoObj.activeInHierarchy && PaoMaDengCtrl._listMessage.Count == 0)
            this.easeIn(1f);


        // Cleared at the end, so Update can start the next message within half a second.
        this._Showing = false;
    }

    void Update()
    {
        // Polls the queue at most every 0.5 s rather than every frame.
        if (Time.time > this.lastSwitchTime + 0.5f)
        {
            this.lastSwitchTime = Time.time;

            if (PaoMaDengCtrl._listMessage.Count > 0 && this._Showing == false)
            {
                this._Showing = true;
                StartCoroutine(this.Move());
            }
            
        }
    }
}
