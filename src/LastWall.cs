/*
 * The final wall, which only the player-tagged character can use, when grounded or on a bump and
 * facing it. The interaction starts the 17-second break animation and deactivates the object.
 * FinalSpell is posted after soundDelay, and each OnBreakActions entry fires after its matching
 * EventDelays value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class LastWall : InteractableObject
{
  public float soundDelay;
  
  private PlayerControllerv1 player;
  
  [SerializeField]
  public List<UnityEvent> OnBreakActions;
  
  /// <summary>
  /// These overrides skip the magical form, so only the player's range flag is ever set.
  /// </summary>
  protected override void OnTriggerEnter(Collider col)
  {
    if (col.CompareTag(TagHelper.Player))
    {
      IsInteractableByPlayer = true;
    }
  }
  
  protected override void OnTriggerExit(Collider col)
  {
    if (col.CompareTag(TagHelper.Player))
    {
      IsInteractableByPlayer = false;
    }
  }
  
  protected override void Start()
  {
    AnimationToggle = "lastWallBreakStart";
    AnimationDuration = 17;
    base.Start();
  }

  protected override void OnInteract()
  {
    if (IsInteractable() && SnapPlayer())
    {
      OnEventCall(false);
      TimeManager.instance.StartTimer(soundDelay, () =>
      {
        AkSoundEngine.PostEvent("FinalSpell", gameObject);
      }, false);

      if (OnBreakActions != null)
      {
        for (int i = 0; i < EventDelays.Count; i++)
        {
          InvokeEvent(OnBreakActions[i], EventDelays[i]);
        }
      }
    }
  }

  protected override bool SnapPlayer()
  {
    player = GameSceneManager.instance.GetActivePlayerController();
    // Facing left needs the player to the right of the wall, and facing right needs it to the
    // left.
    bool isFacingWall = player.FacingLeft ? player.transform.position.x - transform.position.x > 0 : player.transform.position.x - transform.position.x < 0;

    if (player.IsOnBump() || player.IsOnGroundState())
    {
      if (isFacingWall)
      {
        return true;
      }
    }

    return false;
  }
}
