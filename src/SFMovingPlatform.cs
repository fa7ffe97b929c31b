/*
 * Platform that shuttles between startPoint and endPoint under the control of its parent
 * SFMovingPlatformGroup. The group starts and stops it through StartPlatform and StopPlatform, and
 * reads IsStopped and platformLocked each frame. A move starts a TimeManager timer whose ticks
 * lerp the DynamicObjectTracker position. On completion, OnTimerComplete picks the next leg from
 * the group's loop, activation and deactivation flags. Update box-casts along the current
 * direction and sets platformLocked when blocked, leaving the group to stop every platform.
 */
using UnityEngine;
using UnityEngine.Events;


[RequireComponent(typeof(DynamicObjectTracker))]
public class SFMovingPlatform : SFConstruction
{

    public int passiveState;

    public SFElevatorFloor targetPoint;

    private Vector3 currentPosition;
    private Vector3 targetPosition;
    private Collider col;

    public float goSpeed = 1.0f;
    public float returnSpeed = 2.0f;

    private float travelTime;
    private float currentTime;

    public bool platformLocked;
    public bool lockedByGroup;

    public Vector3 savedPosition;
    public Quaternion savedRotation;

    private MiniTimer floorTimer;
    private MiniTimer loopStartTimer;

    private Vector3 horizontalDirection;
    private Vector3 verticalDirection;

    private int activeLayerMask;

    /// <summary>
    /// Starts true so the group sees a fresh platform as idle and starts it.
    /// </summary>
    private bool stopped = true;
    /// <summary>
    /// Only the first leg after start, or after coming to rest, passes initialDelay to its timer.
    /// </summary>
    private bool firstMovement = true;
    public bool playSound = true;

    public SFElevatorFloor startPoint;
    public SFElevatorFloor endPoint;

    private SFMovingPlatformGroup parentGroup;


    private void SetStopped(bool val)
    {
        stopped = val;
    }

    public bool IsStopped()
    {
        return stopped;
    }

    protected override void Reset()
    {
        base.Reset();
        SetStateListLength(2);
        SetStateLabel(0, "Pasif");
        SetStateLabel(1, "Aktif");
        passiveState = 1;
    }
    protected override void Start()
    {
        base.Start();

        // The group must be a parent; MoveToTarget and OnTimerComplete both read it.
        parentGroup = GetComponentInParent<SFMovingPlatformGroup>();
        col = ColliderHelper.GetNonTriggerCollider(this.gameObject, true);

        // World points use transform.position before a saved position is restored, so they stay
        // tied to where the platform was placed.
        startPoint.worldPosition = startPoint.position + transform.position;
        endPoint.worldPosition = endPoint.position + transform.position;

        horizontalDirection = Vector3.zero;
        verticalDirection = Vector3.zero;
        targetPoint = endPoint;

        // Negated mask: the box casts hit any layer except the ones named.
        activeLayerMask = ~LayerMask.GetMask(LayerHelper.Player, LayerHelper.Camera, LayerHelper.MagicalForm, LayerHelper.StaticEnvironment, LayerHelper.StaticEnvironment2, LayerHelper.StaticEnvironment3, LayerHelper.TrapBullet, LayerHelper.Ignore, LayerHelper.IgnorePlayer);


        OnStateChange();

        if (constructSaved)
        {
            transform.position = savedPosition;
            transform.rotation = savedRotation;
        }
    }

    private void DispatchAkEvent(string eventName)
    {
        if (playSound)
        {
            AkSoundEngine.PostEvent(eventName, gameObject);
        }
    }

    private void SetPlatformDirections()
    {
        //Vertical Direction
        if (currentPosition.y - targetPosition.y < 0)
        {
            verticalDirection = Vector3.up;
        }
        else if (currentPosition.y - targetPosition.y > 0)
        {
            verticalDirection = Vector3.down;
        }
        else
        {
            verticalDirection = Vector3.zero;
        }

        // horizontal direction
        if (currentPosition.x - targetPosition.x < 0)
        {
            horizontalDirection = Vector3.right;
        }
        else if (currentPosition.x - targetPosition.x > 0)
        {
            horizontalDirection = Vector3.left;
        }
        else
        {
            horizontalDirection = Vector3.zero;
        }
    }

    public void MoveToTarget()
    {
        currentPosition = transform.position;
        targetPosition = targetPoint.worldPosition;
        float distance = (currentPosition - targetPosition).magnitude;

        // A passive group makes this a no-op, so StartPlatform does nothing while the group is
        // off.
        if (!parentGroup.IsActive())
        {
            return;
        }

        float speed;
        // Moving toward endPoint uses goSpeed and moving back toward startPoint uses returnSpeed;
        // for example, 3 units at goSpeed 1 take 3 seconds, and the timer runs for 3.05.
        if (targetPoint == endPoint)
        {
            speed = goSpeed;
        }
        else
        {
            speed = returnSpeed;
        }

        SetPlatformDirections();
        
        travelTime = distance / speed;
        currentTime = 0;
        
        if (firstMovement)
        {
            firstMovement = false;
            floorTimer = TimeManager.instance.StartTimer(travelTime + 0.05f, initialDelay, OnTimerUpdate, () => OnTimerComplete(false), false);
        }
        else
        {
            floorTimer = TimeManager.instance.StartTimer(travelTime + 0.05f, OnTimerUpdate, () => OnTimerComplete(false), false);
        }

        loopStartTimer = TimeManager.instance.StartTimer(initialDelay, () => {
            DispatchAkEvent("ElevatorLoopStart");
        }, false);

        SetStopped(false);
    }

    /// <summary>
    /// Heads for startPoint at returnSpeed without checking the group, and marks its completion as
    /// a return.
    /// </summary>
    private void ReturnToStartTarget()
    {
        currentPosition = transform.position;
        targetPosition = startPoint.worldPosition;

        SetPlatformDirections();

        travelTime = (currentPosition - targetPosition).magnitude / returnSpeed;
        currentTime = 0;
        floorTimer = TimeManager.instance.StartTimer(travelTime + 0.05f, OnTimerUpdate, ()=> OnTimerComplete(true), false);
        loopStartTimer = TimeManager.instance.StartTimer(initialDelay, () => {
            DispatchAkEvent("ElevatorLoopStart");
        }, false);

        SetStopped(false);
    }

    public void StartPlatform()
    {
        MoveToTarget();
    }

    public void StopPlatform()
    {
        // The stop sound plays only if the platform was moving. targetPoint is kept, so a later
        // StartPlatform continues toward the same point from wherever the platform stopped.
        if (floorTimer != null)
        {
            if (!IsStopped())
            {
                DispatchAkEvent("ElevatorStopSound");
            }

            DispatchAkEvent("ElevatorLoopEnd");
            TimeManager.instance.CancelTimer(floorTimer);
            TimeManager.instance.CancelTimer(loopStartTimer);
            SetStopped(true);
        }
    }

    protected override void Update()
    {
        base.Update();

        if(col == null)
        {
            return;
        }

        // Only one axis is checked: vertical takes precedence, and the horizontal cast runs only
        // for a purely horizontal move, using half the height. Directions are not cleared on stop,
        // so the last leg's direction keeps being tested while the platform is idle.
        if (verticalDirection != Vector3.zero)
        {
            if (Physics.BoxCast(col.bounds.center, new Vector3(col.bounds.extents.x, col.bounds.extents.y, col.bounds.extents.z), verticalDirection, Quaternion.identity, 0.3f, activeLayerMask, QueryTriggerInteraction.Ignore))
            {
                platformLocked = true;
            }
            else
            {
                platformLocked = false;
            }
        }
        else if (horizontalDirection != Vector3.zero)
        {
            if (Physics.BoxCast(col.bounds.center, new Vector3(col.bounds.extents.x, col.bounds.extents.y / 2, col.bounds.extents.z), horizontalDirection, Quaternion.identity, 0.2f, activeLayerMask, QueryTriggerInteraction.Ignore))
            {
                platformLocked = true;
            }
            else
            {
                platformLocked = false;
            }
        }
    }

    private void OnTimerComplete(bool isReturn)
    {
        

        
        // With loop on, the target flips first. An active group keeps going, while a deactivated
        // one finishes the current leg, makes one return trip and then rests with the target reset
        // to endPoint. Example: deactivated while heading to endPoint, the arrival flips the
        // target to startPoint and ReturnToStartTarget runs; that return's completion then stops
        // the platform.
        if (parentGroup.loop)
        {
            DispatchAkEvent("ElevatorLoopEnd");
            // state set
            // set elevator to new target
            if (targetPoint == endPoint)
            {
                targetPoint = startPoint;
            }
            else
            {
                targetPoint = endPoint;
            }

            if (parentGroup.activation && !parentGroup.deactivation)
            {
                MoveToTarget();
            }
            else if (!isReturn)
            {
                ReturnToStartTarget();
            }
            else
            {
                firstMovement = true;
                SetStopped(true);
                targetPoint = endPoint;
            }
        }
        else
        {
            // Without loop, the platform plays its end sounds and starts no further leg.
            DispatchAkEvent("ElevatorLoopEnd");
            DispatchAkEvent("ElevatorStopSound");
        }

    }

    /// <summary>
    /// Ticks add TimeManager.DeltaTime, and Lerp clamps the ratio, so the extra 0.05 seconds lands
    /// the platform exactly on its target.
    /// </summary>
    private void OnTimerUpdate()
    {
        currentTime += TimeManager.DeltaTime;
        this.gameObject.GetComponent<DynamicObjectTracker>().Position = Vector3.Lerp(currentPosition, targetPosition, currentTime/travelTime);
    }

}
