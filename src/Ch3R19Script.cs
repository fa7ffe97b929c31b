/*
 * Runs a water puzzle with two pools, a three-position middle elevator, three valves, three levers
 * and five poison traps. Lever A reaching state 2 arms all valves and starts filling; any other
 * new state resets the water counts and drains both pools to their bottom markers. Each Update
 * locks or frees levers by phase, fires the armed valves the elevator position allows, then turns
 * each side's valve count and elevator position into a target height marker, the active depth
 * handler and the trap pattern. The Check methods turn each target into a fill or drain command on
 * its pool.
 */
using Water2DTool;
using UnityEngine;

public class Ch3R19Script : MonoBehaviour
{
    public WaterPool rightWater;
    public WaterPool leftWater;
    public SFElevator midBlock;
    public GameObject leftDepthHandler;
    public GameObject rightDepthHandler;
    public ParticleSystem ParticleValve1;
    public ParticleSystem ParticleValve2Left;
    public ParticleSystem ParticleValve2Right;
    public ParticleSystem ParticleValve3;

    public RippleSource Ripple1;
    public RippleSource Ripple2Left;
    public RippleSource Ripple2Right;
    public RippleSource Ripple3;
    

    public GameObject Valve1Water;
    public GameObject Valve2Water;
    public GameObject Valve3Water;

    /// <summary>
    /// fillTime paces valve fills and the valve animation, drainSpeed the full drain, and
    /// elevatorTime water moves caused by the elevator; fillTime and elevatorTime divide distances,
    /// so they must be non-zero.
    /// </summary>
    public float fillTime;
    public float drainSpeed;
    public float elevatorTime;

    private SFLever leverA;
    private SFLever leverB;
    private SFLever leverC;

    private Transform _left1pos1;
    private Transform _left1pos2;
    private Transform _left1pos3;

    private Transform _left2pos1;
    private Transform _left2pos2;
    private Transform _left2pos3;
    private Transform _leftBottom;

    private Transform _right1pos1;
    private Transform _right1pos2;
    private Transform _right1pos3;

    private Transform _right2pos1;
    private Transform _right2pos2;
    private Transform _right2pos3;
    private Transform _rightBottom;

    private SFPoison _poison1;
    private SFPoison _poison2;
    private SFPoison _poison3;
    private SFPoison _poison4;
    private SFPoison _poison5;

    /// <summary>
    /// Valves that have poured into each side since the last drain; Update sets targets only for
    /// counts of 1 and 2, and DrainWaters resets both to zero.
    /// </summary>
    private int rightWaterAmount;
    private int leftWaterAmount;

    /// <summary>
    /// Last target height sent to each pool; the Check methods compare a new target with it to pick
    /// fill or drain, then store the new one.
    /// </summary>
    private float currentRightWaterLevel;
    private float currentLeftWaterLevel;

    /// <summary>
    /// Set by FillWaters and cleared as each valve fires or by DrainWaters, so each valve pours at
    /// most once per fill cycle.
    /// </summary>
    private bool valve1;
    private bool valve2;
    private bool valve3;
    /// <summary>
    /// Lever A's last seen state, seeded in Start so the first frame does not count as a change.
    /// </summary>
    private int leverAState;
    private bool waterDraining;
    private bool waterFilling;

    /// <summary>
    /// Set from lever B being disabled by its linked construction, which Update treats as the
    /// middle elevator moving.
    /// </summary>
    private bool isElevatorMoving;
    
    private void Start()
    {
        // These child paths must exist, or Find returns null and GetComponent throws.
        leverA = transform.Find("Dynamic Environment/Levers/Lever A").GetComponent<SFLever>();
        leverB = transform.Find("Dynamic Environment/Levers/Lever B").GetComponent<SFLever>();
        leverC = transform.Find("Dynamic Environment/Levers/Lever C").GetComponent<SFLever>();

        _left1pos1 = transform.Find("WaterPositions/left1pos1");
        _left1pos2 = transform.Find("WaterPositions/left1pos2");
        _left1pos3 = transform.Find("WaterPositions/left1pos3");

        _left2pos1 = transform.Find("WaterPositions/left2pos1");
        _left2pos2 = transform.Find("WaterPositions/left2pos2");
        _left2pos3 = transform.Find("WaterPositions/left2pos3");
        _leftBottom = transform.Find("WaterPositions/leftBottom");
        // Both tracked levels start at the bottom markers.
        currentLeftWaterLevel = _leftBottom.position.y;

        _right1pos1 = transform.Find("WaterPositions/right1pos1");
        _right1pos2 = transform.Find("WaterPositions/right1pos2");
        _right1pos3 = transform.Find("WaterPositions/right1pos3");

        _right2pos2 = transform.Find("WaterPositions/right2pos2");
        _right2pos3 = transform.Find("WaterPositions/right2pos3");
        _right2pos1 = transform.Find("WaterPositions/right2pos1");
        _rightBottom = transform.Find("WaterPositions/rightBottom");
        currentRightWaterLevel = _rightBottom.position.y;

        _poison1 = transform.Find("Dynamic Environment/Traps/Trap Point 1").GetComponent<SFPoison>();
        _poison2 = transform.Find("Dynamic Environment/Traps/Trap Point 2").GetComponent<SFPoison>();
        _poison3 = transform.Find("Dynamic Environment/Traps/Trap Point 3").GetComponent<SFPoison>();
        _poison4 = transform.Find("Dynamic Environment/Traps/Trap Point 4").GetComponent<SFPoison>();
        _poison5 = transform.Find("Dynamic Environment/Traps/Trap Point 5").GetComponent<SFPoison>();


        leverAState = leverA.currentState;

        // Valve particles and both depth handlers start off until a valve or the elevator position
        // turns them on.
        ParticleValve1.Stop();
        ParticleValve2Left.Stop();
        ParticleValve2Right.Stop();
        ParticleValve3.Stop();

        leftDepthHandler.SetActive(false);
        rightDepthHandler.SetActive(false);

    }
    
	private void Update ()
	{
        // Disable/Enable other leverslevers while water is changing level. If water passes limits, disable/enable maximum state
	    if (waterDraining)
	    {
	        // Draining ends only once both pools are below their bottom markers, and only then are
	        // all three levers freed.
	        if (rightWater.IsUnder(_rightBottom.position.y) && leftWater.IsUnder(_leftBottom.position.y))
	        {
	            waterDraining = false;
	            AkSoundEngine.PostEvent("Room19WaterStop",_rightBottom.gameObject);
	            AkSoundEngine.PostEvent("Room19WaterStop", _leftBottom.gameObject);
                leverA.SFEnable();
	            leverB.SFEnable();
	            leverC.SFEnable();
	            rightWater.SetMaxHeight(_rightBottom.position.y);
	            leftWater.SetMaxHeight(_leftBottom.position.y);

	        }
        }
	    else
	    {
	        if (waterFilling)
	        {
	            // Filling ends when both pools report full; only levers A and B are freed here,
	            // and lever C is decided by the idle branch on later frames.
	            if (rightWater.IsFull() && leftWater.IsFull())
	            {
	                waterFilling = false;
	                leverA.SFEnable();
	                leverB.SFEnable();
	                
	            }
	        }
	        else
	        {
	            // When idle, a moving elevator locks levers A and C; otherwise lever A is locked
	            // while lever C is in state 2, and lever C is usable only while lever A is in
	            // state 1.
	            if (leverB.disabledByLinkedConstruction)
	            {
	                isElevatorMoving = true;
	                leverA.SFDisable();
	                leverC.SFDisable();
	            }
	            else
	            {
	                isElevatorMoving = false;
	                if (leverC.currentState == 2)
	                {
	                    leverA.SFDisable();
                    }
                    else
                    {
	                    leverA.SFEnable();
	                }
	                if (leverA.currentState == 1)
	                {
	                    leverC.SFEnable();
	                }
	                else
	                {
	                    leverC.SFDisable();
	                }
                }

	        }
        }

	    // Right water above its bottom marker keeps lever C disabled, overriding the branches
	    // above in the same frame.
	    if (!rightWater.IsUnder(_rightBottom.position.y))
	    {
	        leverC.SFDisable();
	    }

	    //Activates the drain when leverA is activated
	    if (leverAState != leverA.currentState)
	    {
	        // Only a change of lever A's state acts, so a held state neither refills nor redrains
	        // every frame.
	        leverAState = leverA.currentState;
	        if (leverAState == 2)
	        {
	            FillWaters();
	        }
	        else
	        {
	            DrainWaters();
	        }
	    }

        //Each of these if statements activates when a valve is activated and there are no other activated valves. They fill 1 water and disables all the levers until water fills up
        if (valve1 && midBlock.currentState != 1 && !isElevatorMoving)
	    {
	        waterFilling = true;
	        // Clearing the flag makes this valve pour once; a valve blocked by the elevator
	        // position or movement stays armed and fires on a later frame.
	        valve1 = false;
	        StartValve(Valve1Water, ParticleValve1, Ripple1);
	        // Valve 1 feeds the left side and is blocked only at elevator position 1.
	        leftWaterAmount++;
	        leverA.SFDisable();
	        leverB.SFDisable();
	        leverC.SFDisable();
	    }
	    if (valve2 && midBlock.currentState == 1 && !isElevatorMoving)
	    {
	        waterFilling = true;
	        leftDepthHandler.SetActive(false);
            rightDepthHandler.SetActive(true);
	        valve2 = false;
	        // Valve 2 feeds the right pool at position 1 and the left pool at position 3, and
	        // stays armed while the elevator sits at 2.
	        StartValve(Valve2Water, ParticleValve2Right, Ripple2Right);
	        rightWaterAmount++;
	        leverA.SFDisable();
	        leverB.SFDisable();
	        leverC.SFDisable();
	    }
	    if (valve2 && midBlock.currentState == 3 && !isElevatorMoving)
	    {
	        waterFilling = true;
	        leftDepthHandler.SetActive(true);
            rightDepthHandler.SetActive(false);
            valve2 = false;
	        StartValve(Valve2Water, ParticleValve2Left, Ripple2Left);
	        leftWaterAmount++;
	        leverA.SFDisable();
	        leverB.SFDisable();
	        leverC.SFDisable();
	    }
	    if (valve3 && midBlock.currentState != 3 && !isElevatorMoving)
	    {
	        waterFilling = true;
	        valve3 = false;
	        // Valve 3 feeds the right side unless the elevator is at 3; the checks are separate
	        // ifs, so e.g. valves 1 and 3 both fire in one frame at position 2.
	        StartValve(Valve3Water,ParticleValve3,Ripple3);
	        rightWaterAmount++;
	        leverA.SFDisable();
	        leverB.SFDisable();
	        leverC.SFDisable();
        }

        //Depending on how many water valves are active, (position of elevation *0,5 + it's height after it finishes) and sends it to the leftCheck with right y position
	    if (rightWaterAmount == 1)
	    {
	        // Example: one right valve with the elevator at 2 targets right1pos2. This runs every
	        // frame, so moving the elevator swaps the marker and the Check method refills or
	        // drains toward it; with no right water no target is set.
	        if (midBlock.currentState == 1)
	        {
                RightCheckFillOrDrain(_right1pos1.position.y);
            }
	        else if (midBlock.currentState == 2)
	        {
                RightCheckFillOrDrain(_right1pos2.position.y);
            }
	        else if (midBlock.currentState == 3)
	        {
                RightCheckFillOrDrain(_right1pos3.position.y);
	        }
        }
	    else if (rightWaterAmount == 2)
	    {
	        if (midBlock.currentState == 1)
	        {
	            RightCheckFillOrDrain(_right2pos1.position.y);
	        }
	        else if (midBlock.currentState == 2)
	        {
	            RightCheckFillOrDrain(_right2pos2.position.y);
	        }
	        else if (midBlock.currentState == 3)
	        {
	            RightCheckFillOrDrain(_right2pos3.position.y);
	        }
	    }

        //Like in the right side, checks to see which position the elevator is while moving the water
	    if (leftWaterAmount == 1)
	    {
	        // Left count and elevator position also set the trap pattern, e.g. one left valve at
	        // position 3 activates all five traps, while two at position 1 make all five passive.
	        if (midBlock.currentState == 1)
	        {
	            leftDepthHandler.SetActive(false);
	            rightDepthHandler.SetActive(true);
                LeftCheckFillOrDrain(_left1pos1.position.y);
	            
	            _poison1.ChangeStateToActive();
	            _poison2.ChangeStateToActive();
	            _poison3.ChangeStateToActive();
	            _poison4.ChangeStateToPassive();
	            _poison5.ChangeStateToPassive();
	        }
	        else if (midBlock.currentState == 2)
	        {
	            // At position 2 the handlers are switched off only when the elevator is not
	            // moving, so the previous position's handler stays on during the move.
	            if (!isElevatorMoving)
	            {
	                leftDepthHandler.SetActive(false);
	                rightDepthHandler.SetActive(false);
                }
	            
	            LeftCheckFillOrDrain(_left1pos2.position.y);
	            _poison1.ChangeStateToActive();
	            _poison2.ChangeStateToActive();
	            _poison3.ChangeStateToActive();
	            _poison4.ChangeStateToPassive();
	            _poison5.ChangeStateToPassive();
            }
	        else if (midBlock.currentState == 3)
	        {
	            leftDepthHandler.SetActive(true);
	            rightDepthHandler.SetActive(false);
                LeftCheckFillOrDrain(_left1pos3.position.y);
	            _poison1.ChangeStateToActive();
	            _poison2.ChangeStateToActive();
	            _poison3.ChangeStateToActive();
	            _poison4.ChangeStateToActive();
	            _poison5.ChangeStateToActive();
	        }
        }
	    else if (leftWaterAmount == 2)
	    {
	        if (midBlock.currentState == 1)
	        {
	            leftDepthHandler.SetActive(false);
	            rightDepthHandler.SetActive(true);
	            LeftCheckFillOrDrain(_left2pos1.position.y);
	            _poison1.ChangeStateToPassive();
	            _poison2.ChangeStateToPassive();
	            _poison3.ChangeStateToPassive();
	            _poison4.ChangeStateToPassive();
	            _poison5.ChangeStateToPassive();
            }
	        else if (midBlock.currentState == 2)
	        {
	            if (!isElevatorMoving)
	            {
	                leftDepthHandler.SetActive(false);
	                rightDepthHandler.SetActive(false);
                }
	            
	            LeftCheckFillOrDrain(_left2pos2.position.y);
	            _poison1.ChangeStateToActive();
	            _poison2.ChangeStateToActive();
	            _poison3.ChangeStateToActive();
	            _poison4.ChangeStateToPassive();
	            _poison5.ChangeStateToPassive();
            }
	        else if (midBlock.currentState == 3)
	        {
	            leftDepthHandler.SetActive(true);
	            rightDepthHandler.SetActive(false);
	            LeftCheckFillOrDrain(_left2pos3.position.y);
	            _poison1.ChangeStateToActive();
	            _poison2.ChangeStateToActive();
	            _poison3.ChangeStateToActive();
	            _poison4.ChangeStateToPassive();
	            _poison5.ChangeStateToPassive();
	        }
        }
	    else
	    {
	        // Any left count other than 1 or 2, including zero after a drain, gives the left pool
	        // no new target; only handlers and traps are set.
	        if (midBlock.currentState == 1)
	        {
	            leftDepthHandler.SetActive(false);
	            rightDepthHandler.SetActive(true);
	            _poison1.ChangeStateToActive();
	            _poison2.ChangeStateToActive();
	            _poison3.ChangeStateToPassive();
	            _poison4.ChangeStateToActive();
	            _poison5.ChangeStateToPassive();
            }
	        else if (midBlock.currentState == 2)
	        {
	            if (!isElevatorMoving)
	            {
                    leftDepthHandler.SetActive(false);
                    rightDepthHandler.SetActive(false);
                }
	            _poison1.ChangeStateToActive();
	            _poison2.ChangeStateToActive();
	            _poison3.ChangeStateToActive();
	            _poison4.ChangeStateToActive();
	            _poison5.ChangeStateToActive();
            }
	        else if (midBlock.currentState == 3)
	        {
	            leftDepthHandler.SetActive(true);
	            rightDepthHandler.SetActive(false);
	            _poison1.ChangeStateToActive();
	            _poison2.ChangeStateToActive();
	            _poison3.ChangeStateToActive();
	            _poison4.ChangeStateToActive();
	            _poison5.ChangeStateToActive();
	        }
        }
    }

    /// <summary>
    /// Run on lever A reaching state 2: arms every valve, switches both pools from drain to fill
    /// and locks all levers until Update sees both pools full.
    /// </summary>
    public void FillWaters()
    {
        waterFilling = true;
        valve1 = true;
        valve2 = true;
        valve3 = true;
        rightWater.ActivateDrain(false);
        leftWater.ActivateDrain(false);

        rightWater.ActivateFill(true);
        leftWater.ActivateFill(true);

        leverA.SFDisable();
        leverB.SFDisable();
        leverC.SFDisable();
    }

    /// <summary>
    /// Run on any other new lever A state: resets counts and tracked levels to the bottom markers,
    /// sets the bottom as each pool's minimum and drains both at drainSpeed, with levers locked
    /// until Update sees both pools below bottom.
    /// </summary>
    public void DrainWaters()
    {
        AkSoundEngine.PostEvent("Room19WaterStart", _rightBottom.gameObject);
        AkSoundEngine.PostEvent("Room19WaterStart", _leftBottom.gameObject);
        valve1 = false;
        valve2 = false;
        valve3 = false;
        waterDraining = true;
        // Zero counts keep Update from sending new targets while the pools drain.
        leftWaterAmount = 0;
        rightWaterAmount = 0;
        rightWater.SetMinHeight(_rightBottom.position.y);
	    leftWater.SetMinHeight(_leftBottom.position.y);
	    currentLeftWaterLevel = _leftBottom.position.y;
	    currentRightWaterLevel = _rightBottom.position.y;

        leverA.SFDisable();
        leverB.SFDisable();
        leverC.SFDisable();

        rightWater.ActivateFill(false);
        leftWater.ActivateFill(false);
        leftWater.SetDrainRate(drainSpeed);
        rightWater.SetDrainRate(drainSpeed);
        rightWater.ActivateDrain(true);
        leftWater.ActivateDrain(true);
    }

    //If the water is above it's 1 pos (it's height after 1 water valve activated), checks if it should stop water or raise it
    private void RightCheckFillOrDrain(float y) 
    {
        //If the current water level is below y, y becomes the max height of the water and it's sent to the water script
        if (currentRightWaterLevel < y)
        {
            rightWater.SetMaxHeight(y);
            if (waterFilling)
            {
                // Rate is distance over time, e.g. level 1 to target 3 with fillTime 4 gives 0.5,
                // so the rise takes about fillTime; when not filling, elevatorTime paces it
                // instead.
                rightWater.SetFillRate(Mathf.Abs(y - currentRightWaterLevel) / fillTime); //Speed adjusted based on size of water that needs to be filled. 
            }
            else
            {
                rightWater.SetFillRate(Mathf.Abs(y - currentRightWaterLevel) / elevatorTime);
            }

            rightWater.ActivateFill(true);
            rightWater.ActivateDrain(false);
        }
        //Executes in various methods and if activated when depressing Lever A, it stops the fill and starts drain again, sendind it to the original pos of the empty water
        else if (currentRightWaterLevel > y)
        {
            rightWater.SetMinHeight(y);
            // Lowering is always paced by elevatorTime, e.g. level 3 to 2 with elevatorTime 2
            // gives 0.5.
            rightWater.SetDrainRate(Mathf.Abs(y - currentRightWaterLevel) / elevatorTime);
            rightWater.ActivateFill(false);
            rightWater.ActivateDrain(true);
        }
        // Storing the target makes later calls with the same marker do nothing, which matters
        // since Update calls this every frame.
        currentRightWaterLevel = y;
    }

    //Same as rightCheck but for left water
    private void LeftCheckFillOrDrain(float y)
    {
        if (currentLeftWaterLevel < y)
        {
            leftWater.SetMaxHeight(y);
            if (waterFilling)
            {
                leftWater.SetFillRate(Mathf.Abs(y - currentLeftWaterLevel) / fillTime);
            }
            else
            {
                leftWater.SetFillRate(Mathf.Abs(y - currentLeftWaterLevel) / elevatorTime);
            }

            leftWater.ActivateFill(true);
            leftWater.ActivateDrain(false);
        }
        else if (currentLeftWaterLevel > y)
        {
            leftWater.SetMinHeight(y);
            leftWater.SetDrainRate(Mathf.Abs(y - currentLeftWaterLevel) / elevatorTime);
            leftWater.ActivateFill(false);
            leftWater.ActivateDrain(true);
        }

        // As on the right, storing the target turns repeated per-frame calls for an unchanged
        // marker into no-ops.
        currentLeftWaterLevel = y;

    }

    /// <summary>
    /// Animates one valve: over one second the stream scales from (0.33,1,1) to (1.67,1,2), and the
    /// ripple moves one unit toward negative z and loses 0.4 strength. After fillTime minus 3
    /// seconds the particles and sound stop and a two-second timer reverses all three, so the cycle
    /// lasts 1 + (fillTime − 3) + 2 = fillTime seconds.
    /// </summary>
    private void StartValve(GameObject valve, ParticleSystem part, RippleSource rip)
    {
        Vector3 endScale = new Vector3(1.67f, 1f, 2f);
        Vector3 startScale = new Vector3(.33f, 1, 1);

        Vector3 rippleStartPos = rip.transform.position;
        Vector3 rippleEndPos = rippleStartPos + new Vector3(0,0,-1f);

        // Start position and strength are captured when the valve fires, so the reverse returns
        // the ripple to them.
        float rippleStartStr = rip.strength;
        float rippleEndStr = rippleStartStr - .4f;

        // t is shared by the chained timer callbacks through the closure and reset before the
        // reverse so its lerps start from zero.
        float t = 0;
        part.Play();
        AkSoundEngine.PostEvent("Room19WaterStart", valve);
        TimeManager.instance.StartTimer(1f, () =>
        {
            t += TimeManager.DeltaTime;
            valve.transform.localScale = Vector3.Lerp(startScale, endScale, t / 1f);
            rip.transform.position = Vector3.Lerp(rippleStartPos , rippleEndPos, t / 1f);
            rip.strength = Mathf.Lerp(rippleStartStr, rippleEndStr, t / 1f);
        }, () =>
        {
            // The wait is positive only if fillTime exceeds 3, e.g. fillTime 6 waits 3 seconds
            // after the ramp.
            TimeManager.instance.StartTimer(fillTime - 3f, () =>
            {
                t = 0;
                part.Stop(true);
                AkSoundEngine.PostEvent("Room19WaterStop", valve);
                TimeManager.instance.StartTimer(2f, ()=>{
                    t += TimeManager.DeltaTime;
                    valve.transform.localScale = Vector3.Lerp(endScale, startScale, t / 2f);
                    rip.transform.position = Vector3.Lerp(rippleEndPos, rippleStartPos, t / 2f);
                    rip.strength = Mathf.Lerp(rippleEndStr, rippleStartStr, t / 2f);
                }, () =>
                {
                    
                },false);
            }, false);
        }, false);
    }
}
