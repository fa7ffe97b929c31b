using UnityEngine;

/// <summary>
/// Put on moving platforms and elevators, which move through Position. Riders (the player, blocks,
/// pistons) add displacement to their own position each physics step so they move with it.
/// </summary>
public class DynamicObjectTracker : MonoBehaviour
{
    private Vector3 stepDisplacement;
    private float stepTime = -1;

    // The move made through Position in the current physics step (by TimeManager's timers), kept
    // here so riders read it in that step whatever order the scripts run in; zero in a step
    // without one.
    public Vector3 displacement
    {
        get { return stepTime == Time.fixedTime ? stepDisplacement : Vector3.zero; }
    }

    public Vector3 Position
    {
        get { return transform.position; }
        set
        {
            if (stepTime != Time.fixedTime)
            {
                stepTime = Time.fixedTime;
                stepDisplacement = Vector3.zero;
            }
            stepDisplacement += value - transform.position;
            transform.position = value;
        }
    }

    // Per second, from this physics step's displacement.
    public Vector3 Velocity
    {
        get { return displacement / Time.fixedDeltaTime; }
    }
}
