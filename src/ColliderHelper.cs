/*
 * Static lookups that pick one collider from an object by its isTrigger flag. They can optionally
 * widen the search to children and then to parents when the object itself has none.
 */
using UnityEngine;

public class ColliderHelper
{
    public static Collider GetNonTriggerCollider(GameObject obj, bool searchInAllHierarchy = false)
    {
        Collider collider = null;
        var colliders = obj.GetComponents<Collider>();

        // The child search runs only when the object has no collider of its own.
        // GetComponentsInChildren includes the object itself, so the parent search below runs only
        // when that search also found nothing.
        if (colliders.Length == 0 && searchInAllHierarchy) colliders = obj.GetComponentsInChildren<Collider>();
        if (colliders.Length == 0 && searchInAllHierarchy) colliders = obj.GetComponentsInParent<Collider>();

        // Later matches overwrite earlier ones, so the last non-trigger collider in the array
        // wins, and null is returned when none match.
        for (var i = 0; i < colliders.Length; ++i)
        {
            if (!colliders[i].isTrigger) collider = colliders[i];
        }

        return collider;
    }

    public static Collider GetTrigger(GameObject obj, bool searchInAllHierarchy = false)
    {
        Collider collider = null;
        var colliders = obj.GetComponents<Collider>();

        if (colliders.Length == 0 && searchInAllHierarchy) colliders = obj.GetComponentsInChildren<Collider>();
        if (colliders.Length == 0 && searchInAllHierarchy) colliders = obj.GetComponentsInParent<Collider>();

        // Same rule as the non-trigger lookup: the last trigger found is returned, or null.
        for (var i = 0; i < colliders.Length; ++i)
        {
            if (colliders[i].isTrigger) collider = colliders[i];
        }

        return collider;
    }
}
