/*
 * Breaks the parent BreakableParent when certain solid bodies enter this trigger. Objects tagged
 * PullPush0 break it when moving fast enough. Objects tagged PullPush1 do the same, but only on a
 * platform tagged RedPlatform and only while the active character is not pulling or pushing that
 * body. A barricade breaks it after a delay and is force-destroyed.
 */
using UnityEngine;

public class BreakablePlatform : MonoBehaviour
{
  public float minFallBreakMass;
  public float minRollBreakMass;

  private BreakableParent bParent;

  private void Start()
  {
    bParent = GetComponentInParent<BreakableParent>();
  }

  public void OnTriggerEnter(Collider col)
  {
    // Ignores trigger colliders, so only solid bodies can break the platform.
    if (col.isTrigger) return;
    if (col.gameObject.CompareTag(TagHelper.PullPush1))
    {
      if (gameObject.CompareTag(TagHelper.RedPlatform))
      {
        Rigidbody colBody = col.GetComponent<Rigidbody>();
        // A body the active character is moving right now never breaks the red platform.
        if (GameSceneManager.instance.GetActivePlayerController().IsOnPullPush() &&
            GameSceneManager.instance.GetActivePlayerController().PullPushTarget == colBody)
        {
          return;
        }

        // Breaks when the speed on either axis exceeds the character's ground speed: with ground
        // speed 4, a velocity of (0, -5) breaks it and (3, 3) does not.
        if (colBody.velocity.x > GameSceneManager.instance.GetActivePlayerController().MoveValues.GroundSpeed ||
          colBody.velocity.x < -GameSceneManager.instance.GetActivePlayerController().MoveValues.GroundSpeed ||
          colBody.velocity.y > GameSceneManager.instance.GetActivePlayerController().MoveValues.GroundSpeed ||
          colBody.velocity.y < -GameSceneManager.instance.GetActivePlayerController().MoveValues.GroundSpeed)
        {
            bParent.Break(col.transform.position);
        }
      }
    }
    else if (col.gameObject.CompareTag(TagHelper.PullPush0))
    {
      Rigidbody colBody = col.GetComponent<Rigidbody>();
      if (colBody.velocity.x > GameSceneManager.instance.GetActivePlayerController().MoveValues.GroundSpeed ||
        colBody.velocity.x < -GameSceneManager.instance.GetActivePlayerController().MoveValues.GroundSpeed ||
        colBody.velocity.y > GameSceneManager.instance.GetActivePlayerController().MoveValues.GroundSpeed ||
        colBody.velocity.y < -GameSceneManager.instance.GetActivePlayerController().MoveValues.GroundSpeed)
      {
        bParent.Break(col.transform.position);
      }
    }
    else if (col.gameObject.CompareTag(TagHelper.Barricade))
    {
      // Waits 0.85 seconds, then breaks from the barricade's position and removes that barricade.
      TimeManager.instance.StartTimer(0.85f, () =>
      {
        bParent.Break(col.transform.position);
        col.GetComponentInParent<Barricade>().ForceDestroy();
      }, false);
    }
  }
}
