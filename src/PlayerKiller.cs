/*
 * Tracks a rigidbody's motion each physics step and flags it as a player killer while either
 * velocity component exceeds a threshold, 5 by default and overridable by subclasses. Start caches
 * the rigidbody, the collider and the starting layer name, then picks the threshold and the
 * killing layer. Start must run before FixedUpdate, which reads _rb. ChangeLayer moves the
 * hierarchy to the killing layer only when the object is flagged or the move is forced. This base
 * FixedUpdate updates the flag but never calls ChangeLayer.
 */
using UnityEngine;

public class PlayerKiller : MonoBehaviour
{
    [HideInInspector]
    public bool isPlayerKiller = false;
    protected Rigidbody _rb;
    protected Collider _col;
    protected bool isMoving = false;

    protected string initialLayer;
    protected float playerKillSpeed;
    private Quaternion lastRotation; //sprawdzanie czy obiekt sie obraca

    protected string killingLayer;

    protected virtual void Start()
    {
        _rb = GetComponent<Rigidbody>();
        _col = GetComponent<Collider>();
        initialLayer = LayerMask.LayerToName(gameObject.layer);
        SetPlayerKillSpeed();
        SetKillingLayer();
    }
    protected virtual void SetPlayerKillSpeed()
    {
        playerKillSpeed = 5;
    }

    protected virtual void SetKillingLayer()
    {
        killingLayer = LayerHelper.PlayerKiller;
    }

    protected void SetMoving()
    {
        // Moving means a velocity component above 0.5, or a change in the rotation quaternion's
        // raw z component since the previous step; that z is not an Euler angle.
        isMoving = Mathf.Abs(_rb.velocity.y) > 0.5f || Mathf.Abs(_rb.velocity.x) > 0.5f || transform.rotation.z != lastRotation.z;
        lastRotation = transform.rotation;
    }

    protected virtual void FixedUpdate()
    {
        SetMoving();

        bool fastEnoughToKill = Mathf.Abs(_rb.velocity.y) > playerKillSpeed || Mathf.Abs(_rb.velocity.x) > playerKillSpeed;
        if (isPlayerKiller != fastEnoughToKill)
        {
            isPlayerKiller = fastEnoughToKill;
        }
    }

    /// <summary>
    /// The base version never restores initialLayer; KillingBoulder's override does.
    /// </summary>
    public virtual void ChangeLayer(bool forced = false)
    {
        if (isPlayerKiller || forced)
            LayerHelper.SetLayerRecursively(gameObject, killingLayer);
    }
}
