/*
 * Mirrors the enter handler but reacts when listed objects leave the trigger. Matches schedule
 * their delayed UnityEvent through TimeManager, tagged if tags is non-empty. Entries flagged for
 * single use are removed from all the parallel lists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class TriggerExitEventHandler : MonoBehaviour
{
    public List<float> delays;
    public List<GameObject> gameObjects;
    public List<bool> disableAfterUse;
    public List<UnityEvent> events;
    public List<string> tags;


    void OnTriggerExit(Collider coll)
    {
        // Trigger colliders leaving are ignored, so only solid bodies fire events.
        if (coll.isTrigger)
            return;
            // The reverse index keeps removals from shifting entries that are still to be checked.
            for (int i = gameObjects.Count - 1; i >= 0; i--)
        {
                if (gameObjects[i] == coll.gameObject)
            {
                UnityEvent currentEvent = events[i];
                        // An empty tags list means untagged timers; otherwise tags[i] must exist
                        // for each index.
                        if (tags.Count == 0)
                        {
                            TimeManager.instance.StartTimer(delays[i], () => currentEvent.Invoke());
                        }
                    else
                    {
                        TimeManager.instance.StartTimer(delays[i], () => currentEvent.Invoke(), tags[i]);
                    }
                // Entries that are not flagged stay in the lists and fire again on every later
                // exit of that object.
                if (disableAfterUse[i])
                {
                    delays.RemoveAt(i);
                    gameObjects.RemoveAt(i);
                    disableAfterUse.RemoveAt(i);
                    events.RemoveAt(i);
                    if (tags.Count > 0)
                    {
                        tags.RemoveAt(i);
                    }
                }
            }
        }
    }
}
