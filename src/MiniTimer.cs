/// <summary>
/// Holds one timer's settings: a due duration, an optional per-update callback, a completion
/// callback, a cancel flag and a tag. The constructors set only these, and leave delay and
/// startTime for other code to fill.
/// </summary>
public class MiniTimer
{
    public delegate void onCompleteCallback();
    public delegate void onUpdateCallback();

    public onUpdateCallback updateMethod;
    public onCompleteCallback completeMethod;
    public float due;
    public float delay;
    public float startTime;
    public bool willCancel;
    public string timerTag;

    /// <summary>
    /// Without an update callback, updateMethod is null and the tag starts empty.
    /// </summary>
    public MiniTimer(float due, onCompleteCallback completeMethod)
    {
        init(due, null, completeMethod);
    }
    public MiniTimer(float due, onUpdateCallback updateMethod, onCompleteCallback completeMethod)
    {
        init(due, updateMethod, completeMethod);
    }

    void init(float due, onUpdateCallback updateMethod, onCompleteCallback completeMethod)
    {
        this.updateMethod = updateMethod;
        this.completeMethod = completeMethod;
        this.due = due;
        willCancel = false;
        timerTag = string.Empty;
    }
}
