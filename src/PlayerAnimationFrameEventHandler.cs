using UnityEngine;

/// <summary>
/// On the player's model.
/// </summary>
public class PlayerAnimationFrameEventHandler : MonoBehaviour
{
    public WindZone windZone;

    public void DisableWindZone()
    {
        windZone.gameObject.SetActive(false);
    }
}
