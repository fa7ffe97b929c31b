/*
 * Drives the Animator on the player's model from the player controller on the same GameObject. On
 * each physics step, FixedUpdate copies the controller's velocity and movement-state queries into
 * Animator parameters. It also mirrors the model along its local Z axis when the player faces
 * left. One-off moments such as lever pulls, magic transitions, cutscenes, deaths and interactions
 * arrive as events subscribed in Start and become triggers, bools or integers. Some handlers also
 * freeze the controller's input for the length of the animation.
 */
using UnityEngine;

public class PlayerAnimationHandler : MonoBehaviour
{
	PlayerControllerv1 _controller;
	Animator _anim;
	Transform _model;

	// Use this for initialization
	void Start ()
	{
		// The controller must sit on this same GameObject, while the Animator is looked up on this
		// object or its children; the Animator's transform is the one mirrored for facing.
		_controller = gameObject.GetComponent<PlayerControllerv1> ();
		_anim = transform.GetComponentInChildren<Animator> ();
		_model = _anim.transform;
		_controller.OnMagicalEnter += OnMagicalEnter;
		_controller.OnMagicalForceEnter += OnMagicalForceEnter;
		_controller.OnMagicalExit += OnMagicalExit;
		_controller.OnMagicalForceExit += OnMagicalForceExit;
		_controller.OnMagicalFormForceEnter += OnMagicalFormForceEnter;

		// These events come from the shared EventManager instance rather than this player's
		// controller, so their handlers check for the active player before acting.
		EventManager.instance.OnInteractableStart += OnInteractableStart;
		EventManager.instance.OnDieStateStart += OnDieStateStart;

		_controller.OnLeverStart += OnLeverStart;
		_controller.OnLeverIncrease += OnLeverIncrease;
		_controller.OnLeverDecrease += OnLeverDecrease;

		_controller.OnLedgeHold += OnLedgeHold;
		_controller.OnLedgeClimb += OnLedgeClimb;

		_controller.OnRestartFromCheckpoint += OnRestartFromCheckpoint;
		_controller.OnChapter2CutsceneStart += OnChapter2CutsceneStart;
		_controller.OnChapter2CutsceneEnd += OnChapter2CutsceneEnd;
		_controller.OnChapter3CutsceneStart += OnChapter3CutsceneStart;
		_controller.OnChapter3CutsceneEnd += OnChapter3CutsceneEnd;

		_controller.OnChapter4ClimbStart += OnChapter4ClimbStart;
		_controller.OnChapter4AscendStart += OnChapter4AscendStart;
		_controller.OnChapter4FallStart += OnChapter4FallStart;

		_controller.OnLedgeClimbUnable += OnLedgeClimbUnable;
		_controller.OnInteractUnable += OnInteractUnable;
		_controller.OnBarricade += OnBarricade;
		_controller.OnLanded += OnLanded;
	}

	void OnDestroy(){
		// Only the EventManager subscriptions are removed here; the controller subscriptions are
		// on a component of this same GameObject.
		EventManager.instance.OnInteractableStart -= OnInteractableStart;
		EventManager.instance.OnDieStateStart -= OnDieStateStart;
	}

	void FixedUpdate(){
		// Signed values give direction and the Mag variants carry the absolute value, e.g. a
		// velocity of (-3, 2) gives velocityX -3 and velocityXMag 3.
		_anim.SetFloat ("velocityX", _controller.GetVelocity().x);
		_anim.SetFloat ("velocityY", _controller.GetVelocity().y);
		_anim.SetFloat ("velocityXMag", Mathf.Abs(_controller.GetVelocity().x));
		_anim.SetFloat ("velocityYMag", Mathf.Abs(_controller.GetVelocity().y));
		_anim.SetBool ("isWalk", _controller.walkButtonPressed);
		_anim.SetBool ("isInAir", _controller.IsInAir ());
		_anim.SetBool ("isJumping", _controller.IsJumping ());
		_anim.SetBool ("isFalling", _controller.IsFalling ());
		_anim.SetBool ("isOnGround", _controller.IsOnGround ());
		_anim.SetBool ("isOnGroundState", _controller.IsOnGroundState ());
		_anim.SetBool ("isOnSlopeSlide", _controller.IsOnSlopeSliding ());
		_anim.SetBool ("isOnBump", _controller.IsOnBump ());
		_anim.SetBool ("isOnPullPush", _controller.IsOnPullPush ());
		_anim.SetBool ("isOnPull", _controller.IsOnPull ());
		_anim.SetBool ("isOnPush", _controller.IsOnPush ());
		_anim.SetBool ("isOnLedge", _controller.IsOnLedge ());
		_anim.SetBool ("isOnLedgeHold", _controller.IsOnLedgeHold ());
		_anim.SetBool ("isOnLedgeClimb", _controller.IsOnLedgeClimb ());
		_anim.SetBool ("isOnLedgeDown", _controller.IsOnLedgeDown ());
		_anim.SetBool ("isOnWallHold", _controller.IsOnWallHold ());
		_anim.SetBool ("isOnWallSlide", _controller.IsOnWallSliding ());
		_anim.SetBool ("isOnClimb", _controller.IsOnClimb ());
		_anim.SetBool ("isOnClimbUp", _controller.IsOnClimbUp ());
		_anim.SetBool ("isOnClimbDown", _controller.IsOnClimbDown ());
		_anim.SetBool ("isOnLever", _controller.IsOnLever ());

		// Negative Z scale mirrors the model instead of rotating it; X and Y are forced to 1, so
		// any other scale on the model is overwritten every step.
		_model.localScale = new Vector3 (1f, 1f, _controller.FacingLeft ? -1 : 1);
	}

	void OnLedgeHold (bool b){
		_anim.SetBool ("ledgeHoldHang", b);
	}

	void OnLedgeClimb (bool b){
		_anim.SetBool ("ledgeClimbSlow", b);
	}

	void OnLeverStart(SFLever lever){
		// A two-state lever in state 2 is sent as position 3; every other case passes currentState
		// through unchanged, e.g. a three-state lever in state 2 gives 2.
		if (lever.stateCount == 2 && lever.currentState == 2){
			_anim.SetInteger ("leverPosition", 3);
		} else {
			_anim.SetInteger ("leverPosition", lever.currentState);
		}
	}
	void OnLeverIncrease(SFLever lever){
		// isLeverFull is true only for two-state levers, and isLeverDec tells the shared
		// leverChange trigger which direction to play.
		_anim.SetBool ("isLeverFull", lever.stateCount == 2);
		_anim.SetBool ("isLeverDec", false);
		_anim.SetTrigger ("leverChange");
	}

	void OnLeverDecrease(SFLever lever){
		_anim.SetBool ("isLeverFull", lever.stateCount == 2);
		_anim.SetBool ("isLeverDec", true);
		_anim.SetTrigger ("leverChange");
	}

	void OnInteractableStart (string animName, float duration)
	{

		// Only the active player reacts, so another player in the scene neither animates nor has
		// its input frozen; animName names a second trigger fired together with interact.
		if (_controller == GameSceneManager.instance.GetActivePlayerController ()) {
			_anim.SetTrigger ("interact");
			_anim.SetTrigger (animName);
			_controller.InputFreezeForSeconds (duration);
		}

			
		
	}

	void OnDieStateStart (string evtName){
		// The same active-player check applies here; evtName is set as a second trigger alongside
		// die.
		if (_controller == GameSceneManager.instance.GetActivePlayerController ()) {
			_anim.SetTrigger ("die");
			_anim.SetTrigger (evtName);
		}
	}

	void OnMagicalEnter (){
		_anim.SetTrigger ("magicEnter");
		_anim.SetBool ("magicForced", false);
	}

	void OnMagicalForceEnter (){
		_anim.SetTrigger ("magicEnter");
		_anim.SetBool ("magicForced", true);
	}

	void OnMagicalExit (){
		// An enter trigger that has not been consumed yet is cleared so it cannot fire after the
		// exit.
		_anim.ResetTrigger ("magicEnter");
		_anim.SetTrigger ("magicExit");
		_anim.SetBool ("magicForced", false);
	}

	void OnMagicalForceExit (){
		_anim.ResetTrigger ("magicEnter");
		_anim.SetTrigger ("magicExit");
		_anim.SetBool ("magicForced", true);
	}

	void OnMagicalFormForceEnter (){
		_anim.SetTrigger ("magicalForceEnterStart");
	}

	void OnRestartFromCheckpoint(){
		_anim.SetTrigger ("restart");
	}

	void OnChapter2CutsceneStart (){
		_anim.SetTrigger ("chapter2CutsceneStart");
	}

	void OnChapter2CutsceneEnd (){
		_anim.SetTrigger ("chapter2CutsceneEnd");
	}

	void OnChapter3CutsceneStart (){
		_anim.SetTrigger ("chapter3CutsceneStart");
	}

	void OnChapter3CutsceneEnd (){
		_anim.SetTrigger ("chapter3CutsceneEnd");
	}

	/// <summary>
	/// Not subscribed in Start; other code calls this directly, like OnWave and the casual walk
	/// methods below.
	/// </summary>
	public void OnChapter3CutsceneWoah (){
		_anim.SetTrigger ("chapter3CutsceneWoah");
	}

	void OnChapter4ClimbStart (){
		_anim.SetTrigger ("endGameStart");
	}

	void OnChapter4AscendStart (){
		_anim.SetTrigger ("backHome");
	}

	void OnChapter4FallStart (){
		_anim.SetTrigger ("endGameFall");
	}

	void OnLedgeClimbUnable(bool b){
		// False actively clears a pending ledgeUnable trigger rather than just leaving it set.
		if (b)
			_anim.SetTrigger ("ledgeUnable");
		else
			_anim.ResetTrigger ("ledgeUnable");
	}

	void OnInteractUnable(){
		_anim.SetTrigger ("interactFail");
	}

	void OnBarricade (){
		_anim.SetTrigger ("barricade");
		// Input freezes for a fixed 1.5 seconds here, unlike interactions, which take their
		// duration from the event.
		_controller.InputFreezeForSeconds (1.5f);
	}

	public void OnWave (){
		_anim.SetTrigger ("wave");
	}

	void OnLanded(bool hardFall){
		// The flag is set on every landing, so a soft landing resets it to false.
		_anim.SetBool ("hardFall", hardFall);
	}

	public void CasualWalkStart(){
		_anim.SetTrigger ("casualWalkEnter");
	}

	public void CasualWalkEnd(){
		_anim.SetTrigger ("casualWalkExit");
	}

	public static int exitctr = 0;
}
