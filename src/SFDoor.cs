/*
 * Door construction with two states, where state 1 is closed and any other state is open. The
 * closed state keeps the door's non-trigger collider on and the open state turns it off, while the
 * Animator "open" bool and up to two SFDoorMechanism objects follow along. While something on the
 * watched layers, or a barricade, stands in the door's trigger, Update freezes the current state
 * and blocks the activators. OnStateChange animates a change, while SetDoorToState snaps straight
 * to the current state on start and on enable.
 */
using UnityEngine;


/*
 * A door has two states: Open and Closed
 *
 */
public class SFDoor : SFActivator
{
    /// <summary>
    /// State id treated as closed; every other id counts as open.
    /// </summary>
    private int closedState = 1;
    private bool isOccupied;
    public bool isOccupiedByBarricade;

    private Animator _anim;
    private bool initialized;

    //extra mechanisms to rotate on door open/close action.
    public SFDoorMechanism mecha1;
    public SFDoorMechanism mecha2;



    protected override void Reset()
    {
        base.Reset();
        // Two states, ids 1 and 2, labelled in that order.
        SetStateListLength(2);
        SetStateLabel(0, "Kapalı");
        SetStateLabel(1, "Açık");
    }

    protected override void Start()
    {
        base.Start();
        // layerMask is set here, before SetDoorToState runs and before the trigger checks rely on
        // it.
        layerMask = LayerMask.GetMask(LayerHelper.DynamicEnvironment, LayerHelper.Player, LayerHelper.DynamicEnvironment2, LayerHelper.PlayerKiller);
        _anim = GetComponent<Animator>();
        initialized = true;
        SetDoorToState();

    }

    protected override void Update()
    {
        // While occupied, base.Update is skipped so the door cannot change state and its
        // activators are disabled; once clear it re-enables them and resumes evaluation.
        if (isOccupied || isOccupiedByBarricade)
        {
            DisableActivatorGroup();
        }
        else
        {
            EnableActivatorGroup();
            base.Update();
        }
    }

    public void OnTriggerStay(Collider col)
    {
        // A barricade is found through the collider's parents and is handled before the layer
        // test, so it marks the door even when its layer is outside layerMask; one marked for
        // destruction is ignored.
        Barricade barricade = col.GetComponentInParent<Barricade>();
        if (barricade != null)
        {
            if (!barricade.markedForDestroy)
            {
                barricade.occupiedDoor = this;
                isOccupiedByBarricade = true;
            }
        }
        else if (!col.isTrigger && ((1 << col.gameObject.layer) & layerMask.value) == 1 << col.gameObject.layer)
        {
            isOccupied = true;
        }
    }

    public void OnTriggerExit(Collider col)
    {
        // Tests that the object's layer bit is in layerMask: layer 9 gives 1 << 9 = 512, and the
        // AND returns 512 only if that bit is set. Trigger colliders never count.
        if (!col.isTrigger && ((1 << col.gameObject.layer) & layerMask.value) == 1 << col.gameObject.layer)
        {
            isOccupied = false;
        }
    }

    protected void OnEnable()
    {
        SetDoorToState();
    }

    public override void OnStateChange()
    {
        Collider c = ColliderHelper.GetNonTriggerCollider(gameObject, true);
        if (currentState == closedState)
        {
            c.enabled = true;

            if (_anim != null)
            {
                _anim.SetBool("open", false);
            }

            if (mecha1 != null)
            {
                mecha1.OpenClose(false);
            }

            if (mecha2 != null)
            {
                mecha2.OpenClose(false);
            }
        }
        else
        {
            // An open door turns off its solid collider so it no longer blocks.
            c.enabled = false;
            if (_anim != null)
            {
                _anim.SetBool("open", true);
            }

            if (mecha1 != null)
            {
                mecha1.OpenClose(true);
            }

            if (mecha2 != null)
            {
                mecha2.OpenClose(true);
            }
        }
    }

    /// <summary>
    /// Plays the "Closed" or "Open" animator state directly instead of only setting the bool, so
    /// the door appears in place without a transition. It runs from OnEnable, which Unity calls
    /// before Start, so before initialized is set it only enables the collider of a closed door.
    /// </summary>
    private void SetDoorToState()
    {
        Collider c = ColliderHelper.GetNonTriggerCollider(gameObject, true);
        _anim = GetComponent<Animator>();
        if (currentState == closedState)
        {
            c.enabled = true;

            if (initialized)
            {
                if (_anim != null)
                {
                    _anim.Play("Closed");
                    _anim.SetBool("open", false);
                }

                if (mecha1 != null)
                {
                    mecha1.SetAnimOpen(false);
                }

                if (mecha2 != null)
                {
                    mecha2.SetAnimOpen(false);
                }
            }
        }
        else
        {
            if (initialized)
            {
                c.enabled = false;
                if (_anim != null)
                {
                    _anim.Play("Open");
                    _anim.SetBool("open", true);
                }

                if (mecha1 != null)
                {
                    mecha1.SetAnimOpen(true);
                }

                if (mecha2 != null)
                {
                    mecha2.SetAnimOpen(true);
                }
            }
        }
    }

    public void SetIsOccupied(bool b)
    {
        isOccupied = b;
    }
}
