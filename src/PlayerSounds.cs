/*
 * Turns player controller events into Wwise calls through AkSoundEngine, posting named events on
 * this GameObject. Start finds the PlayerControllerv1 on this object or a parent and subscribes
 * handlers to its events and to EventManager's interactable event. Several controller events share
 * one handler; for example, both the forced and normal magical entry events post the same enter
 * sound. Update sets the global "Move_States" state to run or walk on every frame. Public methods
 * not subscribed here, such as FootstepPlay, RopeClimbPlay and the ground switches, run only when
 * called from elsewhere.
 */
using UnityEngine;

public class PlayerSounds : MonoBehaviour
{
   private PlayerControllerv1 controller;

   // Use this for initialization
   void Start ()
   {
      controller = GetComponentInParent<PlayerControllerv1>();

      controller.OnNormalJump += JumpPlay;
      controller.OnWallJump += WallJumpPlay;
      controller.OnLanded += LandPlay;
      controller.OnWallSlide += WallSlideStart;
      controller.OnWallSlideEnd += WallSlideEnd;
      controller.OnMagicalForceEnter += MagicFormEnter;
      controller.OnMagicalEnter += MagicFormEnter;
      controller.OnMagicalExitSound += MagicFormExit;
      controller.OnMagicalForceExit += MagicFormExit;
      controller.OnMagicalFormWallPassSuccess += MagicFormWallPass;
      controller.OnClimbDownwardStateEnter += ClimbDownStart;
      // Climbing upward, idling and leaving the rope all post the rope-slide end event; only
      // downward climbing posts the start.
      controller.OnClimbUpwardStateEnter += ClimbDownEnd;
      controller.OnClimbIdleStateEnter += ClimbDownEnd;
      controller.OnClimbExit += ClimbDownEnd;
      controller.OnSlopeSlideExit += SlopeSlideEnd;
      controller.OnSlopeSlideEnter += SlopeSlideStart;

      EventManager.instance.OnInteractableStart += OnInteractableStart;

      controller.OnPullStateEnter += PullPushStart;
      controller.OnPushStateEnter += PullPushStart;
      controller.OnPullPushExit += PullPushEnd;
      controller.OnPullPushBlocked += PullPushEnd;
      controller.OnPullPushIdleStateEnter += PullPushEnd;
   }

   private void Update()
   {
      // Pulling or pushing counts as walking for the sound state, even while IsRunning is true.
      if (controller.IsRunning && ! controller.IsOnPullPush())
      {
         AkSoundEngine.SetState("Move_States", "RunState");
      }
      else
      {
         AkSoundEngine.SetState("Move_States", "WalkState");
      }
   }

   public void OnInteractableStart(string animName, float duration)
   {
      // Every subscriber receives this event, so only the instance whose controller is the active
      // one plays gnaw or dig. Any other animation name posts nothing.
      if (controller == GameSceneManager.instance.GetActivePlayerController())
      {
         if (animName == "gnawStart")
         {
            AkSoundEngine.PostEvent("Gnaw", gameObject);
         }
         else if (animName == "digStart")
         {
            AkSoundEngine.PostEvent("Dig", gameObject);
         }
      }
   }

   public void RopeClimbPlay()
   {
      AkSoundEngine.PostEvent("RopeClimb", gameObject);
   }

   public void FootstepPlay()
   {
      AkSoundEngine.PostEvent("FootStep", gameObject);
   }

   public void JumpPlay()
   {
      AkSoundEngine.PostEvent("Jump", gameObject);
   }

   public void WallJumpPlay()
   {
      AkSoundEngine.PostEvent("WallJump", gameObject);
   }

   /// <summary>
   /// hardFall is ignored, and every landing posts the same event.
   /// </summary>
   public void LandPlay(bool hardFall)
   {
      AkSoundEngine.PostEvent("Land", gameObject);
   }

   public void WallSlideStart()
   {
      AkSoundEngine.PostEvent("WallSlideStart", gameObject);
   }

   public void WallSlideEnd()
   {
      AkSoundEngine.PostEvent("WallSlideEnd", gameObject);
   }

   public void MagicFormEnter()
   {
      AkSoundEngine.PostEvent("MagicFormEnter", gameObject);
   }

   public void MagicFormExit()
   {
      AkSoundEngine.PostEvent("MagicFormExit", gameObject);
   }

   public void ClimbDownStart()
   {
      AkSoundEngine.PostEvent("RopeSlideStart", gameObject);
   }

   public void ClimbDownEnd()
   {
      AkSoundEngine.PostEvent("RopeSlideEnd", gameObject);
   }

   public void SlopeSlideStart()
   {
      AkSoundEngine.PostEvent("SlopeSlideStart", gameObject);
   }

   public void SlopeSlideEnd()
   {
      AkSoundEngine.PostEvent("SlopeSlideEnd", gameObject);
   }

   public void MagicFormWallPass()
   {
      AkSoundEngine.PostEvent("MagicFormWallPass", gameObject);
   }

   // WATER AND GROUND

   private void FootstepSwitch(string switchName)
   {
      // The switch is set on this GameObject, so it changes the footstep material only for sounds
      // posted from here.
      AkSoundEngine.SetSwitch("FootstepMaterial", switchName, gameObject);
   }

   public void SwitchGroundToWater()
   {
      FootstepSwitch("Water");
   }

   public void SwitchGroundToSolid()
   {
      // Solid ground uses the material name held by GameSceneManager as the switch value.
      FootstepSwitch(GameSceneManager.instance.GroundSoundMaterial);
   }

   public void PullPushStart()
   {
      // Event names are the prefix followed by the controller's current material name. The end
      // event is always posted first; the start follows only when movement is not locked, so a
      // locked pull or push produces only the end.
      AkSoundEngine.PostEvent("PullPushEnd" + controller.GetPullPushSoundMaterial(), gameObject);
      if (! controller.IsPullPushMovementLocked())
      {
         AkSoundEngine.PostEvent("PullPushStart" + controller.GetPullPushSoundMaterial(), gameObject);
      }
   }

   public void PullPushEnd()
   {
      AkSoundEngine.PostEvent("PullPushEnd" + controller.GetPullPushSoundMaterial(), gameObject);
   }
}
