/*
 * Exposes TimeManager's cancel-by-tag call to scene objects as an instance method taking the tag
 * string.
 */
using UnityEngine;
public class TimeBridge : MonoBehaviour
{
    public void CancelTimerWithTag(string s) {
        TimeManager.instance.CancelTimerWithTag(s);
    }
}
