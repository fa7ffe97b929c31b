/*
 * All three trigger handlers are empty, so entering, staying in or leaving this trigger has no
 * effect.
 */
using UnityEngine;

public class ClimbEnd : MonoBehaviour
{
  protected void OnTriggerEnter(Collider col)
  {
  }

  protected void OnTriggerExit(Collider col)
  {
  }

  private void OnTriggerStay(Collider col)
  {
  }
}
