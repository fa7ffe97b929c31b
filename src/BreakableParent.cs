/*
 * Shatters a breakable object. Break turns off its child box colliders, stops and clears its child
 * particles, and explodes each child FracturedObject from the given point with explosionForce. It
 * then marks a DynamicSave, if there is one, as disabled after save, and posts the Break sound.
 * ForceBreak runs the same steps from the preset forceBreakVector.
 */
using UnityEngine;

public class BreakableParent : MonoBehaviour
{
  public float explosionForce;
  public Vector3 forceBreakVector;
  
  public void Break(Vector3 breakVec)
  {
    Collider[] cols = GetComponentsInChildren<BoxCollider>();
    foreach (Collider col in cols)
    {
      col.enabled = false;
    }

    ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>();
    foreach (ParticleSystem particle in particles)
    {
      particle.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
    }
      
    FracturedObject[] frags = GetComponentsInChildren<FracturedObject>();
    foreach (FracturedObject frag in frags)
    {
      frag.Explode(breakVec, explosionForce);
    }

    DynamicSave saveOnBreak = GetComponent<DynamicSave>();
    if (saveOnBreak != null)
    {
      GetComponent<DynamicSave>().SetEnabledAfterSave(false);
    }
    AkSoundEngine.PostEvent("Break", gameObject);
  }

  public void ForceBreak()
  {
    Break(forceBreakVector);
  }
}
