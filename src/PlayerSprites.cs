/*
 * Spawns dust copies at the player's feet when InstantiateRunDust is called with a step index.
 * Each copy is scaled by horizontal speed, mirrored when facing left, and destroyed through a
 * TimeManager timer after two seconds.
 */
using UnityEngine;

public class PlayerSprites : MonoBehaviour
{
   public Transform rightFoot;
   public Transform leftFoot;
   public GameObject dustAnim;

   private PlayerControllerv1 controller;

   // Use this for initialization
   void Start ()
   {
      controller = GetComponentInParent<PlayerControllerv1>();
   }

   public void InstantiateRunDust(int i)
   {
      // If any of the three references is unset, nothing is spawned.
      if (dustAnim != null && rightFoot != null && leftFoot != null)
      {
         int direction = 1;
         if (controller.FacingLeft)
            direction = -1;

         // Speed 3.5 halves the prefab's scale, speed 14 doubles it, and zero speed gives zero
         // scale.
         float scale = Mathf.Abs(controller.GetVelocity().x) / 7.0f;

         GameObject temp = null;

         // Indices 0 and 2 use the right foot and 1 and 3 the left; any other index spawns
         // nothing.
         switch (i)
         {
            case 0:
               temp = Instantiate(dustAnim, rightFoot.position, Quaternion.identity);
               break;
            case 1:
               temp = Instantiate(dustAnim, leftFoot.position, Quaternion.identity);
               break;
            case 2:
               temp = Instantiate(dustAnim, rightFoot.position, Quaternion.identity);
               break;
            case 3:
               temp = Instantiate(dustAnim, leftFoot.position, Quaternion.identity);
               break;
            default:
               break;
         }

         if (temp != null)
         {
            // Only x also takes the direction, so facing left flips the dust horizontally.
            temp.transform.localScale = new Vector3(temp.transform.localScale.x * scale * direction,
               temp.transform.localScale.y * scale, temp.transform.localScale.z * scale);

            TimeManager.instance.StartTimer(2.0f, () =>
            {
               Destroy(temp);
            });
         }
      }
   }
}
