/*
 * Movement tests start a new game through Lab. Each drives the body with held keys or stick axes
 * over frames of 1/60 s. They then check the motor state, the animator state, the velocity and the
 * sound-engine log. The cases cover walking, running and jumping the rock, hard landings, wall
 * jumps, ledge climbs and a lever moved one notch by the stick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerMovementTests
{
    [Fact]
    public void WalksRunsJumpsTheRockAndLands()
    {
        PlayerControllerv1 p = Lab.NewGame();
        // Holding Shift with the arrow key walks at GroundSpeed, and releasing Shift runs at
        // RunSpeed; both speeds are compared to two decimal places.
        Input.PressKey(KeyCode.LeftShift);
        Input.PressKey(KeyCode.RightArrow);
        Play.For(0.3f);
        Assert.Equal(p.MoveValues.GroundSpeed, p.GetVelocity().x, 2);
        Assert.Equal("SetState Move_States WalkState", AkSoundEngine.log.Last(l => l.StartsWith("SetState Move_States")));
        Input.ReleaseKey(KeyCode.LeftShift);
        Play.For(0.1f);
        Assert.Equal(p.MoveValues.RunSpeed, p.GetVelocity().x, 2);

        float rock = Lab.X("Rock");
        var states = new List<string>();
        var anims = new HashSet<string>();
        Play.Until(() =>
        {
            // Space is pressed only when the body is on the ground within 1.7 units before the
            // rock, and released otherwise. This takes the jump just ahead of the rock and lets go
            // once the body is airborne.
            if (p.transform.position.x > rock - 1.7f && p.IsOnGround()) Input.PressKey(KeyCode.Space);
            else Input.ReleaseKey(KeyCode.Space);
            // Only changes of motor state are recorded, so the list reads as the order of distinct
            // states: one jump gives OnGround, Jumping, Falling, OnGround.
            if (states.Count == 0 || states[states.Count - 1] != p.CurrentState.ToString()) states.Add(p.CurrentState.ToString());
            anims.Add(Lab.AnimState(p));
            return p.transform.position.x > rock + 2 && p.IsOnGroundState();
        });
        Input.ReleaseKey(KeyCode.RightArrow);
        Assert.Equal(new[] { "OnGround", "Jumping", "Falling", "OnGround" }, states);
        Assert.Superset(new HashSet<string> { "Jump", "Fall", "Land" }, anims);
        Assert.True(AkSoundEngine.log.IndexOf("PostEvent Jump on Player") < AkSoundEngine.log.IndexOf("PostEvent Land on Player"));
        Assert.Contains("SetState Move_States RunState", AkSoundEngine.log);

        Lab.Hold(KeyCode.LeftArrow, 0.2f);
        Assert.True(p.FacingLeft);
        // Turning left flips the Model child's z scale to -1.
        Assert.Equal(-1, p.transform.Find("Model").localScale.z);
        Assert.Empty(EngineLoop.errors);
    }

    // The start's scene sets the hard landing's least fall time under the 0.41 s a fall speeds up.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void OnlyALongFallLandsHardAndHoldsTheBodyUntilTheLandingEnds(bool fromHigh)
    {
        PlayerControllerv1 p = Lab.NewGame();
        // Raising the body by 6 units gives the long fall; the other case is a short 0.1-second
        // jump from the ground.
        if (fromHigh) p.transform.position += new Vector3(0, 6, 0);
        else Lab.Hold(KeyCode.Space, 0.1f);
        Play.Until(p.IsFalling, 1);
        Play.Until(p.IsOnGroundState, 2);
        Animator anim = p.GetComponentInChildren<Animator>();
        Assert.Equal(fromHigh, anim.GetBool("hardFall"));
        Assert.Equal(fromHigh, p.IsInputFreeze());
        float x = p.transform.position.x;
        // During a hard landing input is frozen, so 0.1 s of holding right leaves x unchanged only
        // in the high case.
        Lab.Hold(KeyCode.RightArrow, 0.1f);
        Assert.Equal(fromHigh, p.transform.position.x == x);
        // Another half second later the freeze has ended in both cases.
        Play.For(0.5f);
        Assert.False(p.IsInputFreeze());
    }

    // Jumping from a wall slide leaps away from the wall; before WallHoldJumpDelay it is an air jump.
    [Theory]
    [InlineData("LeftWall", 0.8f, 1)]
    [InlineData("RightWall", 0.8f, -1)]
    [InlineData("LeftWall", 0.1f, 0)]
    public void WallJumpLeapsAwayFromTheWall(string wall, float wait, int away)
    {
        PlayerControllerv1 p = Lab.NewGame();
        Bounds b = GameObject.Find(wall).GetComponent<Collider>().bounds;
        bool left = wall == "LeftWall";
        // The body starts 2.5 units out from the wall's inner face, so running toward it and
        // jumping lands it in a wall slide.
        Lab.Put(left ? b.max.x + 2.5f : b.min.x - 2.5f);
        KeyCode toWall = left ? KeyCode.LeftArrow : KeyCode.RightArrow;
        Input.PressKey(toWall);
        Play.For(0.1f);
        Lab.Hold(KeyCode.Space, 0.1f);
        Input.ReleaseKey(toWall);
        Assert.True(Play.Until(p.IsOnWallSliding, 1));
        Play.For(wait);
        Assert.True(Lab.HoldUntil(KeyCode.Space, p.IsJumping, 0.2f));
        // Rounding to three places makes a residual velocity such as 0.0004 count as 0, which is
        // the air jump's expected sign.
        Assert.Equal(away, Math.Sign(Math.Round(p.GetVelocity().x, 3)));
        // The WallJump sound and the turn toward the leap happen only for a real wall jump.
        Assert.Equal(away != 0, Lab.Posted("WallJump"));
        if (away != 0) Assert.Equal(away < 0, p.FacingLeft);
    }

    // Up on a ledge climbs it when there is room above it, else the climb is refused.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void LedgeHoldClimbsUpOnlyWithRoomAbove(bool roofed)
    {
        PlayerControllerv1 p = Lab.NewGame();
        EngineLoop.Build(() =>
        {
            Lab.Solid("Ledge", -2.5f, 1.15f, 1, 2.3f);
            if (roofed) Lab.Solid("Roof", -2.5f, 3.7f, 1, 1);
        });
        Assert.True(Lab.HoldUntil(KeyCode.LeftArrow, p.IsOnBump, 1));
        Lab.Hold(KeyCode.Space, 0.1f);
        Assert.True(Play.Until(p.IsOnLedgeHold, 1));
        // While the body holds the ledge, its UpperCheck rests level with the ledge's top at y
        // 2.3.
        Assert.Equal(2.3f, p.transform.Find("Model/UpperCheck").position.y, 1);
        Lab.Hold(KeyCode.UpArrow, 0.1f);
        // Only the roofed case plays the LedgeUnable clip after the Up press.
        Assert.Equal(roofed, p.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName("LedgeUnable"));
        Play.For(1);
        Assert.Equal(roofed ? "OnLedge" : "OnGround", p.CurrentState.ToString());
        // Without a roof the body ends above the ledge top; with one it is still hanging below it.
        Assert.Equal(roofed, p.transform.position.y < 2.3f);
        // The refusal's clip releases the input at its end, back in the hold.
        Assert.Equal(roofed ? "LedgeHold" : "Idle", Lab.AnimState(p));
        Assert.False(p.IsInputFreeze());
        Assert.Empty(EngineLoop.errors);
    }

    // A stick pushed past 0.8 once and eased back, held, moves a three-state lever one notch.
    [Fact]
    public void OneStickPushMovesTheLeverOneNotch()
    {
        // The extra action gives the lever three states each time chapter 1's dynamic scene loads,
        // before the test looks it up.
        PlayerControllerv1 p = Lab.NewGame(() => GameObject.Find("Lever").GetComponent<SFLever>().SetStateListLength(3));
        SFLever lever = GameObject.Find("Lever").GetComponent<SFLever>();
        // The body is placed at x 23.5, then walks right for 0.15 s to reach the lever, and
        // Control takes hold of it.
        Pieces.PlayerAt(23.5f);
        Lab.Hold(KeyCode.RightArrow, 0.15f);
        Play.For(0.3f);
        Input.PressKey(KeyCode.LeftControl);
        Play.For(0.3f);
        Assert.True(p.IsOnLever());
        // A single frame at 0.9 passes the 0.8 threshold. Held at 0.5 for half a second, the stick
        // must not push again, so the lever ends in state 2.
        Input.SetJoystickAxis("X axis", 0.9f);
        Play.For(1f / 60);
        Input.SetJoystickAxis("X axis", 0.5f);
        Play.For(0.5f);
        Assert.Equal(2, lever.currentState);
    }
}
