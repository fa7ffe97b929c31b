using UnityEngine;

/*
 * A poison trap has two states: Passive and Active
 * Scripts switch it; activators are not read.
 */
public class SFPoison : SFConstruction
{
    private int passiveState = 1;
    private int activeState = 2;

    protected override void Reset()
    {
        base.Reset();
        SetStateListLength(2);
        SetStateLabel(0, "Passive");
        SetStateLabel(1, "Active");
    }

    protected override void Update()
    {

    }

    public void ChangeStateToActive()
    {
        ChangeState(activeState);
    }

    public void ChangeStateToPassive()
    {
        ChangeState(passiveState);
    }

    private void ChangeState(int state)
    {
        // Called every frame by room scripts, so the callback runs only on a change.
        if (currentState != state)
        {
            stateCallbacks[state - 1].Invoke();
            currentState = state;
            OnStateChange();
        }
    }
}
