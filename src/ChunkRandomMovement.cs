/*
 * Jitters an object sideways around the x position it had when StartRandomMove was called, using a
 * TimeManager timer. The timer is cancelled when the object is disabled.
 */
using UnityEngine;

public class ChunkRandomMovement : MonoBehaviour 
{
    public float randDistance;
    private MiniTimer moveTimer;

    public void StartRandomMove() 
    {
        var startLoc = transform.position.x;

        // During the 0.1 duration, the update delegate picks a fresh offset in [-randDistance,
        // randDistance] on each call. The complete delegate then puts the object back at startLoc,
        // so y and z are never changed.
        moveTimer = TimeManager.instance.StartTimer(0.1f, delegate () {
            var randXMove = Random.Range(-randDistance, randDistance);
            transform.position = new Vector3(startLoc + randXMove, transform.position.y, transform.position.z);
        },
          delegate () {
              transform.position = new Vector3(startLoc, transform.position.y, transform.position.z);
          },
          "ChunkRandomMovement",
          false
        );
    }

    void OnDisable() 
    {
        // Only this chunk's timer is cancelled; the other chunks keep moving.
        TimeManager.instance.CancelTimer(moveTimer);
    }
    
}
