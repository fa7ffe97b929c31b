/*
 * A dig point. When the active character may interact, is grounded or on a bump and faces the
 * point, the 1.65-second dig animation starts and the object deactivates itself. Each OnDigActions
 * entry then fires after its matching EventDelays value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class Diggable : InteractableObject
{
  [SerializeField]
  public List<UnityEvent> OnDigActions;
  
  protected override void Start()
  {
    AnimationToggle = "digStart";
    AnimationDuration = 1.65f;
    base.Start();
  }

  protected override void OnInteract()
  {
    if (IsInteractable() && SnapPlayer())
    {
      OnEventCall(false);
      if (OnDigActions != null)
      {
        for (int i = 0; i < EventDelays.Count; i++)
        {
          InvokeEvent(OnDigActions[i], EventDelays[i]);
        }
      }
    }
  }
  
  protected override bool SnapPlayer()
  {
    var player = GameSceneManager.instance.GetActivePlayerController();
    // Facing test as in the other interactables: facing left needs the character to the right of
    // the point, and facing right needs it to the left.
    bool isFacingDigPoint = player.FacingLeft ? player.transform.position.x - transform.position.x > 0 : player.transform.position.x - transform.position.x < 0;

    if (player.IsOnBump() || player.IsOnGroundState())
    {
      if (isFacingDigPoint)
      {
        return true;
      }
    }

    return false;
  }
}
