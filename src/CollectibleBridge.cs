/*
 * Exposes CollectibleManager.SetSelectedCollectible as an instance method, so a scene object can
 * call it with an int.
 */
using UnityEngine;

public class CollectibleBridge : MonoBehaviour
{
    public void SetSelectedCollectible(int value) {
        CollectibleManager.instance.SetSelectedCollectible(value);
    }
}
