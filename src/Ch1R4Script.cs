using UnityEngine;

public class Ch1R4Script : MonoBehaviour
{
    private   PlayerControllerv1 _controller;

    /// <summary>
    /// Only colliders carrying a PlayerControllerv1 are remembered and handled; the stay and exit
    /// handlers use the last one stored.
    /// </summary>
    public void OnTriggerEnter(Collider col)
    {
        if (col.GetComponent<PlayerControllerv1>() != null)
        {
            _controller = col.GetComponent<PlayerControllerv1>();
        }
    }

    public void OnTriggerStay(Collider col)
    {
        // The player staying in the trigger has their input frozen every physics step.
        if (col.GetComponent<PlayerControllerv1>() != null)
        {
            _controller.FreezeInput = true;
        }
    }

    public void OnTriggerExit(Collider col)
    {
        if (col.GetComponent<PlayerControllerv1>() != null)
        {
            _controller.FreezeInput = false;
        }
    }
}
