/*
 * After the delay, adds adjustVector to this position on swim entry and subtracts it on exit, so
 * an entry and an exit cancel out.
 */
using UnityEngine;

public class TurtleSwimPositionAdjuster : MonoBehaviour
{
    public Vector3 adjustVector;

    public void Adjust(bool isSwimEnter, float delay)
    {
        if (isSwimEnter)
        {
            TimeManager.instance.StartTimer(delay, delegate { transform.position += adjustVector; }, false);
        }
        else
        {
            TimeManager.instance.StartTimer(delay, delegate { transform.position -= adjustVector; }, false);
        }
    }
}
