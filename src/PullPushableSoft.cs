/*
 * A pull-push block whose kill threshold of 9999999 keeps it from ever killing. MushroomFallEvent
 * drops every rigidbody constraint and moves its hierarchy to DynamicEnvironment2.
 */
using UnityEngine;

public class PullPushableSoft : PullPushable
{
    protected override void SetPlayerKillSpeed()
    {
        playerKillSpeed = 9999999f;
    }

    public void MushroomFallEvent()
    {
        _rb.constraints = RigidbodyConstraints.None;
        LayerHelper.SetLayerRecursively(gameObject, LayerHelper.DynamicEnvironment2);
    }
}
