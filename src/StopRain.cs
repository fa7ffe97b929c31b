/*
 * An interactable that becomes usable while a player-tagged collider is inside its trigger and
 * uses a 15-second stopRain animation. On interaction it makes the base event call, then queues
 * each stop action with its matching delay.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class StopRain : InteractableObject
{
    PlayerControllerv1 player;

    [SerializeField]
    public List<UnityEvent> OnStopActions;

    protected override void OnTriggerEnter(Collider col)
    {
        if (col.CompareTag(TagHelper.Player))
        {
            IsInteractableByPlayer = true;
        }
    }

    protected override void OnTriggerExit(Collider col)
    {
        if (col.CompareTag(TagHelper.Player))
        {
            IsInteractableByPlayer = false;
        }
    }

    protected override void Start()
    {
        AnimationToggle = "stopRain";
        AnimationDuration = 15f;
        base.Start();
    }

    protected override void OnInteract()
    {
        if (IsInteractable())
        {
            OnEventCall(false);
            if (OnStopActions != null)
            {
                // The loop length comes from EventDelays, so OnStopActions needs at least that
                // many entries or indexing throws.
                for (int i = 0; i < EventDelays.Count; i++)
                {
                    InvokeEvent(OnStopActions[i], EventDelays[i]);
                }
            }
        }
    }
}
