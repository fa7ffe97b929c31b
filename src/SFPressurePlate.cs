using UnityEngine;

/*
 * A pressure plate has two states: Released and Pressed
 * It is pressed while a solid collider of its layerMask stands in its trigger.
 */
public class SFPressurePlate : SFActivator
{
    private int releasedState = 1;
    private int pressedState = 2;
    private bool isPressed;

    protected override void Reset()
    {
        base.Reset();
        SetStateListLength(2);
        SetStateLabel(0, "Released");
        SetStateLabel(1, "Pressed");
    }

    protected override void Update()
    {

    }

    /// <summary>
    /// Reads what OnTriggerStay saw in the last physics step, then clears it for the next.
    /// </summary>
    private void FixedUpdate()
    {
        int state = isPressed ? pressedState : releasedState;
        isPressed = false;

        if (!sf_enabled || disabledByLinkedConstruction || state == currentState)
        {
            return;
        }

        stateCallbacks[state - 1].Invoke();
        currentState = state;
        OnStateChange();
    }

    public void OnTriggerStay(Collider col)
    {
        if (!col.isTrigger && ((1 << col.gameObject.layer) & layerMask.value) == 1 << col.gameObject.layer)
        {
            isPressed = true;
        }
    }
}
