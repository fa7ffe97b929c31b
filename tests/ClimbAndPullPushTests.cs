/*
 * Tests rope climbing and block pushing and pulling, mostly by building extra pieces into a
 * started game and driving the body with arrows and LeftControl. Checks read ClimbTarget, the
 * body's state queries, positions, and the sound log, whose last PostEvent entry shows which sound
 * ended an action. Grabbing the stone reparents it under the body and moves it to a second dynamic
 * layer, and letting go restores both. Each test releases LeftControl before it ends.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ClimbAndPullPushTests
{
    static void Rope(float x)
    {
        // With centre y 3.5 and height 6, the rope's trigger spans y 0.5 to 6.5.
        Scenes.Box("Rope", null, x, 3.5f, 0.2f, 6, LayerHelper.IgnoreRaycast, true).gameObject.AddComponent<Climbable>();
    }

    [Fact]
    public void ClimbsARopeUpAndDownAndLetsGo()
    {
        PlayerControllerv1 p = Lab.NewGame();
        EngineLoop.Build(() =>
        {
            Rope(-2);
            Lab.Solid("Ledge", -1.52f, 4, 1, 2);
        });
        // The body walks left until the rope becomes its climb target, and the test fails if that
        // takes over 1 s.
        Assert.True(Lab.HoldUntil(KeyCode.LeftArrow, () => p.ClimbTarget != null, 1));
        Input.PressKey(KeyCode.LeftControl);
        Play.For(0.2f);
        Assert.True(p.IsOnClimbIdle());
        // On the grab the body snaps to x -2.385, 0.385 left of the rope at -2.
        Assert.Equal(-2 - 0.385f, p.transform.position.x, 3);
        float y = p.transform.position.y;
        Input.PressKey(KeyCode.UpArrow);
        Play.For(0.1f);
        Assert.True(p.IsOnClimbUp());
        Play.For(0.2f);
        Input.ReleaseKey(KeyCode.UpArrow);
        Play.For(0.1f);
        Assert.True(p.IsOnClimbIdle());
        // Holding up for 0.3 s lifts the body more than a metre.
        Assert.True(p.transform.position.y > y + 1);
        y = p.transform.position.y;
        Input.PressKey(KeyCode.DownArrow);
        Play.For(0.1f);
        Assert.True(p.IsOnClimbDown());
        // Sliding down posts RopeSlideStart, and stopping posts RopeSlideEnd as the latest event.
        Assert.True(Lab.Posted("RopeSlideStart"));
        Input.ReleaseKey(KeyCode.DownArrow);
        Play.For(0.2f);
        Assert.True(p.IsOnClimbIdle());
        Assert.True(p.transform.position.y < y);
        Assert.Equal("PostEvent RopeSlideEnd on Player", AkSoundEngine.log.Last(l => l.StartsWith("PostEvent")));
        Input.ReleaseKey(KeyCode.LeftControl);
        Play.For(0.05f);
        // Releasing LeftControl drops the body off the rope.
        Assert.True(p.IsFalling());
        Assert.True(Play.Until(p.IsOnGroundState, 2));

        // Up the rope to the ledge beside it, and on up onto the ledge.
        Input.PressKey(KeyCode.LeftControl);
        // The ledge spans x -2.02 to -1.02 with its top at 5. Climbing with control held must
        // reach the ledge state within 3 s.
        Assert.True(Lab.HoldUntil(KeyCode.UpArrow, p.IsOnLedge, 3));
        Input.ReleaseKey(KeyCode.LeftControl);
        Play.For(1);
        Assert.True(p.IsOnGround());
        // Standing on the ledge top at 5, the body's position reads about 5.62 to one decimal.
        Assert.Equal(5.62f, p.transform.position.y, 1);
        Assert.Empty(EngineLoop.errors);
    }

    // The grab needs room for the body beside the rope, and the rope ends where its trigger ends.
    [Fact]
    public void ClimbNeedsRoomAndEndsAtTheRopesTop()
    {
        PlayerControllerv1 p = Lab.NewGame();
        EngineLoop.Build(() =>
        {
            Rope(-2);
            // The pillar spans x -2.9 to -2.3 up to y 2. That is where the body would hang at
            // -2.385, so the grab on the left rope fails.
            Lab.Solid("Pillar", -2.6f, 1, 0.6f, 2);
            Rope(3);
        });
        Assert.True(Lab.HoldUntil(KeyCode.LeftArrow, () => p.ClimbTarget != null, 1));
        Lab.Hold(KeyCode.LeftControl, 0.3f);
        Assert.False(p.IsOnClimb());

        Assert.True(Lab.HoldUntil(KeyCode.RightArrow, () => p.ClimbTarget != null && p.transform.position.x > 0, 1));
        Input.PressKey(KeyCode.LeftControl);
        Play.For(0.1f);
        Assert.True(p.IsOnClimbIdle());
        // Climbing past the trigger's top at 6.5 ends the climb, clears the target and leaves the
        // body falling from above 6.
        Assert.True(Lab.HoldUntil(KeyCode.UpArrow, () => !p.IsOnClimb(), 3));
        Assert.Null(p.ClimbTarget);
        Assert.True(p.IsFalling());
        Assert.True(p.transform.position.y > 6);
        Input.ReleaseKey(KeyCode.LeftControl);
    }

    [Fact]
    public void PushesAndPullsTheStone()
    {
        Lab.NewGame();
        Transform stone = GameObject.Find("Stone").transform, room = stone.parent;
        // The body takes hold 2.5 left of the stone, so right arrow pushes and left arrow pulls.
        PlayerControllerv1 p = Lab.Grab(Lab.X("Stone"), -2.5f);
        Assert.Equal(p.transform, stone.parent);
        Assert.Equal(LayerMask.NameToLayer(LayerHelper.DynamicEnvironment2), stone.gameObject.layer);
        // The stone-to-body distance must stay the same to 0.01 after the push, showing that the
        // two moved together.
        float gap = stone.position.x - p.transform.position.x, x = stone.position.x;

        Input.PressKey(KeyCode.RightArrow);
        Play.For(0.1f);
        Assert.True(p.IsOnPush());
        Play.For(0.4f);
        Input.ReleaseKey(KeyCode.RightArrow);
        Assert.True(stone.position.x > x + 0.7f);
        Assert.Equal(gap, stone.position.x - p.transform.position.x, 2);
        x = stone.position.x;

        Input.PressKey(KeyCode.LeftArrow);
        Play.For(0.1f);
        Assert.True(p.IsOnPull());
        Play.For(0.4f);
        Input.ReleaseKey(KeyCode.LeftArrow);
        Assert.True(stone.position.x < x - 0.7f);
        // The leftward pull speed stays within MoveValues.PullPushSpeed.
        Assert.True(p.GetVelocity().x >= -p.MoveValues.PullPushSpeed);

        Input.ReleaseKey(KeyCode.LeftControl);
        Play.For(0.1f);
        Assert.True(p.IsOnGroundState());
        // Letting go returns the stone to its room and to the first dynamic layer.
        Assert.Equal(room, stone.parent);
        Assert.Equal(LayerMask.NameToLayer(LayerHelper.DynamicEnvironment), stone.gameObject.layer);
        Assert.True(Lab.Posted("PullPushStartStone"));
        Assert.Equal("PostEvent PullPushEndStone on Player", AkSoundEngine.log.Last(l => l.StartsWith("PostEvent")));
        Assert.Empty(EngineLoop.errors);
    }

    // A push into the shut door stops at it; a block carrying another does not move at all.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void BlockedPushLocksTheMove(bool stacked)
    {
        Lab.NewGame();
        Transform stone = GameObject.Find("Stone").transform;
        // When stacked, a second stone is built 1.05 above the Stone so it rests on it.
        if (stacked) EngineLoop.Build(() => Scenes.Pushable<PullPushableStone>("Top", null, stone.position.x, stone.position.y + 1.05f));
        Play.For(0.3f);
        // The body takes hold 2.5 right of the stone, so left arrow pushes it toward the door.
        PlayerControllerv1 p = Lab.Grab(Lab.X("Stone"), 2.5f);
        float x = stone.position.x;
        // Left is held until the move locks, which must happen within 5 s. The push end sound is
        // the latest event when it does.
        Assert.True(Lab.HoldUntil(KeyCode.LeftArrow, p.IsPullPushMovementLocked, 5));
        Assert.Equal("PostEvent PullPushEndStone on Player", AkSoundEngine.log.Last(l => l.StartsWith("PostEvent")));
        Play.For(0.2f);
        float door = GameObject.Find("Door").GetComponent<Collider>().bounds.max.x;
        if (stacked) Assert.Equal(x, stone.position.x, 2);
        else Assert.InRange(stone.position.x - 0.5f - door, 0, 0.3f);
        // While the stone below is locked, the block it carries is kinematic.
        if (stacked) Assert.True(GameObject.Find("Top").GetComponent<Rigidbody>().isKinematic);
        Input.ReleaseKey(KeyCode.LeftControl);
    }

    // Pulling needs ground behind the body: at an edge the pull is refused once, and nothing moves.
    [Fact]
    public void PullTowardAnEdgeIsRefused()
    {
        Lab.NewGame();
        EngineLoop.Build(() =>
        {
            // The shelf spans x 100 to 101.6 with its top at 0. The crate sits at 100.9, and the
            // body 0.8 to its left at 100.1 has only 0.1 of shelf behind it.
            Lab.Solid("Shelf", 100.8f, -0.5f, 1.6f, 1);
            Scenes.Pushable<PullPushableStone>("Crate", null, 100.9f, 0.5f);
        });
        Play.For(0.3f);
        PlayerControllerv1 p = Lab.Grab(Lab.X("Crate"), -0.8f);
        float x = p.transform.position.x;
        Lab.Hold(KeyCode.LeftArrow, 0.5f);
        Assert.True(p.IsOnPullPushIdle());
        // After 0.5 s of holding left, the body has moved at most 0.1.
        Assert.InRange(x - p.transform.position.x, 0, 0.1f);
        Assert.True(p.GetComponentInChildren<Animator>().GetBool("interactFail"));
        Input.ReleaseKey(KeyCode.LeftControl);
    }

    // A block at 10 degrees on a support at 350 turns the short way (by -20) to match it; a block
    // set straight down off the stone, with no step in the air, leaves the stone free to push.
    [Fact]
    public void StackedBlockTurnsTheShortWayAndFreesTheOneBelowWhenMovedOff()
    {
        Lab.NewGame();
        Transform stone = GameObject.Find("Stone").transform, top = null, turned = null;
        EngineLoop.Build(() =>
        {
            // Support is at 350 degrees and Turned at 10 above it. The short way from 10 to 350 is
            // -20, not +340.
            Scenes.Pushable<PullPushableStone>("Support", null, 27, 0.6f).transform.eulerAngles = new Vector3(0, 0, 350);
            turned = Scenes.Pushable<PullPushableStone>("Turned", null, 27, 1.8f).transform;
            turned.eulerAngles = new Vector3(0, 0, 10);
            top = Scenes.Pushable<PullPushableStone>("Top", null, stone.position.x, stone.position.y + 1.05f).transform;
        });
        Play.For(0.5f);
        Assert.Equal(350, turned.eulerAngles.z, 1);
        // Top is moved off the stone to x 32 by setting its position directly. The 0.1 s after
        // that comes before the push.
        top.position = new Vector3(32, 0.55f, 0);
        Play.For(0.1f);
        Lab.Grab(stone.position.x, -2.5f);
        float x = stone.position.x;
        Lab.Hold(KeyCode.RightArrow, 0.5f);
        // The freed stone moves over 0.7 in 0.5 s of pushing.
        Assert.True(stone.position.x > x + 0.7f);
        Input.ReleaseKey(KeyCode.LeftControl);
        Assert.Empty(EngineLoop.errors);
    }
}
