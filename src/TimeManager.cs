/*
 * Runs delayed and repeating callbacks on the physics step through one shared instance. StartTimer
 * builds a MiniTimer, stamps it with the running time and files it in the scene or global list.
 * Each FixedUpdate then walks both lists, calling the update callback once the delay has passed
 * and the complete callback once due plus delay has been exceeded. Cancelling only marks a timer,
 * and the next FixedUpdate drops it without calling anything. CancelSceneTimers marks every scene
 * timer and leaves global ones running.
 */
using System.Collections.Generic;
using UnityEngine;

public class TimeManager : MonoBehaviour
{
    public static TimeManager instance = null;

    /// <summary>
    /// This is the sum of fixed steps since the manager started, and every timer's age is measured
    /// against it.
    /// </summary>
    private float totalTime;
    private List<MiniTimer> sceneTimers = new List<MiniTimer>();
    private List<MiniTimer> globalTimers = new List<MiniTimer>();

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    public static float DeltaTime
    {
        get
        {
            return Time.fixedDeltaTime;
        }
    }

    public static int GetFrameCount(float time)
    {
        // Converts seconds to fixed steps, rounding up unless the result is already whole within
        // float error. With a 0.02 s step, 0.1 gives about 5.0 and returns 5, while 0.05 gives 2.5
        // and returns 3.
        float scaledTime = time / Time.fixedDeltaTime;
        int closestInt = Mathf.RoundToInt(scaledTime);
        if (Mathf.Approximately(scaledTime, closestInt))
        {
            return closestInt;
        }
        else
        {
            return Mathf.CeilToInt(scaledTime);
        }
    }

    public static int GetProjectFrameCount(float time)
    {
        return GetFrameCount(time);
    }

    void FixedUpdate()
    {
        totalTime += Time.fixedDeltaTime;

        // Walking backwards lets RemoveAt and CompleteTimer drop the current entry without
        // skipping the next one. Timers added by a callback land past the index, so they wait
        // until the next step.
        for (int i = sceneTimers.Count - 1; i > -1; i--)
        {
            if (sceneTimers[i].willCancel)
            {
                sceneTimers.RemoveAt(i);
            }
            else if (totalTime - sceneTimers[i].startTime > (sceneTimers[i].due + sceneTimers[i].delay))
            {
                CompleteTimer(sceneTimers[i]);
            }
            else if (sceneTimers[i].updateMethod != null && totalTime - sceneTimers[i].startTime >= sceneTimers[i].delay)
            {
                sceneTimers[i].updateMethod();
            }
        }

        for (int i = globalTimers.Count - 1; i > -1; i--)
        {
            if (globalTimers[i].willCancel)
            {
                globalTimers.RemoveAt(i);
            }
            else if (totalTime - globalTimers[i].startTime > (globalTimers[i].due + globalTimers[i].delay))
            {
                CompleteTimer(globalTimers[i]);
            }
            else if (globalTimers[i].updateMethod != null && totalTime - globalTimers[i].startTime >= globalTimers[i].delay)
            {
                globalTimers[i].updateMethod();
            }
        }
    }

    /// <summary>
    /// Every overload builds the timer, sets the delay (zero when none is given), optionally tags
    /// it for CancelTimerWithTag, and passes it to AddTimer. The returned MiniTimer can be given to
    /// CancelTimer.
    /// </summary>
    public MiniTimer StartTimer(float due, MiniTimer.onCompleteCallback comp, bool isGlobal = false)
    {
        MiniTimer mini = new MiniTimer(due, comp);
        mini.delay = 0.0f;
        AddTimer(mini, isGlobal);
        return mini;
    }

    public MiniTimer StartTimer(float due, MiniTimer.onUpdateCallback upd, MiniTimer.onCompleteCallback comp, bool isGlobal = false)
    {
        MiniTimer mini = new MiniTimer(due, upd, comp);
        mini.delay = 0.0f;
        AddTimer(mini, isGlobal);
        return mini;
    }

    public MiniTimer StartTimer(float due, MiniTimer.onCompleteCallback comp, string tag, bool isGlobal = false)
    {
        MiniTimer mini = new MiniTimer(due, comp);
        mini.timerTag = tag;
        mini.delay = 0.0f;
        AddTimer(mini, isGlobal);
        return mini;
    }

    public MiniTimer StartTimer(float due, MiniTimer.onUpdateCallback upd, MiniTimer.onCompleteCallback comp, string tag, bool isGlobal = false)
    {
        MiniTimer mini = new MiniTimer(due, upd, comp);
        mini.timerTag = tag;
        mini.delay = 0.0f;
        AddTimer(mini, isGlobal);
        return mini;
    }

    public MiniTimer StartTimer(float due, float delay, MiniTimer.onCompleteCallback comp, bool isGlobal = false)
    {
        MiniTimer mini = new MiniTimer(due, comp);
        mini.delay = delay;
        AddTimer(mini, isGlobal);
        return mini;
    }

    public MiniTimer StartTimer(float due, float delay, MiniTimer.onUpdateCallback upd, MiniTimer.onCompleteCallback comp, bool isGlobal = false)
    {
        MiniTimer mini = new MiniTimer(due, upd, comp);
        mini.delay = delay;
        AddTimer(mini, isGlobal);
        return mini;
    }

    public MiniTimer StartTimer(float due, float delay, MiniTimer.onCompleteCallback comp, string tag, bool isGlobal = false)
    {
        MiniTimer mini = new MiniTimer(due, comp);
        mini.timerTag = tag;
        mini.delay = delay;
        AddTimer(mini, isGlobal);
        return mini;
    }

    public MiniTimer StartTimer(float due, float delay, MiniTimer.onUpdateCallback upd, MiniTimer.onCompleteCallback comp, string tag, bool isGlobal = false)
    {
        MiniTimer mini = new MiniTimer(due, upd, comp);
        mini.timerTag = tag;
        mini.delay = delay;
        AddTimer(mini, isGlobal);
        return mini;
    }

    /// <summary>
    /// Marking instead of removing leaves the lists untouched while FixedUpdate may be walking
    /// them. The entry is dropped on the next step and its complete callback never runs.
    /// </summary>
    public void CancelTimer(MiniTimer mini)
    {
        if (mini != null)
        {
            mini.willCancel = true;
        }
    }

    public void CancelTimerWithTag(string tag)
    {
        foreach (MiniTimer mini in sceneTimers)
        {
            if (mini.timerTag == tag)
            {
                mini.willCancel = true;
            }
        }
        foreach (MiniTimer mini in globalTimers)
        {
            if (mini.timerTag == tag)
            {
                mini.willCancel = true;
            }
        }
    }

    void AddTimer(MiniTimer mini, bool isGlobal)
    {
        mini.startTime = totalTime;
        if (isGlobal)
        {
            globalTimers.Add(mini);
        }
        else
        {
            sceneTimers.Add(mini);
        }
    }

    void CompleteTimer(MiniTimer mini)
    {
        // The complete callback runs before removal. Removing from both lists saves tracking which
        // list holds the timer, and Remove on the other list simply finds nothing.
        mini.completeMethod();
        sceneTimers.Remove(mini);
        globalTimers.Remove(mini);
    }

    /// <summary>
    /// Global timers keep running, and the marked scene timers are dropped on the next FixedUpdate.
    /// </summary>
    public void CancelSceneTimers()
    {
        foreach (MiniTimer mini in sceneTimers)
        {
            mini.willCancel = true;
        }
    }
}
