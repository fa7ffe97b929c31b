/*
 * Reads Unity input axes and buttons each frame and turns them into movement values and calls on
 * the sibling PlayerControllerv1, and on MagicForm, MagicalProjection and BarricadeGenerator where
 * those are present. Update is one pass: it checks pause and freeze first, then handles jump,
 * walk/run, horizontal movement from keyboard or controller, vertical rope movement, and the
 * action buttons. Keyboard horizontal input is passed straight through. Controller input is ramped
 * toward ±1 and eased back to zero so that it feels like a key press and release. The
 * previous-axis fields capture the axes during a freeze so that a stale held direction can be
 * discarded when the freeze ends.
 */
using UnityEngine;

[RequireComponent(typeof(PlayerControllerv1))]
public class PlayerInput : MonoBehaviour
{
   private PlayerControllerv1 controller;
   private MagicForm magicForm;
   private BarricadeGenerator barricadeGen;
   private MagicalProjection projection;
   
   private bool walkButtonPressed;
   private bool analogPress;

   /// <summary>
   /// Axis magnitudes at or below this count as no input.
   /// </summary>
   private float axisThreshold = 0.01f;
   /// <summary>
   /// A controller stick pushed past this magnitude counts as one arrow press. It must fall back to
   /// this magnitude or below before another press can register.
   /// </summary>
   private float analogResetPressTreshold = 0.8f;
   /// <summary>
   /// Latch that allows one analog arrow press per push of the stick. It closes after a press and
   /// reopens when the stick returns to the threshold or below.
   /// </summary>
   private bool enterOnce = true;

   private float previousHorizontalAxis;
   private float currentHorizontalAxis;

   private float previousVerticalAxis;
   private float currentVerticalAxis;

   private bool blockInput;

   // Use this for initialization
   void Start()
   {
      controller = GetComponent<PlayerControllerv1>();
      magicForm = GetComponent<MagicForm>();
      projection = GetComponent<MagicalProjection>();
      barricadeGen = GetComponent<BarricadeGenerator>();
   }

   // Update is called once per frame
   void Update()
   {
      // While paused nothing is read, so the controller keeps last frame's movement values.
      if (GameSceneManager.instance.isGamePaused) return;
      
      // Attempt to freeze all player input if needed
      if ( controller.IsInputFreeze() )
      {
         blockInput = true;

         // Captures the axes during the freeze so the first unfrozen frame has something to
         // compare against.
         previousHorizontalAxis = Input.GetAxis("Horizontal");
         previousVerticalAxis = Input.GetAxis("Vertical");

         controller.NormalizedXMovement = 0;
         controller.NormalizedYMovement = 0;

         return;
      }
      else if ( blockInput && ! controller.IsInputFreeze() )
      {
         blockInput = false;

         currentHorizontalAxis = Input.GetAxis("Horizontal");
         currentVerticalAxis = Input.GetAxis("Vertical");

         // If the axis has weakened but kept its sign since the freeze, all axes are reset. For
         // example, going from 1.0 to 0.6 resets, while 0.6 to 1.0 or 1.0 to -0.5 does not.
         if (Mathf.Abs(previousHorizontalAxis) > Mathf.Abs(currentHorizontalAxis) &&
             Mathf.Sign(previousHorizontalAxis) == Mathf.Sign(currentHorizontalAxis))
         {
            Input.ResetInputAxes();
         }

         if (Mathf.Abs(previousVerticalAxis) > Mathf.Abs(currentVerticalAxis) &&
             Mathf.Sign(previousVerticalAxis) == Mathf.Sign(currentVerticalAxis))
         {
            Input.ResetInputAxes();
         }
      }

      // Character jump with Keyboard: Space OR Controller: A
      if (Input.GetButtonDown("Jump"))
      {
         controller.Jump();
      }


      // Character walk/run. 
      if (Input.GetAxis("Toggle Walk/Run") > 0.0f || controller.WalkOnly)
      {
         controller.walkButtonPressed = true;
         walkButtonPressed = true;
      }
      else if (Input.GetAxis("Toggle Walk/Run") == 0.0f)
      {
         controller.walkButtonPressed = false;
         walkButtonPressed = false;
      }


      // Move character horizontally.

      previousHorizontalAxis = Input.GetAxis("Horizontal");

      // Keyboard "Horizontal" takes priority, and the controller branches are reached only when it
      // is within the threshold.
      if (Mathf.Abs(Input.GetAxis("Horizontal")) > axisThreshold)
      {
         // Freeze previous direction
         if (controller.FreezeRight && Input.GetAxis("Horizontal") > 0) controller.NormalizedXMovement = 0f;
         else if (controller.FreezeLeft && Input.GetAxis("Horizontal") < 0) controller.NormalizedXMovement = 0f;
         else
         {
            GameSceneManager.instance.SetActiveInputDevice(GameSceneManager.InputType.keyboard);

            controller.NormalizedXMovement = Input.GetAxis("Horizontal");
            controller.IsRunning = !walkButtonPressed;

            // A discrete arrow press is sent only on the frame the button goes down, with its
            // direction taken from the axis sign.
            if (Input.GetButtonDown("Horizontal"))
            {
               if (Input.GetAxis("Horizontal") > 0)
               {
                  controller.OnRightArrowPressed();
               }
               else if (Input.GetAxis("Horizontal") < 0)
               {
                  controller.OnLeftArrowPressed();
               }
            }
         }
      }
      else if (Mathf.Abs(Input.GetAxis("Controller Horizontal")) > axisThreshold)
      {
         
         // Freeze previous direction
         if (controller.FreezeRight && Input.GetAxis("Controller Horizontal") > 0) controller.NormalizedXMovement = 0f;
         else if (controller.FreezeLeft && Input.GetAxis("Controller Horizontal") < 0) controller.NormalizedXMovement = 0f;
         else
         {
            GameSceneManager.instance.SetActiveInputDevice(GameSceneManager.InputType.controller);

            // Mimic keyboard movement with slight delay for smoother movement
            if (Input.GetAxis("Controller Horizontal") > 0.0f)
            {
               if (controller.NormalizedXMovement < 0)
               {
                  controller.NormalizedXMovement = 0;
               }

               if (controller.NormalizedXMovement < 0.967f)
               {
                  controller.NormalizedXMovement += 0.033f;
               }
               else
               {
                  controller.NormalizedXMovement = 1.0f;
               }
            }
            else if (Input.GetAxis("Controller Horizontal") < 0.0f)
            {
               if (controller.NormalizedXMovement > 0)
               {
                  controller.NormalizedXMovement = 0;
               }

               if (controller.NormalizedXMovement > -0.967f)
               {
                  controller.NormalizedXMovement -= 0.033f;
               }
               else
               {
                  controller.NormalizedXMovement = -1.0f;
               }
            }

            if (walkButtonPressed)
            {
               controller.IsRunning = false;
            }
            else
            {
               controller.IsRunning = true;
            }

            // Past the threshold with the latch open, a press registers. At or under the
            // threshold, the latch reopens. Past the threshold with the latch closed (stick still
            // held), nothing happens.
            if (Mathf.Abs(Input.GetAxis("Controller Horizontal")) > analogResetPressTreshold && enterOnce)
            {
               analogPress = true;
            }
            else if (Mathf.Abs(Input.GetAxis("Controller Horizontal")) <= analogResetPressTreshold)
            {
               enterOnce = true;
               analogPress = false;
            }
            else
            {
               analogPress = false;
            }

            if (analogPress)
            {
               if (Input.GetAxis("Controller Horizontal") > 0.0f)
               {
                  controller.OnRightArrowPressed();  
                  enterOnce = false;
               }
               else if (Input.GetAxis("Controller Horizontal") < 0.0f)
               {
                  controller.OnLeftArrowPressed();
                  enterOnce = false;
               }
            }
         }
      }
      else if (Mathf.Abs(Input.GetAxis("Controller Horizontal")) <= axisThreshold)
      {
         // Mimic keyboard release with slight delay for smoother movement
         if (controller.NormalizedXMovement < -0.1f)
         {
            controller.NormalizedXMovement += 0.08f;
         }
         else if (controller.NormalizedXMovement > 0.1f)
         {
            controller.NormalizedXMovement -= 0.08f;
         }
         else
         {
            controller.NormalizedXMovement = 0;
         }
      }
      else
      {
         controller.NormalizedXMovement = 0;
      }

      previousVerticalAxis = Input.GetAxis("Vertical");

      // Move character upwards / downwards when attached to a rope.
      if (Mathf.Abs(Input.GetAxis("Vertical")) > axisThreshold)
      {
         // The rope axis is taken directly, with no ramp.
         controller.NormalizedYMovement = Input.GetAxis("Vertical");
      }
      else
      {
         controller.NormalizedYMovement = 0;
      }

      // Interact
      if (Input.GetButtonDown("Interact") && EventManager.instance.OnInteract != null)
      {
         EventManager.instance.OnInteract();
      }

      // Barricade
      if (GameSceneManager.instance.barricadeActive && Input.GetButtonDown("Barricade"))
      {
         barricadeGen.Barricade();
      }

      // Item hold
      if (Input.GetAxis("ItemHold") >= 0.8f)
      {
         controller.ItemHoldStart();
      }
      else
      {
         controller.ItemHoldEnd();
      }

      // Magical FormActivationState
      if (GameSceneManager.instance.magicalFormActive)
      {
         // magicalFormAxisInUse is a shared latch on GameSceneManager, so holding the axis at 1
         // enters only once. The latch reopens only when the axis returns exactly to 0. Entering
         // the form exits the projection in the same frame.
         if (Input.GetAxis("MagicalFormEnter") == 1 && !GameSceneManager.instance.magicalFormAxisInUse)
         {
            if (magicForm)
               magicForm.Enter();
            if (projection)
               projection.Exit();
            GameSceneManager.instance.magicalFormAxisInUse = true;
         }
         if (Input.GetAxis("MagicalFormEnter") == 0.0f)
         {
            GameSceneManager.instance.magicalFormAxisInUse = false;
         }
      }
      
      // Magical Wall Pass
      if (Input.GetButtonDown("PassWall") && projection)
      {
         controller.PassWall();
      }

      // RestartFromCheckpoint
      if (Input.GetAxis("RestartFromCheckpoint") >= 0.8f)
      {
         controller.RestartFromCheckpoint();
      }
   }
}
