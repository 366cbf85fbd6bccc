// A task with its progress and reward.
public class TaskData
{
    public string id;
    public string name;
    public string desc;
    public int curComplete;
    public int maxComplete;
    public int timeStamp;
    public TaskReward reward = new TaskReward();

    public TaskData()
    {
    }

    /// <summary>
    /// Copies every field from source, but reward is the same TaskReward object, not a copy, so
    /// changing its amount or desc through the copy also changes the source.
    /// </summary>
    public TaskData(TaskData source)
    {
        id = source.id;
        name = source.name;
        desc = source.desc;
        curComplete = source.curComplete;
        maxComplete = source.maxComplete;
        timeStamp = source.timeStamp;
        reward = source.reward;
    }
}
