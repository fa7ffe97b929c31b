/*
 * Elevator that moves between floors, one per state, whenever the inherited state logic picks a
 * new state. OnStateChange works out the travel time and directions, then starts a TimeManager
 * timer whose update callback lerps the DynamicObjectTracker position from the start point to the
 * chosen floor. Each frame Update box-casts ahead along the current vertical and horizontal
 * directions and calls StopElevator if anything on the active layers is in the way. While moving,
 * the elevator disables its own activators, and it re-enables them when the timer completes or is
 * stopped.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;


[RequireComponent(typeof(DynamicObjectTracker))]
public class SFElevator : SFConstruction
{

    /// <summary>
    /// One entry per state, at index id - 1; SetStateListLength keeps it the same length as states.
    /// </summary>
    public List<SFElevatorFloor> floors = new List<SFElevatorFloor>();


    public float speed = 1.0f;

    private float travelTime;
    private Vector3 startPosition;
    private Vector3 targetFloorPosition;
    private float currentTime;

    private MiniTimer floorTimer;
    private MiniTimer loopStartTimer;

    private Vector3 horizontalDirection;
    private Vector3 verticalDirection;
    public bool hasRamp = true;
    /// <summary>
    /// Widens the obstruction box along x on both sides: 1.05 with a ramp and 0 without.
    /// </summary>
    private float rampOffset;

    /// <summary>
    /// Built in OnStateChange from a negated layer list, so the box casts hit every layer except
    /// the ones named.
    /// </summary>
    private int activeLayerMask;

    public Vector3 savedPosition;
    public Quaternion savedRotation;

    private bool isMoving = false;
    /// <summary>
    /// Read by the loop-start sound timer so that no loop sound starts after a blocked move.
    /// </summary>
    private bool stoppedByObstruction = false;


    protected override void Start()
    {
        base.Start();

        for (int i = 0; i < floors.Count; i++)
        {
            // Floors are stored relative to the elevator and fixed to world space by adding
            // transform.position only. This happens before any saved position is restored, so the
            // floors stay anchored to the placed position.
            floors[i].worldPosition = floors[i].position + this.transform.position;
        }
        if(hasRamp)
            rampOffset = 1.05f;
        else
            rampOffset = 0.0f;

        horizontalDirection = Vector3.zero;
        verticalDirection = Vector3.zero;

        if (this.constructSaved)
        {
            this.transform.position = this.savedPosition;
            this.transform.rotation = this.savedRotation;
        }
    }

    public override void SetStateListLength(int length)
    {
        int delta = length - this.stateCount;
        if (delta > 0)
        {
            for (int i = 0; i < delta; i++)
            {
                SFState se = ScriptableObject.CreateInstance<SFState>();
                se.init(this.states.Count + 1);
                this.states.Add(se);
                this.stateCallbacks.Add(new UnityEvent());
                // i restarts at 0 for each call, so new floors get y = 0, 1, ... within the added
                // batch; growing from 2 to 4 states adds floors at y 0 and 1.
                floors.Add(new SFElevatorFloor(new Vector3(0.0f, i, 0.0f)));
            }
        }
        else
        {
            for (int i = delta; i < 0; i++)
            {
                this.states.RemoveAt(states.Count - 1);
                this.stateCallbacks.RemoveAt(stateCallbacks.Count - 1);
                this.floors.RemoveAt(floors.Count - 1);
            }
        }
        this.stateCount = length;


        this.stateString = new string[this.stateCount];
        for (int i = 0; i < this.stateCount; i++)
        {
            
            this.stateString[i] = states[i].label;
        }
    }




    public Vector3 GetFloorPosition(int index)
    {
        return floors[index].position;
    }

    public void SetFloorPosition(int index, Vector3 p)
    {
        floors[index].position = p;
    }

    protected override void Update()
    {
        base.Update();

        // Check to see if anything is on the elevator and stop the elevator if something is on/in the elevator
        BoxCollider dynamicAreaCollider = GetComponent<BoxCollider>();

        // Without a BoxCollider no obstruction check runs and the elevator never stops early.
        if (dynamicAreaCollider == null)
        {
            return;
        }
        // We can check our collider to see if there are any objects in it or surrounding it.
        if (verticalDirection != Vector3.zero)
        {
            // Casts the collider's box, widened in x by rampOffset, 0.3 units along the vertical
            // direction, ignoring triggers.
            if (Physics.BoxCast(dynamicAreaCollider.bounds.center, new Vector3(dynamicAreaCollider.bounds.extents.x + rampOffset, dynamicAreaCollider.bounds.extents.y, dynamicAreaCollider.bounds.extents.z), verticalDirection, Quaternion.identity, 0.3f, activeLayerMask, QueryTriggerInteraction.Ignore))
            {
                // We have to stop because something is in our way so leave the current transition
                StopElevator();
                // On a diagonal move the horizontal check below leaves this flag set.
                stoppedByObstruction = true;
            }
            else
            {
                // now we know there is no obstruction so we want to reset the stopper to false
                stoppedByObstruction = false;
            }
        }

        if (horizontalDirection != Vector3.zero)
        {
            // The horizontal cast uses a box 0.01 shorter in half-height than the vertical one and
            // reaches 0.2 units.
            if (Physics.BoxCast(dynamicAreaCollider.bounds.center, new Vector3(dynamicAreaCollider.bounds.extents.x + rampOffset, dynamicAreaCollider.bounds.extents.y - 0.01f, dynamicAreaCollider.bounds.extents.z), horizontalDirection, Quaternion.identity, 0.2f, activeLayerMask, QueryTriggerInteraction.Ignore))
            {
                // We have to stop because something is in our way so leave the current transition
                StopElevator();
                stoppedByObstruction = true;
            }
            else if (verticalDirection == Vector3.zero)
            {
                // now we know there is no obstruction so we want to reset the stopper to false
                stoppedByObstruction = false;
            }
        }
    }


    /// <summary>
    /// Each axis gets a unit direction from the sign of the target minus the start, or zero when
    /// they are equal; only y and x are checked, so movement along z is never cast against.
    /// </summary>
    private void SetElevatorDirections(Vector3 startPosition, Vector3 targetFloorPosition)
    {
        //Vertical Direction
        if (startPosition.y - targetFloorPosition.y < 0)
        {
            verticalDirection = Vector3.up;
        }
        else if (startPosition.y - targetFloorPosition.y > 0)
        {
            verticalDirection = Vector3.down;
        }
        else
        {
            verticalDirection = Vector3.zero;
        }

        // horizontal direction
        if (startPosition.x - targetFloorPosition.x < 0)
        {
            horizontalDirection = Vector3.right;
        }
        else if (startPosition.x - targetFloorPosition.x > 0)
        {
            horizontalDirection = Vector3.left;
        }
        else
        {
            horizontalDirection = Vector3.zero;
        }
    }

    public override void OnStateChange()
    {
        startPosition = transform.position;
        // currentState already holds the new id here, so its floor sits at index currentState - 1.
        targetFloorPosition = floors[currentState - 1].worldPosition;

        float distance = (startPosition - targetFloorPosition).magnitude;

        SetElevatorDirections(startPosition, targetFloorPosition);

        // set our layer mask
        if (verticalDirection == Vector3.up)
        {
            // going up ignore the player, dynamic and static environment layers
            activeLayerMask = ~LayerMask.GetMask(LayerHelper.Player, LayerHelper.Camera, LayerHelper.MagicalForm, LayerHelper.DynamicEnvironment, LayerHelper.DynamicEnvironment2, LayerHelper.PlayerKiller, LayerHelper.StaticEnvironment, LayerHelper.StaticEnvironment2, LayerHelper.StaticEnvironment3, LayerHelper.TrapBullet, LayerHelper.PullPushColliders);
        }
        else
        {
            // Going down or sideways, the player and dynamic environment layers count as
            // obstructions.
            activeLayerMask = ~LayerMask.GetMask(LayerHelper.Camera, LayerHelper.MagicalForm, LayerHelper.StaticEnvironment, LayerHelper.StaticEnvironment2, LayerHelper.StaticEnvironment3, LayerHelper.TrapBullet, LayerHelper.PullPushColliders);
        }

        // Example: a 4 unit trip at speed 2 gives travelTime 2. The timer runs for 2.05, so the
        // lerp ratio passes 1, and Vector3.Lerp clamps it, landing exactly on the floor.
        travelTime = distance / speed;
        currentTime = 0;

        // Also passes initialDelay, the same delay the loop-start sound timer below waits for.
        floorTimer = TimeManager.instance.StartTimer(travelTime+0.05f, initialDelay, OnTimerUpdate, OnTimerComplete, false);

        loopStartTimer = TimeManager.instance.StartTimer(initialDelay, () => {
        if (!stoppedByObstruction)
        {
            AkSoundEngine.PostEvent("ElevatorLoopStart", gameObject);
        }}, false);

        isMoving = true;
        // Blocks this elevator's activators until OnTimerComplete re-enables them.
        DisableActivatorGroup();
    }

    public void StopElevator()
    {
        // Does nothing unless a move is running. Otherwise it cancels both timers and runs the
        // same completion as an arrival, leaving the elevator where it stands while currentState
        // already names the target floor.
        if (isMoving && floorTimer != null)
        {
            TimeManager.instance.CancelTimer(floorTimer);
            TimeManager.instance.CancelTimer(loopStartTimer);
            OnTimerComplete();
        }
    }
    private void OnTimerComplete()
    {
        AkSoundEngine.PostEvent("ElevatorLoopEnd", this.gameObject);
        AkSoundEngine.PostEvent("ElevatorStopSound", this.gameObject);
        EnableActivatorGroup();

        isMoving = false;
    }

    /// <summary>
    /// Called on each timer tick; currentTime grows by TimeManager.DeltaTime, and the ratio
    /// currentTime / travelTime drives the lerp.
    /// </summary>
    private void OnTimerUpdate()
    {
        currentTime += TimeManager.DeltaTime;
        this.gameObject.GetComponent<DynamicObjectTracker>().Position = Vector3.Lerp(startPosition, targetFloorPosition, currentTime / travelTime);

    }


    private void SetElevatorPositionToState()
    {
        this.gameObject.GetComponent<DynamicObjectTracker>().Position = floors[currentState - 1].worldPosition;

    }
}


/// <summary>
/// Serializable floor or waypoint: position is an offset from the owning construction, and
/// worldPosition is filled in by that construction's Start.
/// </summary>
[System.Serializable]
public class SFElevatorFloor
{

    public Vector3 position;

    public Vector3 worldPosition;

    public SFElevatorFloor (Vector3 v)
    {
        init(v);
    }

    private void init(Vector3 v)
    {
        this.position = v;
    }

}
