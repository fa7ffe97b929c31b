/*
 * Hands control from the player's body to GameSceneManager's magical-form controller and back.
 * Enter, allowed only on the ground, places the form at the body, makes it the active controller,
 * freezes the body's input and fills the energy. FixedUpdate then drains the energy and forces an
 * exit once the form is beyond magicalFormMaxDistance or out of energy. Exit, ForceExit and
 * Explode all end in Leave and differ in whether input returns and which controller event fires.
 */
using UnityEngine;

/// <summary>
/// On the player's body: sends out the magical form and takes it back when it goes too far, runs
/// out of energy, or the player dies.
/// </summary>
public class MagicForm : MonoBehaviour
{
    public float maxEnergy = 10f;
    [HideInInspector]
    public float _distance;
    [HideInInspector]
    public float energy;

    public bool IsActive { get; private set; }

    private PlayerControllerv1 controller;
    private PlayerControllerv1 form;

    // Use this for initialization
    void Start()
    {
        controller = GetComponent<PlayerControllerv1>();
    }

    void FixedUpdate()
    {
        // form is set only in Enter, so it is read only while active.
        if (!IsActive) return;

        _distance = Vector3.Distance(transform.position, form.transform.position);
        // With maxEnergy 10, the form lasts until the summed TimeManager.DeltaTime reaches 10.
        energy -= TimeManager.DeltaTime;
        if (_distance > GameSceneManager.instance.magicalFormMaxDistance || energy <= 0)
        {
            ForceExit();
        }
    }

    public void Enter()
    {
        if (IsActive || !controller.IsOnGround()) return;

        form = GameSceneManager.instance.magicalController;
        form.transform.position = transform.position;
        form.gameObject.SetActive(true);
        GameSceneManager.instance.SetActivePlayerController(form);
        controller.FreezeInput = true;
        controller.EnableMagicalPullPushCollider();
        energy = maxEnergy;
        _distance = 0;
        IsActive = true;
        if (controller.OnMagicalEnter != null) controller.OnMagicalEnter();
    }

    // Called by the form's MagicalProjection
    public void Exit()
    {
        if (!IsActive) return;

        Leave(true);
        if (controller.OnMagicalExit != null) controller.OnMagicalExit();
        if (controller.OnMagicalExitSound != null) controller.OnMagicalExitSound();
    }

    public void ForceExit()
    {
        if (!IsActive) return;

        Leave(true);
        if (controller.OnMagicalForceExit != null) controller.OnMagicalForceExit();
    }

    // On death: the body's input stays frozen
    public void Explode()
    {
        if (IsActive) Leave(false);
    }

    void Leave(bool returnInput)
    {
        // IsActive is cleared first, so any later Exit, ForceExit or Explode returns early.
        IsActive = false;
        form.gameObject.SetActive(false);
        GameSceneManager.instance.SetActivePlayerController(controller);
        if (returnInput) controller.FreezeInput = false;
        controller.DisableMagicalPullPushCollider();
        GameSceneManager.instance.ResetActiveRooms();
        if (EventManager.instance.MagicalFormInteractableReset != null) EventManager.instance.MagicalFormInteractableReset();
    }
}
