/*
 * While this rigidbody stays in contact with any collider, checks the first contact normal and may
 * tell the active player's controller to remove this body from its pull/push targets. Removal
 * happens when the player moves the way it faces and the normal is nearly horizontal (|x| > 0.9).
 * It also happens when this body is the current target and the normal's y is below -0.9.
 */
using UnityEngine;

public class TestCollisionNormals : MonoBehaviour
{
   private Rigidbody _rb;

	// Use this for initialization
	void Start ()
   {
      _rb = GetComponent<Rigidbody>();
	}

   protected void OnCollisionStay(Collision col)
   {
      var controller = GameSceneManager.instance.GetActivePlayerController();

      // The left and right branches act the same: a near-horizontal normal on either side removes
      // the body, as long as the movement direction matches facing.
      if (controller.NormalizedXMovement < 0)
      {
         if (controller.FacingLeft)
         {
            if (col.contacts[0].normal.x < -0.9f)
               controller.RemovePullPushTargetFromList(_rb);
            else if (col.contacts[0].normal.x > 0.9f)
               controller.RemovePullPushTargetFromList(_rb);
         }
      }
      else if (controller.NormalizedXMovement > 0)
      {
         if (! controller.FacingLeft)
         {
            if (col.contacts[0].normal.x < -0.9f)
               controller.RemovePullPushTargetFromList(_rb);
            else if (col.contacts[0].normal.x > 0.9f)
               controller.RemovePullPushTargetFromList(_rb);
         }
      }

      // This check runs whatever the movement, but only for the controller's current target.
      if (_rb == controller.PullPushTarget)
      {
         if (col.contacts[0].normal.y < -0.9f)
            controller.RemovePullPushTargetFromList(_rb);
      }

   }

   protected void OnCollisionEnter(Collision col)
   {

   }


    // Update is called once per frame
    void Update () {
		
	}
}
