/*
 * Drives a 2D character body through a CharacterController as a state machine over MotorState.
 * Each FixedUpdate, unless Freeze is set, counts down frame timers, then runs up to
 * NumOfIterations passes: carry the body with a tracked moving object, build _velocity in
 * UpdateVelocity, apply it in MoveMotor, then probe the surroundings and pick the next state in
 * UpdateState. The probe results in CollidingAgainst, _collidersAgainst and _colliderNormals are
 * shared by every later check in the same step and by the next step's velocity code. ChangeState
 * is the only writer of CurrentState and fires the exit and enter Action callbacks that other
 * components subscribe to. Public methods let input, animation events and scene scripts start
 * jumps, pull/push, climbing, levers, ledge moves and scripted teleports.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class PlayerControllerv1 : MonoBehaviour {
	/// <summary>
	/// Bit set built by CheckSurroundings, one bit per probe that found a collider; the
	/// DirectionSlopeDown probe has no bit and is read only through its stored normal.
	/// </summary>
	[Flags]
	public enum CollidedSurface {
		None			= 0,
		Ground  		= 1 << 0,
		LeftWall   		= 1 << 1,
        RightWall      	= 1 << 2,
		Ceiling      	= 1 << 3,
		SlopeLeft    	= 1 << 4,
		SlopeRight  	= 1 << 5
	}

	/// <summary>
	/// IsOnGround counts PullPushIdle, Pull, Push, OnBump, SlopeSlide and OnLever as grounded, so
	/// they share the ground velocity branch in SetVelocity, while IsOnGroundState is true only for
	/// OnGround.
	/// </summary>
	public enum MotorState {
        OnGround,
		Jumping, //Controller
		Falling, //Controller
		WallSliding, //Controller
		OnLedge, //Controller
        OnWallHold, //Controller
		LedgeClimb, //Controller
		LedgeDown, //Controller
		OnBump,
		PullPushIdle, //Controller+Behaviour
		Pull, //Controller
        Push, //Controller
		ClimbIdle, //Controller
		ClimbDown, //Controller
		ClimbUp, //Controller
		OnLever, //Controller+Behaviour(lever)
		SlopeSlide
	}

    [Serializable]
	public class MoveParams {
		/// <summary>
		/// Besides walking speed, this is the climbing speed and the horizontal speed above which a
		/// breakable platform underfoot is broken in SetVelocity.
		/// </summary>
		public float GroundSpeed = 6;
		public float RunSpeed = 8;
		public float PullPushSpeed = 2;
	}

	[Serializable]
	public class JumpParams {
		public bool ChangeDirectionInAir;
		public bool EnableJumps = true;
		public bool EnableWallJumps = true;
        /// <summary>
        /// Turned into a launch speed by CalculateJumpVelocity for ground, air and wall jumps
        /// alike.
        /// </summary>
        public float JumpHeight = 1.5f;
        public float MaxAirSpeed = 4;
		public float MaxAirSpeedWalking = 2;
        public float AirStopDistance = 0.2f;
        /// <summary>
        /// Compared with _airJumpCount, which UpdateState resets to 0 in any state other than
        /// Jumping or Falling, so touching a wall or ledge restores the air jumps.
        /// </summary>
        public int NumOfAirJumps = 1;
        /// <summary>
        /// Terminal fall speed: gravity pushes _velocity.y toward -FallSpeed and a faster fall is
        /// slowed back to it.
        /// </summary>
        public float FallSpeed = 16;
		/// <summary>
		/// Landing with fallTime at or above this value sets BehaviouralFreeze and reports
		/// OnLanded(true); fallTime grows only while gravity is still accelerating the body.
		/// </summary>
		public float HardFallMinTime = 5;
	}

	[Serializable]
	public class PhysicParams {
        /// <summary>
        /// Length of the side and ground casts and radius of the overlap spheres used by the
        /// wall-hold and ledge checks.
        /// </summary>
        public float ColliderCheckDistance = 0.04f;
        /// <summary>
        /// Smallest gap kept to a wall or ceiling: if a hit is closer, the body is pushed back by
        /// the difference, so a hit 0.005 away with 0.02 here moves it 0.015 away.
        /// </summary>
        public float ColliderTouchDistance = 0.02f;
		/// <summary>
		/// Lowers the origin of the ground and slope probes, sets the half-height of the side box
		/// casts and lengthens the ceiling cast.
		/// </summary>
		public float CheckGroundOffset = 0.25f;
		/// <summary>
		/// Scales Physics.gravity.y; with the default -9.81 and 4 the body accelerates downward at
		/// 39.24 per unit time.
		/// </summary>
		public float GravityMultiplier = 4;

	}

	[Serializable]
	public class SlopeParams {
		public float slopeCheckDistance = 0.2f;
		/// <summary>
		/// Degrees, compared with Vector3.Angle between a probe normal and up; steeper surfaces
		/// start slope sliding or block uphill walking in GetMovementDir.
		/// </summary>
		public int maxSlopeAngle = 35;
		/// <summary>
		/// Speed along the slope tangent while in SlopeSlide.
		/// </summary>
		public float slideSpeed = 2f;
		public float maxPullPushAngle = 25f;
	}

    [Serializable]
    public class WallParams {
        /// <summary>
        /// Converted to a frame count when a wall hold starts; once _wallHoldFrames drops below 0
        /// the hold becomes a slide or a fall.
        /// </summary>
        public float WallHoldDuration = 0;
		public bool EnableLedgeHold = true;
        public bool EnableWallHold = true;
        public bool EnableWallSliding = true;
        public float WallSlideSpeed = 5f;
		/// <summary>
		/// Slide acceleration is WallSlideSpeed divided by this value, so 5 and 3 give about 1.67
		/// per unit time; 0 makes the slide start at full speed.
		/// </summary>
		public float TimeToReachMaxWallSlideSpeed = 3f;
		/// <summary>
		/// Wall jumps stay disabled for this long after entering a wall hold (see
		/// preventWallJumpSpam).
		/// </summary>
		public float WallHoldJumpDelay = 0.5f;
		[Range(0, 90)]
        public float WallJumpAngle = 70;
        /// <summary>
        /// Scales the wall jump launch speed; see HandleJumping for a worked value.
        /// </summary>
        public float WallJumpMultiplier = 0.3f;
		/// <summary>
		/// Length of the movement lock after a wall jump, during which input steering and facing
		/// changes are ignored.
		/// </summary>
		public float IgnoreMovementAfterJump = 0.2f;
    }
	
	/// <summary>
	/// Together with DynamicEnvLayerMask this forms _collisionMask, which every probe cast uses.
	/// </summary>
	public LayerMask StaticEnvLayerMask;
	/// <summary>
	/// Also decides which ground counts as moving: a tracked object on these layers carries the
	/// body in FixedUpdate.
	/// </summary>
	public LayerMask DynamicEnvLayerMask;
	/// <summary>
	/// Snapshot taken in Start and restored by ResetDynamicEnvLayerMask.
	/// </summary>
	private LayerMask InitialDynamicEnvLayerMask;
	[HideInInspector]
	public bool walkButtonPressed;
	
	public MoveParams	MoveValues		= new MoveParams();
	public JumpParams	JumpValues		= new JumpParams();
	public PhysicParams PhysicValues    = new PhysicParams();
	public SlopeParams  SlopeValues     = new SlopeParams();
    public WallParams   WallValues      = new WallParams();
	public Transform cameraFollowBone;
	
	/*
	 * State change player behaviors
	*/
	 // Jump start
    public Action OnJump;
    public Action OnJumpEnd;
    public Action OnFalling;
    public Action OnAirJump;
    public Action OnNormalJump;
	public Action OnWallJump;
	/// <summary>
	/// Argument is true for a hard landing (fallTime at or above HardFallMinTime).
	/// </summary>
	public Action<bool> OnLanded;
	// Wall Hold
    public Action OnWallHold;
	public Action OnWallSlide;
    public Action OnWallSlideEnd;
	// Ledge
	public Action<bool> OnLedgeHold;
	/// <summary>
	/// Argument is a random choice made in ChangeState, true about 40 percent of the time.
	/// </summary>
	public Action<bool> OnLedgeClimb;
	public Action<bool> OnLedgeClimbEnd;
	// Bump
	public Action OnBumpStateEnter;
	public Action OnBumpStateExit;
	// Pull/Push
	public Action OnPullStateEnter;
	public Action OnPushStateEnter;
	public Action OnPullPushIdleStateEnter;
	public Action OnPullPushExit;
	public Action OnPullPushBlocked;
	// Climb
	public Action OnClimbUpwardStateEnter;
	public Action OnClimbDownwardStateEnter;
	public Action OnClimbIdleStateEnter;
	public Action OnClimbExit;
	// Magic
    public Action<Collider> OnCollidedSurfaceChanged;
    public Action OnMagicalEnter;
    public Action OnMagicalForceEnter;
    public Action OnMagicalExit;
    public Action OnMagicalForceExit;	
	public Action OnMagicalExitSound;
    public Action<PassableWall> OnMagicalFormWallPass;
    public Action OnMagicalFormWallPassSuccess;
    public Action OnMagicalFormForceEnter;
	public Action OnSlopeSlideEnter;
	public Action OnSlopeSlideExit;
	//Lever
	public Action<SFLever> OnLeverStart;
	public Action OnLeverEnd;
	public Action<SFLever> OnLeverIncrease;
	public Action<SFLever> OnLeverDecrease;
	
	//Cutscne
	public Action OnRestartFromCheckpoint;
	public Action OnChapter2CutsceneStart;
    public Action OnChapter2CutsceneEnd;
	public Action OnChapter3CutsceneStart;
    public Action OnChapter3CutsceneEnd;
	public Action OnChapter4FallStart;
	public Action OnChapter4ClimbStart;
	public Action OnChapter4AscendStart;

    /// <summary>
    /// Invoked without a null check: with false from LedgeSnap and with true when a ledge climb has
    /// no room.
    /// </summary>
    public Action<bool> OnLedgeClimbUnable;
    /// <summary>
    /// Invoked without a null check from pull/push refusals, lever snapping and ledge-down
    /// refusals.
    /// </summary>
    public Action OnInteractUnable;

    public Action OnBarricade;

	/// <summary>
	/// Recomputed at the start of every UpdateState; HasFlag and FacingWallCheck read it.
	/// </summary>
	public CollidedSurface CollidingAgainst { get; private set; }
	
	public MotorState CurrentState { get; private set; }
	/// <summary>
	/// Set by ChangeState to the state being left; ClimbStart uses it to tell a drop from a ledge
	/// into a climb.
	/// </summary>
	public MotorState PreviousState { get; private set; }
	
	/// <summary>
	/// Skips the whole FixedUpdate, including frame counters, moving-object carry and probes.
	/// </summary>
	public bool Freeze {
		get; set;
	}
	/// <summary>
	/// Skips only UpdateVelocity; MoveMotor still applies the last _velocity and UpdateState still
	/// runs.
	/// </summary>
	public bool FreezeMovement {
		get; set;
	}
	/// <summary>
	/// Read through IsInputFreeze; set by slope sliding, pending platform breaks, checkpoint
	/// restarts and death.
	/// </summary>
	public bool FreezeInput {
		get; set;
	}
	public bool FreezeLeft {
		get; set;
	}
	public bool FreezeRight {
		get; set;
	}
	public bool WalkOnly {
		get; set;
	}
	/// <summary>
	/// Set for ledge climbs and drops, hard landings and cutscenes; cleared by the Dispatch methods
	/// or ResetAnimationFreezes.
	/// </summary>
	public bool BehaviouralFreeze {
		get; set;
	}

	/// <summary>
	/// Union of the static and dynamic masks; must be rebuilt through UpdateCollisionMask whenever
	/// either mask changes.
	/// </summary>
	private LayerMask _collisionMask;
	
	private CharacterController _collider;
	private Rigidbody _rb;
	/// <summary>
	/// Kinematic flag of the Rigidbody before OnEnable overrode it, restored by OnDisable.
	/// </summary>
	private bool _originalKinematic;
	
	public bool FacingLeft { get; set; }
    /// <summary>
    /// Horizontal input; its sign picks direction and it is multiplied by GetMaxSpeed or the air
    /// speed.
    /// </summary>
    public float NormalizedXMovement { get; set; }
	public float NormalizedYMovement { get; set; }
	
	/// <summary>
	/// Chosen by CheckPullPush and cleared by PullPushEnd.
	/// </summary>
	public Rigidbody PullPushTarget { get; private set; }

	/// <summary>
	/// While null during a climb, UpdateState drops the body into Falling.
	/// </summary>
	public Transform ClimbTarget { get; set; }
	
    public SFLever LeverTarget { get; set; }
	
	/// <summary>
	/// Refreshed from TimeManager.DeltaTime at the start of each pass; used for fallTime and
	/// MoveMotor's return value.
	/// </summary>
	private float _currentDeltaTime;
	/// <summary>
	/// Units per TimeManager.DeltaTime; kept across steps in the air, rebuilt each step on the
	/// ground.
	/// </summary>
	private Vector3 _velocity;
	private bool _ignoreGravity;
	/// <summary>
	/// Counts down once per FixedUpdate; movement is ignored while it is above 0, and it keeps
	/// going negative afterwards.
	/// </summary>
	private float _ignoreMovementFrames;
	/// <summary>
	/// Unit vector from WallJumpAngle; its x sign is flipped per wall in HandleJumping.
	/// </summary>
	private Vector3 _wallJumpVector;
	private float _wallHoldFrames;
	/// <summary>
	/// Ledge-climb offset, mirrored by SetFacing; used both to check clearance and to teleport.
	/// </summary>
	private Vector3 _telVec;
	/// <summary>
	/// Drop offset chosen when a ledge-down starts and applied by LedgeDownTeleport.
	/// </summary>
	private Vector3 _downVec;
	/// <summary>
	/// With 1, MoveMotor returns 0 and each FixedUpdate runs a single pass.
	/// </summary>
	public int NumOfIterations = 2;
	
	/// <summary>
	/// The three arrays are indexed by the Direction constants and written only by CheckSide; a
	/// probe that misses stores a null collider.
	/// </summary>
	private Collider[] _previousColliderAgainst = new Collider[DirectionCount];
	private Collider[] _collidersAgainst = new Collider[DirectionCount];
	private Vector3[] _colliderNormals = new Vector3[DirectionCount];
	/// <summary>
	/// Gates ledge grabs and wall holds so one contact gives one hang; re-armed on landing, on
	/// climb snaps and when no wall is faced.
	/// </summary>
	private bool _canHangAgain = true;
	/// <summary>
	/// Ledge-climb request set by Jump while hanging and consumed by HandleWallInteraction.
	/// </summary>
	private bool _ledgeClimb;
	private bool _ledgeClimbStarted;
	private bool _ledgeDown;
	private bool _ledgeDownStarted;
	/// <summary>
	/// Wall collider recorded on entering OnBump; PassWall looks up its PassableWall.
	/// </summary>
	private Collider _bumpTarget;
	
	/// <summary>
	/// Candidate rigidbodies in reach, with duplicates rejected on add; CheckPullPush picks the
	/// active target from it.
	/// </summary>
	private ArrayList PullPushTargetList = new ArrayList();
	public bool IsRunning { get; set; }
	/// <summary>
	/// Check points looked up under the Model child in Awake; their positions feed the wall-hold,
	/// ledge and pull/push tests.
	/// </summary>
	private Transform _upperCheck;
	private Transform _lowerCheck;
	private Transform _ledgeCheck;
	private Transform _magicLocation;
	
	/// <summary>
	/// Tracker of the surface the body is attached to; chosen at the end of UpdateState and used
	/// for carrying and crush checks.
	/// </summary>
	private DynamicObjectTracker _movingObject;
	
	private const int DirectionDown = 0;
	private const int DirectionUp = 1;
	private const int DirectionLeft = 2;
	private const int DirectionRight = 3;
	private const int DirectionSlopeLeft = 4;
	private const int DirectionSlopeRight = 5;
	private const int DirectionSlopeDown = 6;
	private const int DirectionCount = 7;
	
	private Transform _pullPushTargetOldParent;
	/// <summary>
	/// False while lockPullPushMovement is in effect; MoveMotor then skips moving during pull/push
	/// states.
	/// </summary>
	private bool _pullpushMovement = true;
	private bool _pullPushStarted;
	/// <summary>
	/// True while a pull is refused for lack of ground behind; it stops motion in MoveMotor and
	/// makes OnInteractUnable fire once per refusal.
	/// </summary>
	private bool _pullToLedge;
	
	private bool _jumpingPressed;
	/// <summary>
	/// Air jumps used since the body was last outside Jumping and Falling.
	/// </summary>
	private int _airJumpCount;
	
	/// <summary>
	/// Upward input must exceed this to start a ledge climb.
	/// </summary>
	private const float NearZero = 0.0001f;
	/// <summary>
	/// Used as the z half-extent of the box cast in GetClosestHit.
	/// </summary>
	private const float CollisionMagicNumber = 1f;
	
	private bool _climbStarted;
	/// <summary>
	/// Ground normal captured when SlopeSlide starts; sets the slide direction and the bump test.
	/// </summary>
	private Vector3 _slideNormal;
	
	/// <summary>
	/// Shape selectors for GetClosestHit; unknown values fall back to a ray.
	/// </summary>
	private const int CollisionUseSphere = 0;
	private const int CollisionUseBox = 1;
	private const int CollisionUseRay = 2;
	private bool _leverStarted;
	
	private bool _ledgeClimbSlow = true;
	private bool _ledgeHoldSmall;
	public bool FacingWall { get; set; }

    /// <summary>
    /// Multiplier on ground and pull/push speeds, set by DispatchMoveSpeedChange.
    /// </summary>
    private float moveSpeedCoef = 1f;

    private MagicForm magicForm;
	/// <summary>
	/// Time spent accelerating downward, reset when Jumping or Falling is entered.
	/// </summary>
	private float fallTime = 0;
	
	/// <summary>
	/// Created only for a Player-tagged object in Start, so Enable and Disable need that object to
	/// have run Start.
	/// </summary>
	private GameObject _magicCollider;
    
	// Use this for initialization
	private void Awake() {
        // The Rigidbody is fetched here so OnEnable, which runs after Awake, can make it kinematic
        // on the first enable.
        _collider = GetComponent<CharacterController>();
        _rb = GetComponent<Rigidbody>();
		
		// The Model child and these check children must exist; Find returns null otherwise and the
		// following .transform throws.
		_upperCheck = transform.Find("Model").Find("UpperCheck").transform;
		_lowerCheck = transform.Find("Model").Find("LowerCheck").transform;
		_ledgeCheck = transform.Find("Model").Find("LedgeCheck").transform;
		_magicLocation = transform.Find("Model").Find("MagicLocation").transform;
    }
	
	void Start () {
		ChangeState(MotorState.OnGround);
        // Rotates +x by WallJumpAngle about z; 70 degrees gives about (0.342, 0.940, 0).
        _wallJumpVector = Quaternion.AngleAxis(WallValues.WallJumpAngle, Vector3.forward) * Vector3.right;
		
		InitialDynamicEnvLayerMask = DynamicEnvLayerMask;
		// Built once here; later layer changes go through AddToDynamicEnvLayerMask or
		// ResetDynamicEnvLayerMask to keep it current.
		_collisionMask = StaticEnvLayerMask | DynamicEnvLayerMask;
		
        _rb = GetComponent<Rigidbody>();
		// Only the Player-tagged controller registers as active, moves to the checkpoint with its
		// stored facing, and gets the magic collider and MagicForm.
		if(gameObject.CompareTag(TagHelper.Player))
		{
			GameSceneManager.instance.SetActivePlayerController(this);
			this.transform.position = GameSceneManager.instance.GetCurrentCheckpoint();
			SetFacing(GameSceneManager.instance.GetFacing());
			magicForm = GetComponent<MagicForm>();
			
			// Create magical collider
			_magicCollider = new GameObject("Magic Collider");
			_magicCollider.transform.parent = this.gameObject.transform;
			_magicCollider.transform.localPosition = Vector3.zero;
			BoxCollider col = _magicCollider.AddComponent<BoxCollider>();
			// Box of 0.71 by 0.5 by 1 whose centre sits 0.25 above the body origin, put on the
			// pull/push collider layer and kept inactive until enabled.
			col.size = new Vector3(0.71f, 0.5f, 1.0f);
			col.center = new Vector3(0f, 0.25f, 0f);
			LayerHelper.SetLayerRecursively(_magicCollider, LayerHelper.PullPushColliders);
			DisableMagicalPullPushCollider();
		}
	}

	public void EnableMagicalPullPushCollider() {
		// Reapplies the layer before activation in case it was changed while inactive.
		LayerHelper.SetLayerRecursively(_magicCollider, LayerHelper.PullPushColliders);
		_magicCollider.SetActive(true);
	}

	public void DisableMagicalPullPushCollider() {
		_magicCollider.SetActive(false);
	}
	
	void FixedUpdate()
    {
        if (Freeze)
        {
            return;
        }

        // Counters tick once per FixedUpdate, not once per pass.
        UpdateFrameCounts();

        float deltaTime = Time.fixedDeltaTime;
		// deltaTime only decides whether another pass runs: MoveMotor returns 0 when the move is
		// finished or blocked, which ends the loop.
		for (int i = 0; i < NumOfIterations && deltaTime > 0; i++) {
			_currentDeltaTime = TimeManager.DeltaTime;
			// The carry applies only while the tracked object is still on a dynamic layer, and is
			// skipped if a capsule at the target overlaps anything outside the listed ignored
			// layers.
			if (_movingObject != null && Utils.IsInLayer(DynamicEnvLayerMask, _movingObject.gameObject.layer)) {
				Vector3 targetPos = transform.position + _movingObject.displacement;
				if (IsPositionAvailable(targetPos, ~LayerMask.GetMask(LayerHelper.MagicalForm, LayerHelper.Player, LayerHelper.PullPushColliders, LayerHelper.Camera, LayerHelper.Ignore), QueryTriggerInteraction.Ignore)) {
					transform.position = targetPos;
				}
			}
			UpdateVelocity();
			deltaTime = MoveMotor();
			UpdateState();
		}
	}

    /// <summary>
    /// Takes over the Rigidbody's velocity and makes it kinematic so only the CharacterController
    /// moves the body; OnDisable hands both back.
    /// </summary>
    void OnEnable() {
        if (_rb != null) {
            _velocity = _rb.velocity;
            _originalKinematic = _rb.isKinematic;
            _rb.isKinematic = true;
        }
    }
    
    void OnDisable() {
        if (_rb != null) {
            _rb.velocity = _velocity;
            _rb.isKinematic = _originalKinematic;
        }
    }

    public bool IsInAir() {
        return IsJumping() || IsFalling();
    }

    public bool IsJumping(){
        return CurrentState == MotorState.Jumping;
    }

    public bool IsFalling() {
        return CurrentState == MotorState.Falling;
    }

    /// <summary>
    /// Broad grounded test used for velocity, facing and jump rules; see IsOnGroundState for the
    /// plain ground state.
    /// </summary>
    public bool IsOnGround() {
        return CurrentState == MotorState.OnGround || IsOnPullPush() || CurrentState == MotorState.OnBump || CurrentState == MotorState.SlopeSlide || CurrentState == MotorState.OnLever;
	}
	
	public bool IsOnGroundState() {
		return CurrentState == MotorState.OnGround;
	}

    public bool IsOnAnyClimb() {
		return IsOnLedge() || IsOnClimb();
	}

    public bool IsOnLedge() {
        return CurrentState == MotorState.OnLedge || CurrentState == MotorState.LedgeClimb || CurrentState == MotorState.LedgeDown;
    }

    public bool IsOnLedgeHold() {
        return CurrentState == MotorState.OnLedge;
    }

    public bool IsOnLedgeClimb() {
        return CurrentState == MotorState.LedgeClimb;
    }

    public bool IsOnLedgeDown() {
        return CurrentState == MotorState.LedgeDown;
    }

    public bool IsOnWall() {
        return CurrentState == MotorState.OnWallHold || CurrentState == MotorState.WallSliding;
    }

    public bool IsOnWallHold() {
        return CurrentState == MotorState.OnWallHold;
    }

    public bool IsOnWallSliding() {
        return CurrentState == MotorState.WallSliding;
    }

    public bool IsOnSlopeSliding() {
        return CurrentState == MotorState.SlopeSlide;
    }

	public bool IsOnBump() {
		return CurrentState == MotorState.OnBump;
	}

	public bool IsOnClimbIdle() {
		return CurrentState == MotorState.ClimbIdle;
	}

	public bool IsOnClimbDown() {
		return CurrentState == MotorState.ClimbDown;
	}

	public bool IsOnClimbUp() {
		return CurrentState == MotorState.ClimbUp;
	}

	public bool IsOnClimb() {
		return CurrentState == MotorState.ClimbIdle || CurrentState == MotorState.ClimbDown || CurrentState == MotorState.ClimbUp;
	}

    public bool IsOnPullPushIdle() {
        return CurrentState == MotorState.PullPushIdle;
    }

    public bool IsOnPull() {
        return CurrentState == MotorState.Pull;
    }

    public bool IsOnPush() {
        return CurrentState == MotorState.Push;
    }

    public bool IsOnPullPush() {
        return CurrentState == MotorState.PullPushIdle || CurrentState == MotorState.Pull || CurrentState == MotorState.Push;
    }

    public bool IsOnMovingPlatform() {
        // Unity's bool conversion treats a destroyed or missing collider as false.
        if (!_collidersAgainst[DirectionDown]) {
            return false;
        }

        return IsOnGround() && Utils.IsInLayer(DynamicEnvLayerMask, _collidersAgainst[DirectionDown].gameObject.layer);
	}

	public bool IsOnLever() {
		return CurrentState == MotorState.OnLever;
	}

	public Vector3 GetDynamicObjectTrackerDisplacement() {
		if (_movingObject != null) {
			return _movingObject.displacement;
		} else {
			return Vector3.zero;
		}
	}
	
	public void SetGroundSpeed(float speed)
	{
		MoveValues.GroundSpeed = speed;
	}
	
	/// <summary>
	/// Clears the flags that block input and new ledge climbs or drops.
	/// </summary>
	public void ResetAnimationFreezes()
	{
		BehaviouralFreeze = false;
		_ledgeClimbStarted = false;
        _ledgeDownStarted = false;
	}

    public void EnableCharacterController() {
        _collider.enabled = true;
    }

    public void DisableCharacterController() {
        _collider.enabled = false;
    }

	public void ChangeToIdle()
	{
		ChangeState(MotorState.OnGround);
	}
	
	/// <summary>
	/// Runs exit handling for the current state, then swaps CurrentState and PreviousState, then
	/// runs enter handling; asking for the current state does nothing.
	/// </summary>
	private void ChangeState(MotorState newState) {
        if (CurrentState == newState) {
            return;
        }

		//State change behaviour
		if(IsOnSlopeSliding())
		{
			// Leaving a slide into a fall keeps input frozen for a 0.1 timer; any other exit
			// releases it at once.
			if(newState == MotorState.Falling)
			{
				TimeManager.instance.StartTimer(0.1f, delegate{
					FreezeInput = false;
				}, false);
			}
			else
			{
				FreezeInput = false;
			}
			
			if(OnSlopeSlideExit != null)
				OnSlopeSlideExit();
		}

        if (IsOnWallSliding() && OnWallSlideEnd != null) {
            OnWallSlideEnd();
        }

        // Landing re-arms ledge grabs and wall holds.
        if (newState == MotorState.OnGround) {
            _canHangAgain = true;
        }

        if (IsJumping()) {
            if (OnJumpEnd != null) {
                OnJumpEnd();
            }
        }

        if (IsOnPullPush()) {
			if(newState != MotorState.Pull && newState != MotorState.Push && newState != MotorState.PullPushIdle) {
				// Passing false keeps PullPushEnd from calling ChangeState again from inside this
				// call.
				PullPushEnd(false);
			}
			
            // Going from pull/push to a wall state returns here, so CurrentState is not updated
            // and no enter callbacks fire.
            if(newState == MotorState.OnWallHold || newState == MotorState.WallSliding){
				return;
			}
        }

		// Leaving the climb states restores gravity and clears the climb flag; OnClimbExit is
		// invoked without a null check.
		if (IsOnClimb()) {
			if (newState != MotorState.ClimbUp && newState != MotorState.ClimbDown && newState != MotorState.ClimbIdle) {
				_ignoreGravity = false;
				_climbStarted = false;
				
				OnClimbExit();
			}
		}

		if (IsOnLever()) {
			if (OnLeverEnd != null) {
				OnLeverEnd();
			}
		}

		PreviousState = CurrentState;
		CurrentState = newState;
		
		//New state behaviour
		if(IsOnSlopeSliding())
		{
			// A slide ignores player input: input freezes and both axes are zeroed until the slide
			// ends.
			FreezeInput = true;
			NormalizedXMovement = 0;
			NormalizedYMovement = 0;
			
			if(OnSlopeSlideEnter != null)
				OnSlopeSlideEnter();
		}

        if (IsFalling()) {
            fallTime = 0;
			// A fall that follows a jump's apex does not raise OnFalling.
			if (PreviousState != MotorState.Jumping && OnFalling != null) {
                OnFalling();
			}
		}

		if(IsJumping()) {
            fallTime = 0;
			if (OnJump != null) {
				OnJump();
			}
		}

		if (IsOnLedgeHold()) {
			if (OnLedgeHold != null) {
				// Random.value lies in 0 to 1, so the small hold variant is chosen about half the
				// time, and only when a handler is assigned.
				float random = UnityEngine.Random.value;
				_ledgeHoldSmall = random < 0.5f;
				OnLedgeHold(_ledgeHoldSmall);
			}
		}

		if (IsOnLedgeClimb()) {
			if (OnLedgeClimb != null) {
				float random = UnityEngine.Random.value;
				_ledgeClimbSlow = random < 0.4f;
				OnLedgeClimb(_ledgeClimbSlow);
			}
		}

        if (IsOnWallHold() && OnWallHold != null) {
            OnWallHold();
        }

        if (IsOnWallSliding() && OnWallSlide != null) {
            OnWallSlide();
        }

		if (IsOnBump()) {
			// Takes the left wall collider when the LeftWall bit is set, else the right one.
			_bumpTarget = HasFlag(CollidedSurface.LeftWall) ? _collidersAgainst[DirectionLeft] : _collidersAgainst[DirectionRight];
		}

		if (IsOnPull()) {
			if (OnPullStateEnter != null) {
				OnPullStateEnter();
			}
		}

		if (IsOnPush()) {
			if (OnPushStateEnter != null) {
				OnPushStateEnter();
			}
		}

		if (IsOnPullPushIdle()) {
			if (OnPullPushIdleStateEnter != null) {
				OnPullPushIdleStateEnter();
			}
		}

		if (IsOnClimbDown()) {
			if (OnClimbDownwardStateEnter != null) {
				OnClimbDownwardStateEnter();
			}
		}

		if (IsOnClimbUp()) {
			if (OnClimbUpwardStateEnter != null) {
				OnClimbUpwardStateEnter();
			}
		}

		if (IsOnClimbIdle()) {
			if (OnClimbIdleStateEnter != null) {
				OnClimbIdleStateEnter();
			}
		}

		if (IsOnLever()) {
			if (OnLeverStart != null) {
				if (LeverTarget != null) {
					OnLeverStart(LeverTarget);
				}
			}
		}

    }
	
	/// <summary>
	/// Runs after MoveMotor each pass; the sections run in order on the fresh probe results and
	/// later ones see state changes made by earlier ones in the same call.
	/// </summary>
	private void UpdateState() {
        CollidingAgainst = CheckSurroundings();
        if (HasFlag(CollidedSurface.Ground)) {
            if (IsFalling() || IsJumping() || IsOnWallSliding()) {
                // Landing from a fall, jump or wall slide breaks a breakable platform underfoot
                // after 0.01 and reports whether the landing was hard.
                BreakableParent platform = _collidersAgainst[DirectionDown].gameObject.GetComponentInParent<BreakableParent>();
                BreakPlatform(platform, 0.01f);


                if (OnLanded != null) {
					// For example fallTime 1.2 against HardFallMinTime 5 gives a soft landing with
					// no freeze.
					if (fallTime < JumpValues.HardFallMinTime) {
                        OnLanded(false);
					} else {
						BehaviouralFreeze = true;
                        OnLanded(true);
					}
                }
            }

			// States that manage themselves on the ground are left alone here.
			if (!IsOnBump() && !IsOnPullPush() && !(IsOnClimb() && _climbStarted) && !IsOnLever() && !IsOnLedge()) {
                float upAngle = Vector3.Angle(_colliderNormals[DirectionDown], Vector3.up);
				float slopeLeftAngle = Vector3.Angle(_colliderNormals[DirectionSlopeLeft], Vector3.up);
				float slopeRightAngle = Vector3.Angle(_colliderNormals[DirectionSlopeRight], Vector3.up);

				// Slides only when the centre and both edge probes are steeper than maxSlopeAngle
				// and the edge normals lean the same way: x values 0.6 and 0.6 give a product of
				// 0.36 and slide, while -0.6 and 0.6 give -0.36, a V-shaped dip, and do not.
				if (upAngle > SlopeValues.maxSlopeAngle && slopeLeftAngle > SlopeValues.maxSlopeAngle && slopeRightAngle > SlopeValues.maxSlopeAngle && (_colliderNormals[DirectionSlopeLeft].x * _colliderNormals[DirectionSlopeRight].x >= 0f)) {
					_slideNormal = _colliderNormals[DirectionDown];
					ChangeState(MotorState.SlopeSlide);
				}
				else if(IsOnSlopeSliding() && (slopeLeftAngle > SlopeValues.maxSlopeAngle || slopeRightAngle > SlopeValues.maxSlopeAngle)) {

				}
				else {
					ChangeState(MotorState.OnGround);
				}
				
            }

            // Finding ground ends a ledge climb.
            if (IsOnLedgeClimb() == true) {
                ChangeState(MotorState.OnGround);
            } else if (IsOnPullPush() && PullPushTarget != null) {
				if (NormalizedXMovement < 0) {
					if (FacingLeft == true) {
						ChangeState(MotorState.Push);
						_pullToLedge = false;
					} else if (HasFlag(CollidedSurface.SlopeLeft)) {
						ChangeState(MotorState.Pull);
						_pullToLedge = false;
					} else {
						ChangeState(MotorState.PullPushIdle);
						if(!_pullToLedge) {
							OnInteractUnable();
						}
						_pullToLedge = true;
					}
				} else if (NormalizedXMovement > 0) {
					if (FacingLeft == true) {
						if (HasFlag(CollidedSurface.SlopeRight)) {
							ChangeState(MotorState.Pull);
							_pullToLedge = false;
						} else {
							ChangeState(MotorState.PullPushIdle);
							if(!_pullToLedge) {
								OnInteractUnable();
							}
							_pullToLedge = true;
						}
					} else {
						ChangeState(MotorState.Push);
						_pullToLedge = false;
					}
				} else if(Mathf.Abs(NormalizedXMovement) < 0.1f){
					ChangeState(MotorState.PullPushIdle);
					_pullToLedge = false;
				}
			}
        } else {
			// Off ground: a grounded state with both edge probes hitting, as over a narrow gap,
			// stays put, as does a slide with one edge probe hitting; other grounded states and an
			// unstarted climb fall and force the magic form out.
			if (IsOnGround() && HasFlag(CollidedSurface.SlopeLeft) && HasFlag(CollidedSurface.SlopeRight)) {

			}
			else if(IsOnSlopeSliding() && (HasFlag(CollidedSurface.SlopeLeft) || HasFlag(CollidedSurface.SlopeRight))) {

			}
			else if (IsOnGround() || (IsOnClimb() && !_climbStarted)) {
				ChangeState(MotorState.Falling);
				if (magicForm != null) {
					magicForm.ForceExit();
				}
			}
			
		}
		
		//Climb
		if(IsOnClimb()) {
			if(ClimbTarget == null) {
				ChangeState (MotorState.Falling);
			} else if (NormalizedYMovement < 0 && !HasFlag (CollidedSurface.Ground)) {
				ChangeState (MotorState.ClimbDown);
			} else if (NormalizedYMovement > 0 && !HasFlag (CollidedSurface.Ceiling)) {
				ChangeState (MotorState.ClimbUp);
			} else if (Mathf.Abs (NormalizedYMovement) < 0.1f || HasFlag (CollidedSurface.Ground) || HasFlag (CollidedSurface.Ceiling)) {
				ChangeState (MotorState.ClimbIdle);
			}

		}
		
		// A jump becomes a fall at its apex.
		if(IsJumping()) {
			if(_velocity.y <= 0) {
				ChangeState (MotorState.Falling);
			}
		}
		
		// With no wall on the facing side, hangs are re-armed and wall or ledge states fall; a
		// bump returns to OnGround.
		if (FacingWallCheck() == false) {
			_canHangAgain = true;
			if (IsOnLedgeHold() || IsOnLedgeClimb() || IsOnWallHold() || IsOnWallSliding()) {
				ChangeState(MotorState.Falling);
			} else if (IsOnBump()) {
				ChangeState(MotorState.OnGround);
			}
		} else {
            if (IsOnLedgeHold()) {
                if (FacingWallCheck() == false || CheckIfAtLedge() == false) {
                    ChangeState(MotorState.Falling);
                }

                // Pressing down past -0.5 drops from the ledge unless a started climb with a
                // target is in progress.
                if (NormalizedYMovement < -0.5f) {
					if(ClimbTarget == null || !_climbStarted) {
                    	ChangeState(MotorState.Falling);
					}
                }
				
				
            }

            // A wall hold ends without a wall bit, becomes a slide or fall once its frame timer
            // runs out, and any downward input drops it.
            if (IsOnWallHold()) {
                if ((FacingWallCheck() == false) || 
					(HasFlag(CollidedSurface.LeftWall) == false && HasFlag(CollidedSurface.RightWall) == false)) {
                    ChangeState(MotorState.Falling);
                } else if (_wallHoldFrames < 0) {
                    ChangeState(WallValues.EnableWallSliding ? MotorState.WallSliding : MotorState.Falling);
                }
				
                if (NormalizedYMovement < 0) {
					
                    ChangeState(MotorState.Falling);
                }
            }

            if (IsOnWallSliding() && NormalizedYMovement < 0) {
                ChangeState(MotorState.Falling);
            }

			// A bump is entered on plain ground facing a wall, or while sliding into a wall on the
			// downhill side (normal x above 0 means the slide runs right).
			if((IsOnGroundState() && FacingWallCheck()) ||
				(IsOnSlopeSliding() && (_slideNormal.x > 0f && HasFlag(CollidedSurface.RightWall) || _slideNormal.x < 0f && HasFlag(CollidedSurface.LeftWall)))) {
				ChangeState(MotorState.OnBump);
			}

        }

		if (!IsInAir()) {
			_airJumpCount = 0;
		}
		
		
		// Picks the surface that carries the body: the ground below first, then a dynamic wall to
		// the left or right, then the faced wall while bumping.
		if (_collidersAgainst[DirectionDown] != null) {
			if ((IsOnGround() || IsOnLedgeDown()) && Utils.IsInLayer(DynamicEnvLayerMask, _collidersAgainst[DirectionDown].gameObject.layer)) {
				SetMovingObjectByDirection(DirectionDown);
			} else if (IsOnGround() && _collidersAgainst[DirectionLeft] != null && Utils.IsInLayer(LayerMask.GetMask(LayerHelper.DynamicEnvironment), _collidersAgainst[DirectionLeft].gameObject.layer)) {
				SetMovingObjectByDirection(DirectionLeft);
			} else if (IsOnGround() && _collidersAgainst[DirectionRight] != null && Utils.IsInLayer(LayerMask.GetMask(LayerHelper.DynamicEnvironment), _collidersAgainst[DirectionRight].gameObject.layer)) {
				SetMovingObjectByDirection(DirectionRight);
			} else if(IsOnBump()) {
		
				if (FacingLeft && Utils.IsInLayer(LayerMask.GetMask(LayerHelper.DynamicEnvironment), _collidersAgainst[DirectionLeft].gameObject.layer)) {
					SetMovingObjectByDirection(DirectionLeft);
				} else if (!FacingLeft && Utils.IsInLayer(LayerMask.GetMask(LayerHelper.DynamicEnvironment), _collidersAgainst[DirectionRight].gameObject.layer)) {
					SetMovingObjectByDirection(DirectionRight);
				} else {
					_movingObject = null;
				}
			} else {
				_movingObject = null;
			}
			
		}
		else {
			if (FacingWallCheck()) {
				if (IsOnLedge()) {
					if (FacingLeft) {
						SetMovingObjectByDirection(DirectionLeft);
					} else {
						SetMovingObjectByDirection(DirectionRight);
					}
				} else if (IsOnWallHold() || IsOnWallSliding()) {
					if (FacingLeft == true) {
						SetMovingObjectByDirection(DirectionLeft);
					} else {
						SetMovingObjectByDirection(DirectionRight);
					}

				} else {
					_movingObject = null;
				}
			} else if (_collidersAgainst[DirectionSlopeRight] != null) {
				if (Utils.IsInLayer(DynamicEnvLayerMask, _collidersAgainst[DirectionSlopeRight].gameObject.layer)) {
					SetMovingObjectByDirection(DirectionSlopeRight);
				}
			} else if (_collidersAgainst[DirectionSlopeLeft] != null) {
				if (Utils.IsInLayer(DynamicEnvLayerMask, _collidersAgainst[DirectionSlopeLeft].gameObject.layer)) {
					SetMovingObjectByDirection(DirectionSlopeLeft);
				}
			} else {
				_movingObject = null;
			}
		}
	}
	
	/// <summary>
	/// Looks on the collider, then its parents, then its children; _movingObject ends null when
	/// none has a tracker.
	/// </summary>
	private void SetMovingObjectByDirection(int direction) {
		_movingObject = _collidersAgainst[direction].GetComponent<DynamicObjectTracker>();
		if (_movingObject == null) {
			_movingObject = _collidersAgainst[direction].GetComponentInParent<DynamicObjectTracker>();
		}
		if (_movingObject == null) {
			_movingObject = _collidersAgainst[direction].GetComponentInChildren<DynamicObjectTracker>();
		}
	}
	
	/// <summary>
	/// Same lookup without storing the result; used to compare the current tracker with the one
	/// underfoot.
	/// </summary>
	private DynamicObjectTracker GetMovingObjectByDirection(int direction) {
		DynamicObjectTracker dot = _collidersAgainst[direction].GetComponent<DynamicObjectTracker>();
		if (dot == null) {
			dot = _collidersAgainst[direction].GetComponentInParent<DynamicObjectTracker>();
		}
		if (dot == null) {
			dot = _collidersAgainst[direction].GetComponentInChildren<DynamicObjectTracker>();
		}
		return dot;
	}
	
	public bool IsPullPushMovementLocked() {
		return !_pullpushMovement;
	}

    /// <summary>
    /// True when any bit of cs is set, so a combined mask matches if either side is touched.
    /// </summary>
    private bool HasFlag(CollidedSurface cs) {
        return (CollidingAgainst & cs) != CollidedSurface.None;
    }

    private void UpdateFrameCounts() {
        _wallHoldFrames--;
        _ignoreMovementFrames--;
    }

	public void ChangeVelocityX(float veloc)
	{
		_velocity.x = veloc;
	}
	
    /// <summary>
    /// Order matters: SetVelocity sets the base motion, facing follows input, a jump may replace
    /// _velocity, and wall interaction may zero it or change state.
    /// </summary>
    private void UpdateVelocity() {
        if (FreezeMovement)
        {
            return;
        }

        SetVelocity();
		
        UpdateFacing();
        HandleJumping();
        HandleWallInteraction();
    }

    private void SetVelocity() {
        // On the ground velocity is rebuilt from scratch each step, so nothing carries over from
        // the air; while movement is ignored on the ground no branch matches and _velocity is
        // kept.
        if (!IsIgnoreMovement() && IsOnGround()) {
			_velocity = Vector3.zero;
			if(IsOnSlopeSliding())
			{
				Vector3 tmp;
				// Turns the slide normal 90 degrees about z toward its downhill side: normal (0.5,
				// 0.866) becomes (0.866, -0.5), and with slideSpeed 2 the velocity is about (1.73,
				// -1).
				if(_slideNormal.x > 0f)
				{
					tmp = Quaternion.Euler(0f, 0f, -90f) * _slideNormal;
				}
				else
				{
					tmp = Quaternion.Euler(0f, 0f, 90f) * _slideNormal;
				}
				_velocity = tmp * SlopeValues.slideSpeed;
			}
			else if(!IsOnBump() && !IsOnLever() && Mathf.Abs(NormalizedXMovement) > 0f)
			{
				// Direction comes from GetMovementDir on the leading edge probe; it can return a
				// vector longer than 1, so the final speed is not capped at |speed|. Input 0.5
				// while running at 8 gives speed 4.
				float maxSpeed = GetMaxSpeed();
				float speed = NormalizedXMovement * maxSpeed;
				if(speed > 0) {
					_velocity = GetMovementDir(speed, DirectionSlopeRight) * Mathf.Abs(speed);
				} else {
					_velocity = GetMovementDir(speed, DirectionSlopeLeft) * Mathf.Abs(speed);
				}
			}

           
            // Horizontal speed above GroundSpeed breaks a breakable platform underfoot.
            if (Mathf.Abs(_velocity.x) > MoveValues.GroundSpeed && _collidersAgainst[DirectionDown] != null) {
                BreakableParent platform = _collidersAgainst[DirectionDown].gameObject.GetComponentInParent<BreakableParent>();
                BreakPlatform(platform, 0.01f);
            }
        }
        else if (IsInAir()) {
            if (!IsIgnoreMovement()) {
				// Without ChangeDirectionInAir the launch x speed is kept for the whole jump.
				if (Mathf.Abs(NormalizedXMovement) > 0f && JumpValues.ChangeDirectionInAir)
                {
                    float maxSpeed = IsRunning ? JumpValues.MaxAirSpeed : JumpValues.MaxAirSpeedWalking;
                    float speed = NormalizedXMovement * maxSpeed;
                    _velocity.x = speed;
                }


                if (_velocity.y > 0f && HasFlag(CollidedSurface.Ceiling))
                {
                    _velocity.y = 0f;
                }
            }


            // Gravity pulls y toward -FallSpeed: with -39.24 per unit time, y goes from 0 to the
            // default -16 in about 0.41; a faster fall is slowed back to the limit instead.
            if (!_ignoreGravity && _velocity.y != -JumpValues.FallSpeed)
			{
				if(_velocity.y > -JumpValues.FallSpeed)
				{
				fallTime += _currentDeltaTime;
				_velocity.y = Accelerate(_velocity.y, PhysicValues.GravityMultiplier * Physics.gravity.y, -JumpValues.FallSpeed);
				}
				else
				{
					_velocity.y = Decelerate(_velocity.y, Mathf.Abs(PhysicValues.GravityMultiplier * Physics.gravity.y), -JumpValues.FallSpeed);
				}
			}

		}
		else if(Mathf.Abs(NormalizedYMovement) > 0 && IsOnClimb()) {
			// Climbing moves vertically at GroundSpeed in the sign of the input, with no
			// horizontal part.
			_velocity = Vector3.up * MoveValues.GroundSpeed * Mathf.Sign (NormalizedYMovement);
		} else if (Mathf.Abs(NormalizedYMovement) == 0 && IsOnClimb()) {
			_velocity = Vector3.zero;
		} else if (IsOnWallSliding() && _velocity.y != -WallValues.WallSlideSpeed) {
            if (WallValues.TimeToReachMaxWallSlideSpeed != 0) {
                if (_velocity.y > -WallValues.WallSlideSpeed) {
                    // Builds a purely vertical velocity, so any x speed is dropped; with 5 and 3,
                    // y goes from 0 to -5 over 3 units of time.
                    _velocity = Vector3.up * Accelerate(_velocity.y, -WallValues.WallSlideSpeed / WallValues.TimeToReachMaxWallSlideSpeed, -WallValues.WallSlideSpeed);
                } else {
                    _velocity = Vector3.up * Decelerate(_velocity.y, Mathf.Abs(WallValues.WallSlideSpeed / WallValues.TimeToReachMaxWallSlideSpeed), -WallValues.WallSlideSpeed);
                }
            } else {
                _velocity = Vector3.down * WallValues.WallSlideSpeed;
            }
        }
	}

    public Vector3 GetVelocity() {
        return _velocity;
    }
	
	/// <summary>
	/// Moves the body by the planned displacement and returns the leftover time for FixedUpdate's
	/// loop; pull/push that is locked or refused returns 0 without moving.
	/// </summary>
	private float MoveMotor() {
		Vector3 oldPosition = _collider.bounds.center;
		Vector3 newPosition = _collider.bounds.center + _velocity * TimeManager.DeltaTime;
		
		if(IsOnPullPush()) {
			if(!_pullpushMovement) {
				return 0;
			}
			if(_pullToLedge)
			{
				return 0;
			}
		}
		

        Debug.DrawRay(this.transform.position, _velocity, Color.green);
		if (_velocity != Vector3.zero) {
			_collider.Move(_velocity * TimeManager.DeltaTime);
		}
		// Pins the body to the z = 0 plane after every move.
		transform.position = new Vector3(transform.position.x, transform.position.y, 0f);
		if (NumOfIterations == 1 || (newPosition - _collider.center).sqrMagnitude < 0.001f) {
			return 0;
		} else {
			// Mathf.Lerp clamps its factor to 0..1, so a distance ratio of 1 or more returns 0 and
			// ends the pass loop.
			return Mathf.Lerp(_currentDeltaTime, 0f, (_collider.center - oldPosition).magnitude / (newPosition - oldPosition).magnitude);
		}
	}

	/// <summary>
	/// Facing is left unchanged in states that set it elsewhere or hold it fixed; a slide faces its
	/// direction of travel.
	/// </summary>
	private void UpdateFacing()
	{
		if(IsIgnoreMovement() || (!IsOnSlopeSliding() && IsInputFreeze()) || IsOnPullPush() || IsOnClimb() || IsOnWallHold() || IsOnWallSliding() || IsOnLever() || IsOnLedgeDown()) {
			return;
		}
		
		if(IsOnSlopeSliding()) {
			if(_velocity.x < 0) {
				SetFacing(true);
			}
			else if(_velocity.x > 0) {
				SetFacing(false);
			}
		}
		
		if (NormalizedXMovement < 0) {
			SetFacing(true);
		}
		else if(NormalizedXMovement > 0) {
			SetFacing(false);
		}
	}

    public void SetFacing(bool value) {
        FacingLeft = value;
        // The ledge-climb offset points up 1.049 and 0.575 toward the faced side.
        _telVec = FacingLeft ? new Vector3(-0.575f,1.049f, 0f) : new Vector3(0.575f,1.049f,0f);
    }
	
	public void IgnoreMovement(float sec, bool keepVelocity) {
        if (!keepVelocity) {
			_velocity = Vector3.zero;
		}
		
		// Frame count from TimeManager; IsIgnoreMovement is true until UpdateFrameCounts takes it
		// to 0 or below.
		_ignoreMovementFrames = TimeManager.GetProjectFrameCount(sec);
    }

    public bool IsIgnoreMovement() {
		return _ignoreMovementFrames > 0;
	}

	public void FreezeController(bool freeze) {
		Freeze = freeze;
	}

	public void OnRightArrowPressed() {
		if (IncLever() == true) {
			// OnLeverIncrease and OnLeverDecrease are invoked without a null check when the lever
			// accepts the change.
			OnLeverIncrease(LeverTarget);
		}
	}

	public void OnLeftArrowPressed() {
		if (DecLever() == true) {
			OnLeverDecrease(LeverTarget);
		}
	}

    /// <summary>
    /// Returns the walking direction along the surface on the leading side. Rotating a normal by
    /// -90 times the sign gives the tangent: flat ground (0, 1) becomes (1, 0) moving right and
    /// (-1, 0) moving left.
    /// </summary>
    private Vector3 GetMovementDir(float speed, int checkDirection) {
        Vector3 dir = Vector3.zero;
        float speedSign = Mathf.Sign(speed);
        
        // A zero speed falls back to the sign of the input.
        if (speed == 0f) {
            speedSign = Mathf.Sign(NormalizedXMovement);
            speed = NormalizedXMovement;
        }

        float upAngle = SlopeValues.maxSlopeAngle - 1.0f;
        float extraAngle = 0.0f;

        if (_collidersAgainst[checkDirection] != null) {
            upAngle = Vector3.Angle(_colliderNormals[checkDirection], Vector3.up);
            extraAngle = Vector3.Angle(_colliderNormals[DirectionSlopeDown], Vector3.up);
            // If the leading probe's angle differs from the centre-below probe's and that one is
            // not 90, the angle is treated as 90, which skips the steep-slope test below.
            if (extraAngle != 90f && upAngle != extraAngle) {
                upAngle = 90;
            }

            // On a slope steeper than maxSlopeAngle, downhill motion follows the tangent and
            // uphill motion gets a zero direction: a 40-degree slope with a 35 limit, normal
            // leaning left, moving right stops the body.
            if (upAngle > SlopeValues.maxSlopeAngle && upAngle < 90f) {
                if ((_colliderNormals[checkDirection].x > 0 && speedSign > 0) ||
                    (_colliderNormals[checkDirection].x < 0 && speedSign < 0)) {
                    dir = Quaternion.Euler(0, 0, -90f * speedSign) * _colliderNormals[checkDirection];
                } else {
                    dir *= 0;
                }
            } else {
                dir = Quaternion.Euler(0, 0, -90f * speedSign) * _colliderNormals[checkDirection];
            }

        } else if (_collidersAgainst[DirectionDown] != null) {
            extraAngle = Vector3.Angle(_colliderNormals[DirectionDown], Vector3.up);
            // With no leading probe hit, ground under 70 degrees gives its tangent and steeper
            // ground gives a flat push of 10.
            if (extraAngle < 70f) {
                dir = Quaternion.Euler(0, 0, -90f * speedSign) * _colliderNormals[DirectionDown];  
            } else {
                dir = new Vector3(speedSign * 10f, 0, 0);
            }

        } else {
            dir = new Vector3(speedSign, 0, 0);
        }

        // With nothing under the centre, a downward push of 10 is added so the body follows the
        // ground off edges.
        if (_collidersAgainst[DirectionDown] == null) {
            dir += new Vector3(0, -10f, 0);
        }

		Debug.DrawRay (this.transform.position, dir, Color.red);
        Debug.DrawRay(this.transform.position, _colliderNormals[DirectionDown], Color.white, 1f);
        Debug.DrawRay(this.transform.position, _colliderNormals[DirectionSlopeLeft], Color.cyan, 1f);
        Debug.DrawRay(this.transform.position, _colliderNormals[DirectionSlopeRight], Color.blue, 1f);
        return dir;
    }

	/// <summary>
	/// True when a capsule of radius 0.3 running 0.25 above to 0.25 below vec touches nothing in
	/// layermask.
	/// </summary>
	public static bool IsPositionAvailable(Vector3 vec, int layermask, QueryTriggerInteraction qti = QueryTriggerInteraction.Ignore) {
        Vector3 capsuleTop = new Vector3(vec.x, vec.y + 0.25f, vec.z);
        Vector3 topToBottom = new Vector3(0, -0.5f, 0);
        return !Physics.CheckCapsule(capsuleTop, capsuleTop + topToBottom, 0.3f, layermask, qti);
    }

	/// <summary>
	/// Pull/push speed overrides running; with moveSpeedCoef 0.5 a run speed of 8 becomes 4.
	/// </summary>
	private float GetMaxSpeed() {
        if (IsOnPullPush()) {
            return MoveValues.PullPushSpeed * moveSpeedCoef;
        }

        return IsRunning ? MoveValues.RunSpeed * moveSpeedCoef : MoveValues.GroundSpeed * moveSpeedCoef;
    }

	/// <summary>
	/// Callers here pass a negative acceleration and a negative limit, so the else-if keeps the
	/// result from going below the limit: -15 with -39.24 over 0.02 gives -15.78, and -15.9 would
	/// clamp to -16.
	/// </summary>
	private float Accelerate(float speed, float acceleration, float limit) {
		speed += acceleration * TimeManager.DeltaTime;
		if(acceleration > 0 && speed > limit) {
			speed = limit;
		}
		else if(speed < limit) {
			speed = limit;
		}
		return speed;
	}
	
	
	/// <summary>
	/// Moves speed toward zero by deceleration times delta, not past limit: -20 with 39.24 over
	/// 0.02 gives about -19.2.
	/// </summary>
	private float Decelerate(float speed, float deceleration, float limit) {
		if(speed < 0) {
			speed += deceleration * TimeManager.DeltaTime;
			if(speed > limit) {
				speed = limit;
			}
		}
		else if(speed > 0) {
			speed -= deceleration * TimeManager.DeltaTime;
			if(speed < limit) {
				speed = limit;
			}
		}
		return speed;
	}

	/// <summary>
	/// On a miss the returned hit has a null collider, which callers test.
	/// </summary>
	private RaycastHit GetClosestHit(Vector3 origin, Vector3 direction, float distance, int collisionType = CollisionUseSphere) {
        RaycastHit hit = new RaycastHit();
		switch (collisionType) {
		case CollisionUseSphere:
			Physics.SphereCast(origin, _collider.radius, direction, out hit, distance, _collisionMask, QueryTriggerInteraction.Ignore);
			Debug.DrawRay(origin, direction, Color.yellow);
			break;
		case CollisionUseRay:
			Physics.Raycast(origin, direction, out hit, distance, _collisionMask, QueryTriggerInteraction.Ignore);
			Debug.DrawRay(origin, direction, Color.red);
			break;
		case CollisionUseBox:
			// Box half-extents are the capsule radius, CheckGroundOffset and CollisionMagicNumber.
			Physics.BoxCast(origin, new Vector3(_collider.radius, PhysicValues.CheckGroundOffset, CollisionMagicNumber), direction, out hit, Quaternion.identity, distance, _collisionMask, QueryTriggerInteraction.Ignore);
			Debug.DrawRay(origin, direction, Color.black);
			break;
		default:
			Physics.Raycast(origin, direction, out hit, distance, _collisionMask, QueryTriggerInteraction.Ignore);
			Debug.DrawRay(origin, direction, Color.red);
			break;
		}
        return hit;
    }

    /// <summary>
    /// A hold needs the faced wall's normal to point straight out (x within 0.00001 of 1 or -1) and
    /// both upper and lower check spheres touching it while neither grounded nor on a ledge.
    /// </summary>
    private bool CheckIfAtWallHold() {
		if((FacingLeft && _colliderNormals[DirectionLeft].x >= 0.99999f) || (!FacingLeft && _colliderNormals[DirectionRight].x <= -0.99999f)) {
			bool upperCheck = Physics.OverlapSphere(_upperCheck.position, PhysicValues.ColliderCheckDistance, _collisionMask, QueryTriggerInteraction.Ignore).Length > 0;
			bool lowerCheck = Physics.OverlapSphere(_lowerCheck.position, PhysicValues.ColliderCheckDistance, _collisionMask, QueryTriggerInteraction.Ignore).Length > 0;
			return upperCheck && lowerCheck && !IsOnGround() && !IsOnLedge();
		}
		return false;
	}
	
	/// <summary>
	/// A ledge needs a straight wall that is not a CapsuleCollider, solid at the upper check and
	/// empty at the ledge check, while not grounded.
	/// </summary>
	private bool CheckIfAtLedge() {
		if((FacingLeft && _colliderNormals[DirectionLeft].x >= 0.99999f) || (!FacingLeft && _colliderNormals[DirectionRight].x <= -0.99999f)) {
            if (_collidersAgainst[DirectionLeft] is CapsuleCollider || _collidersAgainst[DirectionRight] is CapsuleCollider) {
                return false;
            }
			bool wallCheck = Physics.OverlapSphere(_ledgeCheck.position, PhysicValues.ColliderCheckDistance, _collisionMask, QueryTriggerInteraction.Ignore).Length < 1;
			bool upperCheck = Physics.OverlapSphere(_upperCheck.position, PhysicValues.ColliderCheckDistance, _collisionMask, QueryTriggerInteraction.Ignore).Length > 0;
			return wallCheck && upperCheck && !IsOnGround();
		}
		return false;
    }

	/// <summary>
	/// Stores the collider and normal for direction and raises OnCollidedSurfaceChanged when the
	/// collider differs from the last check.
	/// </summary>
	private RaycastHit CheckSide(int direction, Vector3 start, Vector3 directionVector, float distance, int collisionType = CollisionUseSphere) {
		RaycastHit hit = GetClosestHit(start, directionVector, distance, collisionType);
		_previousColliderAgainst[direction] = _collidersAgainst[direction];
		_collidersAgainst[direction] = hit.collider;
		_colliderNormals[direction] = hit.normal;
		if (_previousColliderAgainst[direction] != _collidersAgainst[direction]) {
			if (OnCollidedSurfaceChanged != null) {
				OnCollidedSurfaceChanged(_collidersAgainst[direction]);
			}
		}

		return hit;
		
	}
	
	/// <summary>
	/// Runs the killer overlap, then right, left, up and down probes, then the two edge probes and
	/// the centre-below probe, building the flag set as it goes.
	/// </summary>
	private CollidedSurface CheckSurroundings() {
        CollidedSurface collidedSurface = CollidedSurface.None;

        // A player-killer or trap-bullet collider overlapping the body triggers a bullet death, at
        // most while not already dead.
        if (!GameSceneManager.instance.isPlayerDead && !IsPositionAvailable(transform.position, LayerMask.GetMask(LayerHelper.PlayerKiller, LayerHelper.TrapBullet), QueryTriggerInteraction.Collide)) {
            GetComponent<IDeath>().BulletDeath();
        }
		
		RaycastHit hit = CheckSide(DirectionRight, _collider.bounds.center, Vector3.right, PhysicValues.ColliderCheckDistance, CollisionUseBox);
		if (hit.collider != null) {
			collidedSurface |= CollidedSurface.RightWall;
			// Pushes the body back from a wall nearer than ColliderTouchDistance; the left case
			// mirrors this.
			if (hit.point.x - _collider.bounds.center.x < PhysicValues.ColliderTouchDistance) {
				this.transform.position += (PhysicValues.ColliderTouchDistance - (hit.point.x - _collider.bounds.center.x)) * Vector3.left;
			}
		}

		hit = CheckSide(DirectionLeft, _collider.bounds.center, Vector3.left, PhysicValues.ColliderCheckDistance, CollisionUseBox);
		if (hit.collider != null) {
			collidedSurface |= CollidedSurface.LeftWall;
			if (_collider.bounds.center.x - hit.point.x < PhysicValues.ColliderTouchDistance) {
				this.transform.position += (PhysicValues.ColliderTouchDistance - (_collider.bounds.center.x - hit.point.x)) * Vector3.right;
			}
		}

        hit = CheckSide(DirectionUp, _collider.bounds.center, Vector3.up, PhysicValues.ColliderCheckDistance + PhysicValues.CheckGroundOffset + 0.05f, CollisionUseSphere);
        if (hit.collider != null) {
            collidedSurface |= CollidedSurface.Ceiling;


            // A ceiling with an active PlayerKiller kills; without one, a tracked object rising
            // faster than 1 kills, which for a PlayerKiller ceiling also needs the tracker to be
            // the one underfoot.
            PlayerKiller playerKiller = hit.collider.GetComponent<PlayerKiller>();
            if (playerKiller != null) {
                if (playerKiller.isPlayerKiller == true && GameSceneManager.instance.isPlayerDead == false) {
                    GetComponent<IDeath>().BulletDeath();
                    if (GetComponent<MagicalProjection>() == null) {
                        playerKiller.ChangeLayer(false);
                    }
                    
                } else if (_movingObject != null && _movingObject.Velocity.y > 1f && _movingObject == GetMovingObjectByDirection(DirectionDown) && GameSceneManager.instance.isPlayerDead == false) {
                    GetComponent<IDeath>().BulletDeath();
                    if (GetComponent<MagicalProjection>() == null) {
                        playerKiller.ChangeLayer(true);
                    }
                }
            } else {
                if (_movingObject != null && _movingObject.Velocity.y > 1f && GameSceneManager.instance.isPlayerDead == false) {
                    GetComponent<IDeath>().BulletDeath();
                }
            }

			if (hit.point.y - _collider.bounds.center.y < PhysicValues.ColliderTouchDistance) {
				this.transform.position += (PhysicValues.ColliderTouchDistance - (hit.point.y - _collider.bounds.center.y)) * Vector3.down;
			}
		}

        // The ground probe starts CheckGroundOffset below the bounds centre.
        hit = CheckSide(DirectionDown, _collider.bounds.center - new Vector3(0, PhysicValues.CheckGroundOffset, 0f), Vector3.down, PhysicValues.ColliderCheckDistance, CollisionUseSphere);

		if (hit.collider != null) {
            collidedSurface |= CollidedSurface.Ground;
            if (IsFalling()) {
                if (_collider.bounds.min.y - hit.point.y < PhysicValues.ColliderTouchDistance) {
                    // The upward snap while falling happens only when the hit lies exactly under
                    // the centre.
                    if (hit.point.x == _collider.bounds.center.x) {
                        this.transform.position += (PhysicValues.ColliderTouchDistance - (_collider.bounds.min.y - hit.point.y)) * Vector3.up;
                    }
                }
            }
		}
		
		// Edge probes are rays one capsule radius to the right and left of centre; subtracting
		// -radius moves the right one to +x.
		hit = CheckSide(DirectionSlopeRight, _collider.bounds.center - new Vector3(-_collider.radius, PhysicValues.CheckGroundOffset, 0f), Vector3.down, SlopeValues.slopeCheckDistance, CollisionUseRay);
		if(hit.collider != null) {
			collidedSurface |= CollidedSurface.SlopeRight;
		}
		hit = CheckSide(DirectionSlopeLeft, _collider.bounds.center - new Vector3(_collider.radius, PhysicValues.CheckGroundOffset, 0f), Vector3.down, SlopeValues.slopeCheckDistance, CollisionUseRay);
		if(hit.collider != null) {
			collidedSurface |= CollidedSurface.SlopeLeft;
		}
		
		// Sets no flag; only its normal is read, by GetMovementDir.
		hit = CheckSide(DirectionSlopeDown, _collider.bounds.center - new Vector3(0, PhysicValues.CheckGroundOffset, 0f), Vector3.down, SlopeValues.slopeCheckDistance, CollisionUseSphere);

		
		
		
		return collidedSurface;
	}

    private void UpdateCollisionMask() {
        _collisionMask = StaticEnvLayerMask | DynamicEnvLayerMask;
    }

	public void ResetDynamicEnvLayerMask() {
		DynamicEnvLayerMask = InitialDynamicEnvLayerMask;
		UpdateCollisionMask();
	}

	/// <summary>
	/// Adds a named layer to the dynamic mask and rebuilds the collision mask so probes see it at
	/// once.
	/// </summary>
	public void AddToDynamicEnvLayerMask(string layerName) {
		DynamicEnvLayerMask = DynamicEnvLayerMask | LayerMask.GetMask(layerName);
		UpdateCollisionMask();
	}

	/// <summary>
	/// Priority: pull/push from plain ground or a bump when CheckPullPush finds a target, then
	/// climbing, then a lever from plain ground. Flags are set before starting and the start
	/// methods clear them on failure.
	/// </summary>
	public void ItemHoldStart()
	{
		if(!_pullPushStarted && (IsOnGroundState() || IsOnBump()) && PullPushTargetList.Count > 0 && CheckPullPush(PullPushTargetList))
		{
			_pullPushStarted = true;
		    PullPushStart();
		}
		else if(!_climbStarted && !_pullPushStarted && ClimbTarget)
		{
			_climbStarted = true;
		    ClimbStart();
		}
        else if(!_leverStarted && !_climbStarted && !_pullPushStarted && IsOnGroundState() && LeverTarget)
        {
            _leverStarted = true;
            LeverStart();
        }
	}
	
	/// <summary>
	/// Ends whichever interaction is active, in the same priority order.
	/// </summary>
	public void ItemHoldEnd()
	{
		if(_pullPushStarted) {
			PullPushEnd();
		}
		else if(_climbStarted) {
			ClimbEnd();
		}
        else if (_leverStarted) {
            LeverEnd();
        }
	}
	
	/// <summary>
	/// Compares only x positions; a target at the same x is not faced.
	/// </summary>
	private bool IsFacingTarget(Rigidbody target)
	{
		if(!target) {
			return false;
		}

		bool facing = false;
		float targetX = target.transform.position.x - transform.position.x;
		if((FacingLeft && targetX < 0) || (!FacingLeft && targetX > 0)) {
			facing = true;
		}
		
		return facing;
	}
	
	public string GetPullPushSoundMaterial() {
		if(PullPushTarget != null) {
			PullPushable ppable = PullPushTarget.gameObject.GetComponent<PullPushable>();
			if(ppable != null) {
				return ppable.GetSoundMaterial();
			}
		}
		return "Stone";
	}
	
	/// <summary>
	/// Needs PullPushTarget from CheckPullPush. Parenting the object to the body makes it follow
	/// the body's moves, and its old parent is kept for PullPushEnd.
	/// </summary>
	public void PullPushStart() {
		_velocity = Vector3.zero;
		_pullPushTargetOldParent = PullPushTarget.transform.parent;
		PullPushTarget.transform.parent = transform;
		// Turn off collisions between player and pushpull obj
		LayerHelper.SetLayerRecursively(PullPushTarget.gameObject, LayerHelper.DynamicEnvironment2);
		
		ChangeState(MotorState.PullPushIdle);
	}
	
	/// <summary>
	/// Constraints are restored while the target is still known, then parent and layer, then the
	/// target is cleared and the state changes only if still in pull/push.
	/// </summary>
	public void PullPushEnd(bool changeState = true) {
        _pullPushStarted = false;
		unlockPullPushMovement ();
        
		if (PullPushTarget) {
			PullPushTarget.transform.parent = _pullPushTargetOldParent;
			_pullPushTargetOldParent = null;
			// Turn collisions back on between player and pushpull obj
			LayerHelper.SetLayerRecursively(PullPushTarget.gameObject, LayerHelper.DynamicEnvironment);
		}

		if (OnPullPushExit != null) {
			OnPullPushExit();
		}
		PullPushTarget = null;
		
		if (changeState == true && IsOnPullPush()) {
			ChangeState(MotorState.OnGround);
		}
    }
	
	/// <summary>
	/// Null and targets whose hash code matches one already listed are not added.
	/// </summary>
	public void AddPullPushTargetToList(Rigidbody target) {
		if(target == null) {
			return;
		}
		
		bool canAdd = true;
		foreach(Rigidbody r in PullPushTargetList) {
			if(r.GetHashCode() == target.GetHashCode()) {
				canAdd = false;
			}
		}
		
		if(canAdd) {
			PullPushTargetList.Add(target);
		}
	}
	
	public void RemovePullPushTargetFromList(Rigidbody target) {
		if(target) {
			PullPushTargetList.Remove(target);
		}

		// A null target matches when no target is active, which also runs PullPushEnd.
		if (target == PullPushTarget) {
			PullPushEnd();
		}
	}
	
	/// <summary>
	/// Replaces the list without ending an active pull/push.
	/// </summary>
	public void ResetPullPushTargetList() {
		PullPushTargetList = new ArrayList();
	}
	
	/// <summary>
	/// Keeps tagged, faced PullPushable bodies that overlap vertically: the object's lowest bottom
	/// corner below the magic location and the lower check below its highest top corner. Logs must
	/// also lie outside 0.35 of the body's x on both sides.
	/// </summary>
	private bool CheckPullPush(ArrayList targets) {
		ArrayList allowedTargets = new ArrayList();
		for (int i = 0; i < targets.Count; i++)
		{
			Rigidbody rb = (Rigidbody) targets[i];

			if(rb.CompareTag(TagHelper.PullPush1) && IsFacingTarget(rb))
			{
				PullPushable ppable = rb.gameObject.GetComponent<PullPushable>();
				if(ppable) {
					if (Mathf.Min(ppable._relativeBottomRightPoint.y, ppable._relativeBottomLeftPoint.y) < _magicLocation.position.y) {
						if (_lowerCheck.position.y < Mathf.Max(ppable._relativeTopLeftPoint.y, ppable._relativeTopRightPoint.y)) {
							if (ppable is PullPushableLog) {
								if (ppable._relativeTopLeftPoint.x < this.transform.position.x + 0.35f && this.transform.position.x - 0.35f < ppable._relativeTopRightPoint.x) {

								} else {
									allowedTargets.Add(rb);
								}
							} else {
								allowedTargets.Add(rb);
							}
						}
					}
				}
				
				
			}
		}
		
		// With several candidates the one whose nearest corner is closest in y to the magic
		// location wins: corners at y 1 and 0 with the magic location at 2 score 1. With none,
		// PullPushTarget keeps its value.
		if(allowedTargets.Count == 1) {
			PullPushTarget = (Rigidbody)allowedTargets[0];
		}
		else if(allowedTargets.Count > 1)
		{
			float minDist = Mathf.Infinity;
			for (int i = 0; i < allowedTargets.Count; i++) {
				Rigidbody rb = (Rigidbody)allowedTargets[i];
				PullPushable ppable = rb.gameObject.GetComponent<PullPushable>();
				
				float distanceTopRight= Mathf.Abs(_magicLocation.position.y - ppable._relativeTopRightPoint.y);
				float distanceTopLeft = Mathf.Abs(_magicLocation.position.y - ppable._relativeTopLeftPoint.y);
				float distanceBottomRight = Mathf.Abs(_magicLocation.position.y - ppable._relativeBottomRightPoint.y);
				float distanceBottomLeft = Mathf.Abs(_magicLocation.position.y - ppable._relativeBottomLeftPoint.y);
				
				float minTop = Math.Min(distanceTopRight, distanceTopLeft);
				float minBottom = Math.Min(distanceBottomRight, distanceBottomLeft);
				float min = Math.Min(minTop, minBottom);
				
				if( min < minDist) {
					PullPushTarget = (Rigidbody)allowedTargets[i];
					minDist = min;
				}
			}
		}
		
		return PullPushTarget != null;
	}
	
	/// <summary>
	/// Leaves z rotation free so the object can tip; lockPullPushMovement also freezes it and stops
	/// motor movement.
	/// </summary>
	public void unlockPullPushMovement() {
		_pullpushMovement = true;
		if (PullPushTarget != null) {
			PullPushTarget.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
		}
	}
	
	public void lockPullPushMovement() {
		_pullpushMovement = false;
		// Invoked without a null check.
		OnPullPushBlocked();
		if (PullPushTarget != null) {
			PullPushTarget.constraints = RigidbodyConstraints.FreezePositionZ |
				RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
		}
	}
	
	/// <summary>
	/// Needs a Climbable on ClimbTarget; the body is placed 0.335 or -0.385 from it in x depending
	/// on the climbable's facing, and only if a capsule there is free.
	/// </summary>
	public void ClimbStart ()
	{
		bool climbFacingLeft = ClimbTarget.gameObject.GetComponent<Climbable>().FacingLeft;
		float xOffset = climbFacingLeft ? 0.335f : -0.385f; 
		
		// From a ledge, a climb starts only with downward input, snapping 0.1 lower straight into
		// ClimbDown.
		if (IsOnLedge() && NormalizedYMovement >= 0) {
			_climbStarted = false;
		} else if ((IsOnLedgeHold() && NormalizedYMovement < 0) || (PreviousState == MotorState.OnLedge && NormalizedYMovement < 0)) {

			Vector3 new_pos = new Vector3 (ClimbTarget.transform.position.x + xOffset, transform.position.y - 0.1f, transform.position.z);
			if (IsPositionAvailable(new_pos, ~LayerMask.GetMask(LayerHelper.MagicalForm, LayerHelper.Player, LayerHelper.Camera, LayerHelper.PullPushColliders, LayerHelper.Ignore))) {
				ClimbSnap (new_pos, climbFacingLeft);
				ChangeState (MotorState.ClimbDown);
			} else {
				_climbStarted = false;
			}
		} else {
			Vector3 new_pos = new Vector3 (ClimbTarget.transform.position.x + xOffset, transform.position.y, transform.position.z);
			if (IsPositionAvailable (new_pos, ~LayerMask.GetMask (LayerHelper.MagicalForm, LayerHelper.Player, LayerHelper.Camera, LayerHelper.PullPushColliders, LayerHelper.Ignore))) {
				ClimbSnap (new_pos, climbFacingLeft);
				ChangeState (MotorState.ClimbIdle);
			} else {
				_climbStarted = false;
			}
		}
	}
	
	/// <summary>
	/// Turns gravity off for the climb and re-arms hangs.
	/// </summary>
	private void ClimbSnap(Vector3 pos, bool climbFacingLeft) {
		_velocity = Vector3.zero;
		_ignoreGravity = true;
		_canHangAgain = true;
		SetFacing(climbFacingLeft);
		transform.position = pos;
	}
	
	/// <summary>
	/// Only clears the flag; UpdateState then leaves the climb, to OnGround on ground and to
	/// Falling otherwise.
	/// </summary>
	public void ClimbEnd ()
	{
        _climbStarted = false;

    }

    public void LeverStart() {
        if (SnapToLever() == true) {
            _velocity = Vector3.zero;
            ChangeState(MotorState.OnLever);
        } else {
            _leverStarted = false;
        }
    }

    public void LeverEnd() {
        _leverStarted = false;
		ChangeState(MotorState.OnGround);
    }

    private bool IncLever() {
        if (LeverTarget && IsOnLever()) {
            return LeverTarget.IncLever();
        }
        return false;
    }

    private bool DecLever() {
        if (LeverTarget && IsOnLever()) {
            return LeverTarget.DecLever();
        }
        return false;
    }
	
	/// <summary>
	/// Centres the body on the lever in x and faces right if a capsule there is free; otherwise
	/// reports OnInteractUnable.
	/// </summary>
	private bool SnapToLever() {
		if (LeverTarget == null) {
			return false;
		}
		Vector3 new_pos = new Vector3(LeverTarget.gameObject.transform.position.x, transform.position.y, transform.position.z);
		if (IsPositionAvailable(new_pos, ~LayerMask.GetMask(LayerHelper.MagicalForm, LayerHelper.Camera, LayerHelper.Player, LayerHelper.PullPushColliders, LayerHelper.Ignore))) {
			transform.position = new_pos;
            SetFacing(false);
			return true;
		} else {
            OnInteractUnable();
            return false;
		}
	}
	
	public void ResetJumpingPressed()
	{
		_jumpingPressed = false;
	}
	
	public void EnableJumps (bool enable)
	{
		JumpValues.EnableJumps = enable;
	}
	
	/// <summary>
	/// Only records the press; HandleJumping consumes it in the next UpdateVelocity. Hanging on a
	/// faced ledge also requests a ledge climb.
	/// </summary>
	public void Jump() {
		if (IsInAir()) {
			return;
		}
		_jumpingPressed = true;
		if (FacingWallCheck() && IsOnLedge()) {
			_ledgeClimb = true;
		}
    }

	/// <summary>
	/// Launch speed for the height: v = sqrt(-2 h g), so 1.5 with -39.24 gives about 10.85.
	/// </summary>
	private float CalculateJumpVelocity(float height) {
        float v0y = Mathf.Sqrt(-2 * height * PhysicValues.GravityMultiplier * Physics.gravity.y);
        return v0y;
    }
	
	/// <summary>
	/// Input freeze or ignored movement discards the press; it is cleared at the end in every case
	/// so it fires at most once.
	/// </summary>
	private void HandleJumping() {
		if(IsIgnoreMovement() || IsInputFreeze()) {
			_jumpingPressed = false;
		}
		
		if(JumpValues.EnableJumps && _jumpingPressed) {
			
			bool performJump = true;


            // Plain ground and bump jump straight up and break a breakable platform underfoot
            // after 0.01.
            if (IsOnGroundState() || IsOnBump()) {
				_velocity.y = CalculateJumpVelocity(JumpValues.JumpHeight);
                if(OnNormalJump != null)
                    OnNormalJump();

                if (_collidersAgainst[DirectionDown] != null) {
                    BreakableParent platform = _collidersAgainst[DirectionDown].gameObject.GetComponentInParent<BreakableParent>();
                    BreakPlatform(platform, 0.01f);
                }
			} else {
				bool wallJumped = false;
                if (JumpValues.EnableWallJumps) {
                    if (FacingWallCheck()) { 
                        if (HasFlag(CollidedSurface.LeftWall) || HasFlag(CollidedSurface.RightWall)) {
                            if (IsOnWallHold() || IsOnWallSliding()) {
                                // Wall jump speed is 10.85 times 0.3, about 3.26, along (0.342,
                                // 0.940), about (1.11, 3.06); x is positive off a left wall and
                                // negative off a right one.
                                _velocity = _wallJumpVector * CalculateJumpVelocity(JumpValues.JumpHeight) * WallValues.WallJumpMultiplier;
								_velocity.x *= HasFlag(CollidedSurface.LeftWall) ? 1 : -1;
								SetFacing(_velocity.x < 0);
								IgnoreMovement(WallValues.IgnoreMovementAfterJump, true);
								if(OnWallJump != null) {
									OnWallJump();
								}
								wallJumped = true;
                            }
                        }
                    }
                }

				if (!wallJumped) {
					// Without a wall jump, an air jump is used if any remain; otherwise no state
					// change happens.
					if (_airJumpCount < JumpValues.NumOfAirJumps) {
						_velocity.y = CalculateJumpVelocity(JumpValues.JumpHeight);
						_airJumpCount++;
						if (OnAirJump != null)
							OnAirJump();
					} else {
						performJump = false;
					}
				}
			}
			
			if (performJump) {
				ChangeState (MotorState.Jumping);
			}
		}
		_jumpingPressed = false;
	}

    /// <summary>
    /// Blocks wall jumps for WallHoldJumpDelay; skips if already blocked, so one release timer runs
    /// at a time.
    /// </summary>
    private void preventWallJumpSpam() {
        if (JumpValues.EnableWallJumps == true) {
            JumpValues.EnableWallJumps = false;
            TimeManager.instance.StartTimer(WallValues.WallHoldJumpDelay, delegate {
                JumpValues.EnableWallJumps = true;
            }, false);
        }
    }

    public void LedgeTeleport() {
        transform.position += _telVec;
        _velocity = Vector3.zero;
    }

    public void LedgeDownTeleport() {
        transform.position += _downVec;
        _velocity = Vector3.zero;
    }

	public void DispatchLedgeClimbStart() {
	}

    public void DispatchLedgeDownStart() { }

    public void DispatchLedgeClimbEnd() {
        _ledgeClimbStarted = false;
        BehaviouralFreeze = false;
    }

    public void DispatchLedgeClimbTeleport() {
        LedgeTeleport();
    }

    /// <summary>
    /// After a drop the body hangs on the ledge.
    /// </summary>
    public void DispatchLedgeDownEnd() {
        _ledgeDownStarted = false;
        LedgeSnap();
        BehaviouralFreeze = false;
    }

    public void DispatchLedgeDownTeleport() {
        LedgeDownTeleport();
    }

    public void DispatchMoveSpeedChange(float c) {
        moveSpeedCoef = c;
	}

    /// <summary>
    /// Enters OnLedge first, then aligns only against a BoxCollider: the upper check is moved onto
    /// the box corner nearest to it, plus -0.15 or 0.18 in x by facing.
    /// </summary>
    private void LedgeSnap() {
        _velocity = Vector3.zero;
        _canHangAgain = false;
        OnLedgeClimbUnable(false);
        ChangeState(MotorState.OnLedge);

        BoxCollider col = FacingLeft ? _collidersAgainst[DirectionLeft] as BoxCollider : _collidersAgainst[DirectionRight] as BoxCollider;
        if (col == false) {
            return;
        }

		
		
		float xOffset = FacingLeft ? -0.15f : 0.18f;

        Vector3 closestCorner = GetClosestCornerTo(col, _upperCheck.position);
        Vector3 vectorDifference = transform.position - _upperCheck.position; 
        transform.position = new Vector3(closestCorner.x + vectorDifference.x + xOffset, closestCorner.y + vectorDifference.y, transform.position.z);
    }

	/// <summary>
	/// Corners in x and y are measured from the box's transform position with its bounds extents,
	/// so they match the box when its pivot sits at the bounds centre.
	/// </summary>
	private Vector3 GetClosestCornerTo(BoxCollider col, Vector3 referencePoint) {
        Vector3[] corners = new Vector3[4];
        corners[0] = col.transform.position + new Vector3(-col.bounds.extents.x, -col.bounds.extents.y, col.bounds.extents.z);
        corners[1] = col.transform.position + new Vector3(col.bounds.extents.x, col.bounds.extents.y, col.bounds.extents.z);
        corners[2] = col.transform.position + new Vector3(-col.bounds.extents.x, col.bounds.extents.y, col.bounds.extents.z);
        corners[3] = col.transform.position + new Vector3(col.bounds.extents.x, -col.bounds.extents.y, col.bounds.extents.z);

        return GetClosestPointTo(referencePoint, corners);
    }
	

	/*
	* Returns the closest point or corner to the base point. Points are given in an array
	*/
	private Vector3 GetClosestPointTo(Vector3 basePoint, Vector3[] pointsToCheck) {
		Vector3 closestPoint = Vector3.zero;
		float closestDistance = Mathf.Infinity;
		// Ties keep the earlier point; an empty array returns Vector3.zero.
		for (int i = 0; i < pointsToCheck.Length; i++) {
			Vector3 p = pointsToCheck[i];
			float distance = Vector3.Distance(p, basePoint);
			if (distance < closestDistance) {
				closestPoint = p;
				closestDistance = distance;
			}
		}
		return closestPoint;
	}

    private bool FacingWallCheck() {
        return (HasFlag(CollidedSurface.RightWall) && FacingLeft == false) || (HasFlag(CollidedSurface.LeftWall) && FacingLeft);
    }

	/// <summary>
	/// Skipped while rising. Order: ledge climb from a hang, then ledge grab, then ledge drop from
	/// the ground, then wall hold; each successful step returns.
	/// </summary>
	private void HandleWallInteraction() {
        if (IsJumping()) {
			return;
		}

        if (WallValues.EnableLedgeHold) {
            if (FacingWallCheck() && IsOnLedge() && !_ledgeClimbStarted) {
                // Up input or a jump press while hanging starts a climb if the body fits at the
                // _telVec offset; otherwise the climb is refused and the body stays frozen.
                if (NormalizedYMovement > NearZero || _ledgeClimb) {
                    if (IsPositionAvailable(transform.position + _telVec, ~LayerMask.GetMask(LayerHelper.MagicalForm, LayerHelper.Player, LayerHelper.Camera, LayerHelper.PullPushColliders, LayerHelper.Ignore))
                        && FacingWallCheck()) {
                        _ledgeClimb = false;
                        _canHangAgain = false;
                        _ledgeClimbStarted = true;
                        _velocity = Vector3.zero;
						BehaviouralFreeze = true;
                        ChangeState(MotorState.LedgeClimb);
                    } else {
                        BehaviouralFreeze = true;
                        NormalizedYMovement = 0;
                        _ledgeClimb = false;
                        OnLedgeClimbUnable(true);
                    }
					return;
                }
            }

			if (FacingWallCheck()) {
			    // A ledge is grabbed only while descending or climbing, once per arming, and a
			    // breakable ledge starts breaking after 0.1.
			    if (_velocity.y <= 0 || IsOnClimb() == true) {
			        if (!IsOnLedgeHold() && !IsOnLedgeClimb() && CheckIfAtLedge() && _canHangAgain) {
			            LedgeSnap();
			            NormalizedYMovement = 0;
						_ledgeClimb = false;
						
						BreakableParent platform = null;
						if(FacingLeft) {
							platform = _collidersAgainst[DirectionLeft].gameObject.GetComponentInParent<BreakableParent>();
						}
						else {
							platform = _collidersAgainst[DirectionRight].gameObject.GetComponentInParent<BreakableParent>();
						}
						BreakPlatform(platform, 0.1f);
						return;
			        }
			    }

			}

            if (IsOnGroundState() || IsOnBump()){
				if(!_ledgeDownStarted) {
                if (NormalizedYMovement < -0.5f || _ledgeDown) {
                    Vector3 cornerPos = Vector3.zero;
                    Vector3 offsetVector = Vector3.zero;
					_downVec = Vector3.zero;
                    bool turnLeft = FacingLeft;
                    // Climbing down an edge needs exactly one side probe on flat ground, within
                    // 0.0005 of straight up, of a box collider. Both the hang spot and the spot
                    // after the drop must be free.
                    if (HasFlag(CollidedSurface.SlopeLeft) && !HasFlag(CollidedSurface.SlopeRight) && _colliderNormals[DirectionSlopeLeft].y >= 0.9995f && _collidersAgainst[DirectionSlopeLeft] is BoxCollider) {
                        offsetVector = new Vector3(-0.18f, 0.63f, 0f);
						_downVec = new Vector3(0.575f,-1.049f,0f);
                        // The hang spot is the box corner nearest the body plus the offset, the
                        // landing spot adds _downVec, and the body turns to face the box it hangs
                        // from.
                        cornerPos = GetClosestCornerTo(_collidersAgainst[DirectionSlopeLeft] as BoxCollider, transform.position);
                        turnLeft = true;
                    }  else if (!HasFlag(CollidedSurface.SlopeLeft) && HasFlag(CollidedSurface.SlopeRight) && _colliderNormals[DirectionSlopeRight].y >= 0.9995f && _collidersAgainst[DirectionSlopeRight] is BoxCollider) {
                        offsetVector = new Vector3(0.21f, 0.63f, 0f);
						_downVec = new Vector3(-0.575f,-1.049f,0f);
                        cornerPos = GetClosestCornerTo(_collidersAgainst[DirectionSlopeRight] as BoxCollider, transform.position);
                        turnLeft = false;
                    }

                    if (offsetVector != Vector3.zero) {
                        Vector3 newPos = new Vector3(cornerPos.x + offsetVector.x, cornerPos.y + offsetVector.y, transform.position.z);
		
						Vector3 climbDownFinalPos = newPos + _downVec;
						if (IsPositionAvailable(climbDownFinalPos, ~LayerMask.GetMask(LayerHelper.MagicalForm, LayerHelper.Player, LayerHelper.Camera, LayerHelper.PullPushColliders, LayerHelper.Ignore)) && IsPositionAvailable(newPos, ~LayerMask.GetMask(LayerHelper.MagicalForm, LayerHelper.Player, LayerHelper.Camera, LayerHelper.PullPushColliders, LayerHelper.Ignore))) {
							_velocity = Vector3.zero;
							transform.position = newPos;
							_ledgeDown = false;
							_ledgeDownStarted = true;
                            BehaviouralFreeze = true;                       
                            SetFacing(turnLeft);
						    ChangeState(MotorState.LedgeDown);
                        } else {
                            OnInteractUnable();
                        }
                    }
                }
				}
			}
		}

        if (WallValues.EnableWallHold) {
            // A hold needs a faced wall, an armed hang, no upward speed and CheckIfAtWallHold; it
            // stops the body and starts the hold timer.
            if (FacingWallCheck() && _canHangAgain && _velocity.y <= 0 && CheckIfAtWallHold()) { 
                _velocity = Vector3.zero;
                _canHangAgain = false;
                _wallHoldFrames = TimeManager.GetProjectFrameCount(WallValues.WallHoldDuration);

				preventWallJumpSpam();
				ChangeState (MotorState.OnWallHold);
                return;
            } 
        }
	}

	/// <summary>
	/// Needs a bump target, no movement lock and this controller being the active one; the
	/// PassableWall comes from the bumped collider's parents.
	/// </summary>
	public void PassWall() {
		if (_bumpTarget != null) {
			PassableWall pw = _bumpTarget.gameObject.GetComponentInParent<PassableWall>();
			if (IsOnBump() && !IsIgnoreMovement() && GameSceneManager.instance.GetActivePlayerController() == this) {
				OnMagicalFormWallPass(pw);
			}
		}
	}
	
	/// <summary>
	/// The scripted methods below stop motion and freeze behaviour; the matching Dispatch methods
	/// move the body to fixed places and release the freeze.
	/// </summary>
	public void Chapter2CutsceneStart() {
		OnChapter2CutsceneStart();
		BehaviouralFreeze = true;
        _velocity = Vector3.zero;
        NormalizedXMovement = 0;
	}
	
	public void Chapter2CutsceneEnd() {
		OnChapter2CutsceneEnd();
	}
	
	public void DispatchChapter2CheckpointEnd() {
		transform.position += new Vector3(4.2f,1.5f,0f);
		EnableJumps(true);
        BehaviouralFreeze = false;
	}
	
	public void Chapter3CutsceneStart() {
		OnChapter3CutsceneStart();
        _velocity = Vector3.zero;
        NormalizedXMovement = 0;
        transform.position = new Vector3(-518.75f, transform.position.y, transform.position.z);
        BehaviouralFreeze = true;
    }
	
	public void Chapter3CutsceneEnd() {
		OnChapter3CutsceneEnd();
        
	}
	
	public void DispatchChapter3CheckpointEnd() {
		transform.position = new Vector3(-516.8f, -317.12f, 0f);
        BehaviouralFreeze = false;

    }

    public void Chapter4FallStart() {
        OnChapter4FallStart();
        _velocity = Vector3.zero;
        NormalizedXMovement = 0;
		transform.position = new Vector3(597.75f, 57.56f, 0f);
		BehaviouralFreeze = true;
	}
	
	public void DispatchChapter4FallEnd() {
		transform.position = new Vector3(598.62f, 55.9422f, 0f);
        BehaviouralFreeze = false;
    }

	public void Chapter4ClimbStart() {
        OnChapter4ClimbStart();
        _velocity = Vector3.zero;
        NormalizedXMovement = 0;
		transform.position = new Vector3(608.685f, 58.82f, transform.position.z);
		BehaviouralFreeze = true;
	}
	
	public void DispatchChapter4ClimbEnd() {
		BehaviouralFreeze = false;
	}

	public void Chapter4AscendStart() {
		OnChapter4AscendStart();
	}
	
	/// <summary>
	/// Yellow-tagged platforms and bodies with MagicalProjection never break; otherwise input stays
	/// frozen until the timer fires, then is released and the platform breaks.
	/// </summary>
	private void BreakPlatform(BreakableParent platform, float delay) {
		if(platform != null && !platform.CompareTag(TagHelper.YellowPlatform) && GetComponent<MagicalProjection>() == null) {
			FreezeInput = true;
			TimeManager.instance.StartTimer(delay, delegate{
				FreezeInput = false;
				platform.Break(Vector3.right);
			}, false);
		}
	}

	/// <summary>
	/// Only from plain ground or a bump: input freezes, then after a 1 timer a 0.5 fade begins, and
	/// after another 0.5 the scene restarts.
	/// </summary>
	public void RestartFromCheckpoint() {
		if(IsOnGroundState() || IsOnBump()) {
			FreezeInput = true;
			OnRestartFromCheckpoint();
			_velocity = Vector3.zero;
			TimeManager.instance.StartTimer(1f, delegate{
			StaticSceneManager.instance.loadingPanel.StartFadeIn(0.5f);
				
				TimeManager.instance.StartTimer(0.5f, delegate{
					GameSceneManager.instance.RestartFromCheckpoint();
				}, false);
			}, false);
		}
	}

	/// <summary>
	/// Needs magicForm, which only a Player-tagged controller gets in Start.
	/// </summary>
	public void Die() {
		_velocity = Vector3.zero;
		FreezeInput = true;
		
		magicForm.Explode();
	}

	/// <summary>
	/// Input is not released if the player has died in the meantime.
	/// </summary>
	public void InputFreezeForSeconds(float f)
	{
		FreezeInput = true;
        TimeManager.instance.StartTimer(f, delegate {
            if (GameSceneManager.instance.isPlayerDead == false) {
                FreezeInput = false;
            }
        }, false);
	}
	
	public void FreezeControllerForSeconds(float f)
	{
		FreezeController(true);
		TimeManager.instance.StartTimer(f, delegate{
			FreezeController(false);
		}, false);
	}

	/// <summary>
	/// Input counts as frozen when either flag is set.
	/// </summary>
	public bool IsInputFreeze() {
		return FreezeInput || BehaviouralFreeze;
	}

}
