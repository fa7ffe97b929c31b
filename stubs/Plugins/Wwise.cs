// Stand-in for the Wwise sound engine: sound is a device and is not rebuilt; what is posted, set and unloaded is kept in order.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AkSoundEngine
{
    /// <summary>
    /// Every call in order, e.g. "PostEvent Jump on Player", "SetState Move_States RunState".
    /// </summary>
    public static List<string> log = new List<string>();

    /// <summary>
    /// Called with each line as it is kept, when a host sets it.
    /// </summary>
    public static Action<string> onLog;

    public static void PostEvent(string eventName, GameObject gameObject)
    {
        Log("PostEvent " + eventName + " on " + gameObject.name);
    }

    public static void SetState(string stateGroup, string state)
    {
        Log("SetState " + stateGroup + " " + state);
    }

    public static void SetSwitch(string switchGroup, string switchState, GameObject gameObject)
    {
        Log("SetSwitch " + switchGroup + " " + switchState + " on " + gameObject.name);
    }

    public static void StopAll()
    {
        Log("StopAll");
    }

    public static void RegisterGameObj(GameObject gameObject)
    {
        Log("RegisterGameObj " + gameObject.name);
    }

    internal static void Log(string line)
    {
        log.Add(line);
        if (onLog != null) onLog(line);
    }
}

public static class AkBankManager
{
    public static void UnloadBank(string bankName)
    {
        AkSoundEngine.Log("UnloadBank " + bankName);
    }
}
