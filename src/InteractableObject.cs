/*
 * Base class for objects that the player or the magical form can use. Trigger enter and exit track
 * which character is in range. Start subscribes OnInteract and the reset handler to EventManager,
 * and OnDestroy unsubscribes them. Subclasses set AnimationToggle and AnimationDuration before
 * calling base Start, and override OnInteract and SnapPlayer. They call OnEventCall to start the
 * animation, and InvokeEvent to run a UnityEvent later through TimeManager.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.Events;
using Debug = UnityEngine.Debug;

public class InteractableObject : MonoBehaviour
{
  /// <summary>
  /// Each flag is set while that character is inside the trigger; IsInteractable reads the flag
  /// that matches the active character's tag.
  /// </summary>
  protected bool IsInteractableByPlayer;
  protected bool IsInteractableByMagicForm;
  protected float snapOffset;

  protected string AnimationToggle;
  protected float AnimationDuration;
  /// <summary>
  /// Delays in seconds, one per subclass event; this list's count sets how many events a subclass
  /// fires.
  /// </summary>
  public List<float> EventDelays;

  protected virtual void Start()
  {
    EventManager.instance.OnInteract += OnInteract; 
    EventManager.instance.MagicalFormInteractableReset += MagicalFormInteractableReset; 
  }

  protected virtual void OnTriggerEnter(Collider col)
  {
    if (col.CompareTag(TagHelper.Player))
    {
      IsInteractableByPlayer = true;
    }
    else if (col.CompareTag(TagHelper.MagicalForm))
    {
      IsInteractableByMagicForm = true;
    }
  }
  
  protected virtual void OnTriggerExit(Collider col)
  {
    if (col.CompareTag(TagHelper.Player))
    {
      IsInteractableByPlayer = false;
    }
    else if (col.CompareTag(TagHelper.MagicalForm))
    {
      IsInteractableByMagicForm = false;
    }
  }

  protected void OnEventCall(bool b)
  {
    EventManager.instance.OnInteractableStart(AnimationToggle, AnimationDuration);
    // Clearing both flags keeps IsInteractable false until a character enters the trigger again.
    IsInteractableByPlayer = false;
    IsInteractableByMagicForm = false;
    gameObject.SetActive(b);
  }

  // When several interactables can exist in one space, we have to do a check first to make sure it's the one we want
  protected bool IsInteractable()
  {
    var player = GameSceneManager.instance.GetActivePlayerController();
    return (
      (
        player.CompareTag(TagHelper.Player) && IsInteractableByPlayer
      ) || (
        player.CompareTag(TagHelper.MagicalForm) && IsInteractableByMagicForm
      ));
  }
  
  protected virtual void OnInteract()
  {
    // Base versions only log a warning; SnapPlayer also returns false, so an interactable without
    // overrides never acts.
    Logger.Log(LogPriority.HIGH, "WARNING: Must override on child class!!");
  }

  protected virtual void OnDestroy()
  {
    EventManager.instance.OnInteract -= OnInteract; 
    EventManager.instance.MagicalFormInteractableReset -= MagicalFormInteractableReset; 
  }

  protected void InvokeEvent(UnityEvent evnt, float delay)
  {
    TimeManager.instance.StartTimer(delay, () => evnt.Invoke(), false);
  }

  protected virtual bool SnapPlayer()
  {
    Logger.Log(LogPriority.HIGH, "WARNING: Must override on child class!!");
    return false;
  }

  /// <summary>
  /// Runs when EventManager signals a magical form reset, dropping both range flags.
  /// </summary>
  protected void MagicalFormInteractableReset()
  {
    IsInteractableByPlayer = false;
    IsInteractableByMagicForm = false;
  }
}
