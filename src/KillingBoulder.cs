/*
 * Makes a boulder deadly only while it moves faster than 0.5 on either velocity axis. When that
 * state flips, the boulder's whole hierarchy moves between the killing layer and the layer it
 * started on. Public sound methods post named audio events on the boulder's own object.
 */
using UnityEngine;

public class KillingBoulder : PlayerKiller
{
    protected override void SetPlayerKillSpeed()
    {
        playerKillSpeed = 0.5f;
    }

    protected override void FixedUpdate()
    {
        SetMoving();

        bool fastEnoughToKill = Mathf.Abs(_rb.velocity.y) > playerKillSpeed || Mathf.Abs(_rb.velocity.x) > playerKillSpeed;
        // The layer switches only on a transition: x speed rising from 0.4 to 0.6 changes it once,
        // not on every physics step.
        if (isPlayerKiller != fastEnoughToKill)
        {
            isPlayerKiller = fastEnoughToKill;
            ChangeLayer();
        }
    }

    public void StartRollSound()
    {
        AkSoundEngine.PostEvent("BoulderRollStart", gameObject);
    }

    public void StopRollSound()
    {
        AkSoundEngine.PostEvent("BoulderRollEnd", gameObject);
    }

    public void HitGroundSound()
    {
        AkSoundEngine.PostEvent("RockOnFloor", gameObject);
    }

    public void CrashSound()
    {
        AkSoundEngine.PostEvent("BoulderHit", gameObject);
    }

    public override void ChangeLayer(bool forced = false)
    {
        // While the player is dead, a boulder that slows down keeps whatever layer it already has.
        if (isPlayerKiller || forced)
            LayerHelper.SetLayerRecursively(gameObject, killingLayer);
        else if(!GameSceneManager.instance.isPlayerDead)
            LayerHelper.SetLayerRecursively(gameObject, initialLayer);
    }
}
