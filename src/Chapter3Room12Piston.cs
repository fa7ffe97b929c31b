/*
 * A player-killing piston that rides elevators. Each physics step it casts 0.05 down from
 * bottomCheck onto the dynamic environment layers. On an elevator that has a DynamicObjectTracker,
 * it turns off gravity and adds the tracker's displacement to its own position. With nothing
 * below, it turns gravity back on before the base step runs.
 */
using UnityEngine;

public class Chapter3Room12Piston : PlayerKiller
{
  public Transform bottomCheck;
  protected DynamicObjectTracker _movingPlatform;

  protected override void FixedUpdate()
  {
    RaycastHit bottomCheckHit = new RaycastHit();
    Physics.Raycast(bottomCheck.position, Vector3.down, out bottomCheckHit, 0.05f,
      LayerMask.GetMask(LayerHelper.DynamicEnvironment, LayerHelper.DynamicEnvironment2),
      QueryTriggerInteraction.Ignore);
    // A hit that is not a tracked elevator leaves gravity as it was.
    if (bottomCheckHit.collider != null)
    {
      _movingPlatform = bottomCheckHit.collider.gameObject.GetComponent<DynamicObjectTracker>();
      if (_movingPlatform != null && bottomCheckHit.collider.gameObject.GetComponent<SFElevator>())
      {
        _rb.useGravity = false;
        transform.position += _movingPlatform.displacement;
      }
    }
    else
    {
      _rb.useGravity = true;
      _movingPlatform = null;
    }
    base.FixedUpdate();
  }
}
