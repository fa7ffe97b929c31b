/*
 * Player-operated lever whose state changes only through IncLever and DecLever, one step at a
 * time, since Update is overridden to do nothing. A trigger registers the lever as the active
 * player controller's LeverTarget. Each step fires the new state's callback, updates currentState
 * and drives Animator parameters, while SetLeverAngleToState snaps the animation to match on start
 * and on enable.
 */
using UnityEngine;

//Basic lever
//first state must be *LEFT*.
//max or secondConstruct states is 3.
//Lever must have root as a copy of the lever box animation


public class SFLever : SFActivator
{
    private string AnimationName;
    private float AnimationDuration;
    private Animator _anim;

    private int inactiveLeverDialogueID = 0;
    private bool inactiveLeverDialogueShown;

    protected override void Start()
    {
        base.Start();

        // Only the player and magical form layers can target the lever.
        layerMask = LayerMask.GetMask(LayerHelper.Player, LayerHelper.MagicalForm);

        if(_anim == null)
            _anim = GetComponentInChildren<Animator>();

        SetLeverAngleToState(currentState);


    }

    public bool IncLever()
    {
        // A lever that is disabled, directly or through a linked construction, fires the player's
        // OnInteractUnable event, shows its LeverDisableDialogue if one is attached, and returns
        // false.
        if (!sf_enabled || disabledByLinkedConstruction)
        {
            // lever disability indication effects here
            GameSceneManager.instance.GetActivePlayerController().OnInteractUnable.Invoke();
            if (GetComponent<LeverDisableDialogue>() != null)
            {
                GetComponent<LeverDisableDialogue>().ShowDialogue();
            }
            return false;
        }

        int nextState = currentState + 1;
        // States run from 1 to stateCount, so at the top state the call returns false and nothing
        // changes.
        if (nextState > stateCount)
        {
            return false;
        }

        stateCallbacks[nextState - 1].Invoke();
        currentState = nextState;
        OnStateChange();

        // isLeverFull tells the animator that this is a two-position lever; isLeverDec gives the
        // direction before leverChange fires.
        _anim.SetBool("isLeverFull",stateCount == 2);
        _anim.SetBool("isLeverDec",false);
        _anim.SetTrigger("leverChange");
        return true;
    }

    public bool DecLever()

    {
        if (!sf_enabled || disabledByLinkedConstruction)
        {
            // lever disability indication effects here
            GameSceneManager.instance.GetActivePlayerController().OnInteractUnable.Invoke();
            if (GetComponent<LeverDisableDialogue>() != null)
            {
                GetComponent<LeverDisableDialogue>().ShowDialogue();
            }
            return false;
        }

        // Id 1 is the lowest state; from there the call returns false and nothing changes.
        int nextState = currentState - 1;
        if (nextState < 1)
        {
            return false;
        }

        stateCallbacks[nextState - 1].Invoke();
        currentState = nextState;
        OnStateChange();

        _anim.SetBool("isLeverFull",stateCount == 2);
        _anim.SetBool("isLeverDec",true);
        _anim.SetTrigger("leverChange");

        return true;
    }

    public override void OnStateChange()
    {

    }

    protected void OnEnable()
    {
        if(_anim == null)
            _anim = GetComponentInChildren<Animator>();
        
        SetLeverAngleToState(currentState);
    }


    private void SetLeverAngleToState(int state)
    {
        // A two-state lever shows state 2 as "Right" rather than "Middle"; any state outside 1 to
        // 3 plays nothing.
        if (this.stateCount == 2 && state == 2)
        {
            // right
            _anim.Play("Right");
            return;
        }
        else
        {
            switch (state)
            {
                // left
                case 1:
                    _anim.Play("Left");
                    break;

                // middle
                case 2:
                    _anim.Play("Middle");
                    break;

                // right
                case 3:
                    _anim.Play("Right");
                    break;
            }
        }
    }

    /// <summary>
    /// Left empty so activators never drive the lever; only IncLever and DecLever change its state.
    /// </summary>
    protected override void Update()
    {
        
    }

    public void OnTriggerEnter(Collider col)
    {
        // The same layer-bit test as the door uses: only non-trigger colliders on a masked layer
        // count.
        if (!col.isTrigger && ((1 << col.gameObject.layer) & layerMask.value) == 1 << col.gameObject.layer)
        {
            GameSceneManager.instance.GetActivePlayerController().LeverTarget = this;
        }
    }

    public void OnTriggerExit(Collider col)
    {
        if (!col.isTrigger && ((1 << col.gameObject.layer) & layerMask.value) == 1 << col.gameObject.layer)
        {
            GameSceneManager.instance.GetActivePlayerController().LeverTarget = null;
        }
    }
}
