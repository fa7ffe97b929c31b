using UnityEngine;

public class Ch1R4Script : MonoBehaviour
{
    private   PlayerControllerv1 _controller;

    /// <summary>
    /// Only colliders carrying a PlayerControllerv1 are remembered; the stay and exit handlers use
    /// the last one stored.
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
        // Any collider staying in the trigger freezes the stored player's input every physics
        // step, and before a player has entered the field is still null.
        _controller.FreezeInput = true;
    }

    public void OnTriggerExit(Collider col)
    {
        _controller.FreezeInput = false;
    }
}
