/*
 * A gnaw point that moves the character into place, not just checks it. SnapPlayer needs ground or
 * a bump, picks a spot beside the target and turns the character to face it. It moves the
 * character there only if the spot is free, and fires OnInteractUnable otherwise. The hidden
 * override fields let other code set a fixed spot and facing instead. On success the 1.5-second
 * gnaw animation plays, the object deactivates and the OnGnaw events fire.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class Gnawable : InteractableObject
{
  [SerializeField]
  public List<UnityEvent> OnGnaw;
  
  [HideInInspector]
  public Vector3 overridePos;
  [HideInInspector]
  public bool overrideSnap;
  [HideInInspector]
  public bool overrideFacing;

  protected override void Start()
  {
    AnimationToggle = "gnawStart";
    AnimationDuration = 1.5f;
    snapOffset = 0.3f;
    base.Start();
  }
  protected override void OnInteract()
  {
    if (IsInteractable() && SnapPlayer())
    {
      OnEventCall(false);
      if (OnGnaw != null)
      {
        for (int i = 0; i < EventDelays.Count; i++)
        {
          InvokeEvent(OnGnaw[i], EventDelays[i]);
        }
      }
    }
  }

  protected override bool SnapPlayer()
  {
    var player = GameSceneManager.instance.GetActivePlayerController();
    if (!player.IsOnBump() && !player.IsOnGroundState())
    {
      return false;
    }
      
    Vector3 snapPosition;
    if (overrideSnap)
    {
      player.SetFacing(overrideFacing);
      // With an override, the x offset follows the forced facing: facing left stands 0.588 right
      // of overridePos, facing right stands 0.531 left of it, and y and z come from overridePos.
      if (player.FacingLeft)
      {
        snapPosition = overridePos + new Vector3(0.588f, 0, 0);
      }
      else
      {
        snapPosition = overridePos + new Vector3(-0.531f, 0, 0);
      }
    }
    else
    {
      bool isFacingPoint = player.FacingLeft ? player.transform.position.x - transform.position.x > 0 : player.transform.position.x - transform.position.x < 0;

      if (!isFacingPoint)
      {
        player.SetFacing(!player.FacingLeft);
      }

      float modifier;
      // The side comes from where the character stands. With the character at x 10 and the point
      // at 9, the difference is 1 > 0, so the snap x is 9.588 and the character faces left; y and
      // z are kept.
      if (player.transform.position.x - transform.position.x > 0)
      {
        modifier = 0.588f;
      }
      else
      {
        modifier = -0.531f;
      }

      snapPosition = new Vector3(transform.position.x + modifier, player.transform.position.y, player.transform.position.z);
    }

    // The move happens only if the spot is free of other colliders, ignoring both characters and
    // the camera.
    if (PlayerControllerv1.IsPositionAvailable(snapPosition,
      ~LayerMask.GetMask(LayerHelper.MagicalForm, LayerHelper.Camera, LayerHelper.Player),
      QueryTriggerInteraction.Ignore))
    {
      player.transform.position = snapPosition;
      return true;
    }

    player.OnInteractUnable.Invoke();
    return false;
  }
}
