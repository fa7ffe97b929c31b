/*
 * Runs m_event through a TimeManager timer after delay when the entering collider belongs to one
 * of the listed objects. With disableAfterUse set, the list is cleared after the first match, so
 * it fires only once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class SingleTriggerEventHandler : MonoBehaviour
{
    public float delay;
    public List<GameObject> gameObjects;
    public bool disableAfterUse;
    public string tag;
    public UnityEvent m_event;

    private void OnTriggerEnter(Collider coll)
    {
        // Trigger colliders that enter are ignored, so only solid colliders can fire the event.
        if(coll.isTrigger)
        {
            return;
        }

        for (int i = gameObjects.Count - 1; i >= 0; i--)
        {
            if (gameObjects[i] == coll.gameObject)
            {
                // When tag is not string.Empty, it is attached to the timer, so
                // TimeManager.CancelTimerWithTag can stop the pending event before it runs.
                if (tag == string.Empty)
                {
                    TimeManager.instance.StartTimer(delay, delegate { m_event.Invoke(); });
                }
                else
                {
                    TimeManager.instance.StartTimer(delay, delegate { m_event.Invoke(); }, tag);
                }
                
                // Emptying the list means later entries find no match, so the walk ends here.
                if (disableAfterUse)
                {
                    gameObjects = new List<GameObject>();
                    break;
                }
            }
        }
    }
}
