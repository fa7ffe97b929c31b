using UnityEngine;

/// <summary>
/// Put on moving platforms and elevators. Riders (the player, blocks, pistons) add displacement
/// to their own position each physics step so they move with it.
/// </summary>
public class DynamicObjectTracker : MonoBehaviour
{
    [HideInInspector]
    public Vector3 displacement;
    private Vector3 lastPosition;

    public Vector3 Position
    {
        get { return transform.position; }
        set { transform.position = value; }
    }

    // Per second, from the last physics step's displacement.
    public Vector3 Velocity
    {
        get { return displacement / Time.fixedDeltaTime; }
    }

    private void Start()
    {
        lastPosition = transform.position;
    }

    private void FixedUpdate()
    {
        displacement = transform.position - lastPosition;
        lastPosition = transform.position;
    }
}
