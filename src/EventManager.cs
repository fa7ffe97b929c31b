using System;
using UnityEngine;

/// <summary>
/// The scene's shared events: interactables and players both raise and subscribe to them.
/// </summary>
public class EventManager : MonoBehaviour
{
    public static EventManager instance = null;

    public Action OnInteract;
    public Action MagicalFormInteractableReset;
    public Action<string, float> OnInteractableStart;
    public Action<string> OnDieStateStart;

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
}
