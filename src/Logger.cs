using UnityEngine;

public static class Logger
{
    /*Logs the message into unity's console, based on the current priority*/
    public static void Log(int priority, string message)
    {
        /*If the object's priority is greater than the current priority being accepted, it's displayed*/
        if (priority >= currentPriority)
            Debug.Log(message);
    }

    /// <summary>
    /// The default of TEST (100) suppresses TEMPORARY, LOW and HIGH, so only TEST and EDITOR
    /// messages print.
    /// </summary>
    public static int currentPriority = LogPriority.TEST;
}

public static class LogPriority
{
    public static int TEMPORARY = 0;
    public static int HIGH = 2;
    public static int LOW = 1;
    public static int TEST = 100;
    public static int EDITOR = 10000;
}
