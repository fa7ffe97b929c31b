/*
 * A component whose trigger-enter handler takes the entering collider and runs no code.
 */
using UnityEngine;

public class KillZone : MonoBehaviour
{
   public void OnTriggerEnter(Collider coll)
    {
    }
}
