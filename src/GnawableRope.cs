/*
 * A rope that breaks after a delay. Break waits the given seconds in a coroutine, then turns off
 * the child box colliders and explodes each child FracturedObject from the world origin with
 * explosionForce; it posts no sound.
 */
using System.Collections;
using UnityEngine;

public class GnawableRope : MonoBehaviour
{
  public float explosionForce;
  
  public void Break(float delay)
  {
    StartCoroutine(BreakCoroutine(delay));
  }

  private IEnumerator BreakCoroutine(float delay)
  {
    yield return new WaitForSeconds(delay);
    Break();
  }

  private void Break()
  {
    Collider[] cols = GetComponentsInChildren<BoxCollider>();
    foreach (Collider col in cols)
    {
      col.enabled = false;
    }
      
    FracturedObject[] frags = GetComponentsInChildren<FracturedObject>();
    foreach (FracturedObject frag in frags)
    {
      frag.Explode(Vector3.zero, explosionForce);
    }
  }
}
