/*
 * Tests levers, doors, elevators, moving platforms and a pressure plate, using chapter 1's lever
 * and door or pieces built into a fresh game. Levers are turned by holding LeftControl and tapping
 * arrows, or by IncLever and DecLever. Checks read each construction's currentState, its solid
 * collider, animator state, the lever's disabledByLinkedConstruction flag and the sound log. Two
 * tests require that a move stopped within its initial delay posts no loop start after its loop
 * end.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ConstructionTests
{
    // Chapter 1: the player walks up to the lever and takes hold of it.
    static PlayerControllerv1 HoldChapter1Lever()
    {
        // Puts the body at 23.5, walks right, then holds LeftControl and leaves it held, so the
        // caller's arrow taps turn the lever.
        Play.Fresh();
        Play.NewGame();
        PlayerControllerv1 player = GameSceneManager.instance.playerController;
        Pieces.PlayerAt(23.5f);
        Lab.Hold(KeyCode.RightArrow, 0.15f);
        Play.For(0.3f);
        Input.PressKey(KeyCode.LeftControl);
        Play.For(0.3f);
        return player;
    }

    [Fact]
    public void LeverOpensTheDoorAndThePlayerWalksThrough()
    {
        PlayerControllerv1 player = HoldChapter1Lever();
        SFLever lever = GameObject.Find("Lever").GetComponent<SFLever>();
        SFDoor door = GameObject.Find("Door").GetComponent<SFDoor>();
        Assert.Equal(PlayerControllerv1.MotorState.OnLever, player.CurrentState);
        // Holding the lever puts the body at x 25.
        Assert.Equal(25, player.transform.position.x, 2);
        Assert.True(ColliderHelper.GetNonTriggerCollider(door.gameObject).enabled);

        // A right tap takes the lever and door to state 2. The door's solid collider is disabled
        // and it plays Open.
        Play.Tap(KeyCode.RightArrow);
        Play.For(0.5f);
        Assert.Equal(2, lever.currentState);
        Assert.Equal(2, door.currentState);
        Assert.False(ColliderHelper.GetNonTriggerCollider(door.gameObject).enabled);
        Assert.True(door.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Open"));

        Input.ReleaseKey(KeyCode.LeftControl);
        Input.PressKey(KeyCode.RightArrow);
        Play.For(1.5f);
        Assert.True(player.transform.position.x > 31);
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void OccupiedDoorLocksItsLeverUntilCleared()
    {
        PlayerControllerv1 player = HoldChapter1Lever();
        SFLever lever = GameObject.Find("Lever").GetComponent<SFLever>();
        SFDoor door = GameObject.Find("Door").GetComponent<SFDoor>();
        Transform stone = GameObject.Find("Stone").transform;
        int refused = 0;
        // Refusals are counted through OnInteractUnable.
        player.OnInteractUnable += () => refused++;
        Play.Tap(KeyCode.RightArrow);
        // The stone is put at x 30 in the open doorway, so the left tap is refused once and lever
        // and door stay at 2.
        stone.position = new Vector3(30, 0.5f, 0);
        Play.For(0.3f);
        Play.Tap(KeyCode.LeftArrow);
        Play.For(0.3f);
        Assert.Equal(1, refused);
        Assert.Equal(2, door.currentState);
        Assert.Equal(2, lever.currentState);
        Assert.Contains("PostEvent Play_c1d2 on Player", AkSoundEngine.log);

        // Once the stone is moved to 37, out of the doorway, the left tap closes the door to state
        // 1 with no new refusal.
        stone.position = new Vector3(37, 0.5f, 0);
        Play.For(0.3f);
        Play.Tap(KeyCode.LeftArrow);
        Play.For(0.3f);
        Assert.Equal(1, refused);
        Assert.Equal(1, door.currentState);
        Assert.True(ColliderHelper.GetNonTriggerCollider(door.gameObject).enabled);
        Assert.Empty(EngineLoop.errors);
    }

    [Theory]
    [InlineData(1, 1, 1)]
    [InlineData(2, 1, 2)]
    [InlineData(2, 3, 3)]
    [InlineData(3, 1, 3)]
    public void ActivatorMasksPickTheFirstMatchingStateElseTheDefault(int a, int b, int expected)
    {
        Play.Fresh();
        SFLever leverA = null, leverB = null;
        SFConstruction gate = null;
        List<int> entered = new List<int>();
        EngineLoop.Build(() =>
        {
            // Each lever has three states.
            leverA = Pieces.Lever("A", 3);
            leverB = Pieces.Lever("B", 3);
            gate = Pieces.Construct<SFConstruction>(Scenes.Obj("Gate"), 3);
            for (int i = 0; i < 3; i++)
            {
                int id = i + 1;
                // id holds i + 1 for each pass, so callback i records state i + 1. The list always
                // starts with 1, the state entered first.
                gate.stateCallbacks[i].AddListener(() => entered.Add(id));
            }
            // Bit n-1 of a mask allows lever state n. All requirements of a state must hold, the
            // first state that matches wins, and state 1 is the default. For example, with a=2 and
            // b=3, B's 0b011 excludes 3 so state 2 fails, and A=2 is in 0b110, giving 3.
            Pieces.Require(gate, 2, leverA, 0b010);
            Pieces.Require(gate, 2, leverB, 0b011);
            Pieces.Require(gate, 3, leverA, 0b110);
        });
        Play.For(0.1f);
        // Starting from state 1, a-1 calls to IncLever take lever A to state a.
        for (int i = 1; i < a; i++) leverA.IncLever();
        for (int i = 1; i < b; i++) leverB.IncLever();
        Play.For(0.1f);
        Assert.Equal(expected, gate.currentState);
        Assert.Equal(expected == 1 ? new[] { 1 } : new[] { 1, expected }, entered);
    }

    [Fact]
    public void ElevatorCarriesThePlayerStopsWhenObstructedAndFreesItsLever()
    {
        Play.Fresh();
        Play.NewGame();
        Transform player = GameSceneManager.instance.playerController.transform;
        SFLever lever = null;
        SFElevator elevator = null;
        EngineLoop.Build(() =>
        {
            lever = Pieces.Lever("Lever", 2);
            // Sunk in the ground under the player, who is built before it.
            elevator = Pieces.Elevator(lever, 0, -0.25f, new Vector3(0, 3, 0));
            elevator.speed = 2;
        });
        Play.For(0.1f);
        lever.IncLever();
        Play.For(0.5f);
        Assert.True(lever.disabledByLinkedConstruction);
        // While moving, the player stands 0.87 above the elevator's origin.
        Assert.Equal(elevator.transform.position.y + 0.87f, player.position.y, 2);
        Play.For(1.5f);
        // It ends at 2.75, its start of -0.25 plus the 3 offset, with the player at 3.62, 0.87
        // above.
        Assert.Equal(2.75f, elevator.transform.position.y, 3);
        Assert.Equal(3.62f, player.position.y, 2);
        Assert.False(lever.disabledByLinkedConstruction);

        // A crate spanning y 0.75 to 1.25 is built in the way of the descent.
        Scenes.Box("Crate", null, 0, 1, 1, 0.5f, LayerHelper.Player);
        // The log is cleared so the count of stop sounds covers only the descent.
        AkSoundEngine.log.Clear();
        Assert.True(lever.DecLever());
        Play.For(2.5f);
        float y = elevator.transform.position.y;
        // DecLever is accepted, but the elevator stops between 1.5 and 1.8 and frees the lever.
        Assert.InRange(y, 1.5f, 1.8f);
        Assert.False(lever.disabledByLinkedConstruction);
        Assert.Equal(1, AkSoundEngine.log.Count(l => l == "PostEvent ElevatorStopSound on Elevator"));
        Assert.Empty(EngineLoop.errors);
    }

    // A block that cannot be moved (no trigger, so no controller known) rides the elevator with the
    // player beside it.
    [Fact]
    public void ElevatorCarriesAnInactiveBlockBesideThePlayer()
    {
        Play.Fresh();
        Play.NewGame();
        SFLever lever = null;
        PullPushable block = null;
        EngineLoop.Build(() =>
        {
            lever = Pieces.Lever("Lever", 2);
            Pieces.Elevator(lever, 0, -0.25f, new Vector3(0, 3, 0)).speed = 2;
            block = Scenes.Pushable<PullPushableStone>("Crate", null, 0.85f, 0.5f);
            block.active = false;
        });
        Play.For(0.1f);
        lever.IncLever();
        Play.For(2);
        // The block built at 0.5 rises 3 with the elevator, to 3.5.
        Assert.Equal(3.5f, block.transform.position.y, 1);
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void DoorOccupiedBeforeItsLeverStartsLocksTheLever()
    {
        Play.Fresh();
        Play.NewGame();
        SFLever lever = null;
        EngineLoop.Build(() =>
        {
            lever = Pieces.Lever("Lever", 2);
            // The lever starts inactive so the door finds the player in its trigger before the
            // lever runs.
            lever.gameObject.SetActive(false);
            // The player stands in the doorway's trigger.
            BoxCollider doorway = Scenes.Box("Door", null, 2, 1.5f, 0.5f, 3, LayerHelper.StaticEnvironment);
            BoxCollider occupied = doorway.gameObject.AddComponent<BoxCollider>();
            occupied.isTrigger = true;
            // 5 wide around x 2, the trigger covers x -0.5 to 4.5.
            occupied.size = new Vector3(5, 3, 1);
            Pieces.Follow(Pieces.Construct<SFDoor>(doorway.gameObject, 2), lever);
        });
        Play.For(0.3f);
        Assert.True(lever.disabledByLinkedConstruction);
        lever.gameObject.SetActive(true);
        Play.For(0.1f);
        // IncLever returns false, so the lever stays locked.
        Assert.False(lever.IncLever());
        Assert.Empty(EngineLoop.errors);
    }

    static void NoLoopStartAfterLoopEnd(string on)
    {
        // Requires a loop end for the named object and no loop start from there on, then clears
        // the log for the next phase.
        int end = AkSoundEngine.log.IndexOf("PostEvent ElevatorLoopEnd on " + on);
        Assert.True(end >= 0);
        Assert.DoesNotContain("PostEvent ElevatorLoopStart on " + on, AkSoundEngine.log.Skip(end));
        AkSoundEngine.log.Clear();
    }

    [Fact]
    public void ElevatorStoppedWithinItsDelayNeverStartsItsLoopSound()
    {
        Play.Fresh();
        Play.NewGame();
        SFLever lever = null;
        EngineLoop.Build(() =>
        {
            lever = Pieces.Lever("Lever", 2);
            // The elevator is at x 10, moves by (3, 3, 0) and waits 0.5 s before starting.
            Pieces.Elevator(lever, 10, -0.25f, new Vector3(3, 3, 0)).initialDelay = 0.5f;
        });
        // Above the elevator: in the way of its rise only, not of its move to the right.
        Transform crate = Scenes.Box("Crate", null, 10, 0.3f, 1, 0.5f, LayerHelper.Default).transform;
        Play.For(0.1f);
        AkSoundEngine.log.Clear();
        lever.IncLever();
        Play.For(1f);
        NoLoopStartAfterLoopEnd("Elevator");

        // The way clears before the delay ends.
        lever.DecLever();
        Play.For(1f);
        AkSoundEngine.log.Clear();
        lever.IncLever();
        Play.For(0.2f);
        // 0.2 s after the raise is still within the 0.5 s delay.
        crate.position = new Vector3(20, 5, 0);
        Play.For(1f);
        NoLoopStartAfterLoopEnd("Elevator");
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void PlatformStoppedWithinItsDelayNeverStartsItsLoopSound()
    {
        Play.Fresh();
        Play.NewGame();
        SFLever lever = null;
        EngineLoop.Build(() =>
        {
            lever = Pieces.Lever("Lever", 2);
            SFMovingPlatformGroup group = Pieces.Construct<SFMovingPlatformGroup>(Scenes.Obj("Pistons"), 2);
            group.passiveState = 1;
            Pieces.Follow(group, lever);
            GameObject box = Scenes.Box("Piston", group.transform, 10, 1, 2, 0.5f, LayerHelper.DynamicEnvironment).gameObject;
            box.AddComponent<DynamicObjectTracker>();
            SFMovingPlatform piston = Pieces.Construct<SFMovingPlatform>(box, 2);
            piston.passiveState = 1;
            piston.initialDelay = 0.5f;
            piston.startPoint = new SFElevatorFloor(Vector3.zero);
            // The piston spans x 9 to 11, moves 4 right after a 0.5 s delay, and the crate at 11.1
            // to 11.5 lies just in its path.
            piston.endPoint = new SFElevatorFloor(new Vector3(4, 0, 0));
        });
        Scenes.Box("Crate", null, 11.3f, 1, 0.4f, 0.4f, LayerHelper.Default);
        Play.For(0.1f);
        AkSoundEngine.log.Clear();
        lever.IncLever();
        Play.For(1f);
        NoLoopStartAfterLoopEnd("Piston");
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void PressurePlateRunsPistonsThatCarryThePlayerAndReturnWhenReleased()
    {
        Play.Fresh();
        Play.NewGame();
        PlayerControllerv1 player = GameSceneManager.instance.playerController;
        SFMovingPlatformGroup group = null;
        SFMovingPlatform piston = null;
        EngineLoop.Build(() =>
        {
            SFPressurePlate plate = Pieces.Construct<SFPressurePlate>(Scenes.Box("Plate", null, -3, 0.25f, 1, 0.5f, LayerHelper.Interactible, true).gameObject, 2);
            // The plate reacts only to the DynamicEnvironment layer, which the weight box is on.
            plate.layerMask = LayerMask.GetMask(LayerHelper.DynamicEnvironment);
            group = Pieces.Construct<SFMovingPlatformGroup>(Scenes.Obj("Pistons"), 2);
            group.passiveState = 1;
            Pieces.Follow(group, plate);
            GameObject box = Scenes.Box("Piston", group.transform, 3, 1, 2, 0.5f, LayerHelper.DynamicEnvironment).gameObject;
            box.AddComponent<DynamicObjectTracker>();
            piston = Pieces.Construct<SFMovingPlatform>(box, 2);
            piston.passiveState = 1;
            piston.startPoint = new SFElevatorFloor(Vector3.zero);
            piston.endPoint = new SFElevatorFloor(new Vector3(4, 0, 0));
        });
        // The body is set on the piston at x 3.
        player.transform.position = new Vector3(3, 1.82f, 0);
        Play.For(0.5f);
        // With no weight on the plate, the piston stays at 3.
        Assert.Equal(3, piston.transform.position.x);

        GameObject weight = Scenes.Box("Weight", null, -3, 1, 0.8f, 0.8f, LayerHelper.DynamicEnvironment).gameObject;
        weight.AddComponent<Rigidbody>();
        Play.For(2f);
        Assert.Equal(2, group.currentState);
        // Start 3 plus offset 4 gives an end at 7. After 2 s the piston is between 4.5 and 5.5,
        // with the player carried at its x.
        Assert.InRange(piston.transform.position.x, 4.5f, 5.5f);
        Assert.Equal(piston.transform.position.x, player.transform.position.x, 1);
        Assert.Contains("PostEvent PistonLoopStart on Pistons", AkSoundEngine.log);

        Object.Destroy(weight);
        Play.For(4.5f);
        // 4.5 s after the weight is destroyed, the group is back in passive state 1 and the piston
        // has stopped at 3 with the player.
        Assert.Equal(1, group.currentState);
        Assert.True(piston.IsStopped());
        Assert.Equal(3, piston.transform.position.x, 2);
        Assert.Equal(3, player.transform.position.x, 1);
        Assert.Empty(EngineLoop.errors);
    }
}
