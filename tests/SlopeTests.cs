/*
 * Builds slopes into chapter 1 and checks how the body moves on them. It walks up a 15-degree
 * slope staying OnGround, and it slides down a 45-degree slope with input frozen. A last test
 * checks climbing down from a high step, which works from a box's edge but not from a capsule's.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SlopeTests
{
    // Chapter 1 with a 15 degree slope rising right out of the ground and a 45 degree one on the left.
    [Fact]
    public void WalksUpAGentleSlopeAndSlidesDownASteepOne()
    {
        PlayerControllerv1 p = Lab.NewGame();
        EngineLoop.Build(() =>
        {
            Lab.Solid("Gentle", 6, 0, 4, 1).transform.rotation = Quaternion.Euler(0, 0, 15);
            Lab.Solid("Steep", -3, 0.5f, 3, 1).transform.rotation = Quaternion.Euler(0, 0, -45);
        });
        var states = new HashSet<PlayerControllerv1.MotorState>();
        Input.PressKey(KeyCode.RightArrow);
        // Every motor state seen while walking up is collected, so any state other than OnGround
        // fails the check below.
        Play.Until(() => { states.Add(p.CurrentState); return p.transform.position.x > 5; }, 2);
        Vector3 a = p.transform.position, v = p.GetVelocity();
        Play.Until(() => { states.Add(p.CurrentState); return p.transform.position.x > 6.5f; }, 1);
        Input.ReleaseKey(KeyCode.RightArrow);
        Play.For(0.2f);
        states.Add(p.CurrentState);
        Vector3 b = p.transform.position;
        // tan 15° ≈ 0.268. Both the velocity taken mid-slope and the displacement from a to b must
        // rise at that ratio, to two places.
        double rise = System.Math.Tan(15 * Mathf.Deg2Rad);
        Assert.Equal(rise, v.y / v.x, 2);
        Assert.Equal(rise, (b.y - a.y) / (b.x - a.x), 2);
        Assert.Equal(new[] { PlayerControllerv1.MotorState.OnGround }, states);

        // The body is dropped above the steep slope so that it lands on it and starts sliding.
        p.transform.position = new Vector3(-3, 2.3f, 0);
        Assert.True(Play.Until(p.IsOnSlopeSliding, 1));
        Play.For(0.1f);
        Vector3 c = p.transform.position;
        Assert.True(p.IsInputFreeze());
        Assert.True(p.GetComponentInChildren<Animator>().GetBool("isOnSlopeSlide"));
        Assert.True(Lab.Posted("SlopeSlideStart"));
        // Holding left still leaves the body more than 0.2 to the right, because input is frozen.
        // The ratio of -1 is the 45-degree descent.
        Lab.Hold(KeyCode.LeftArrow, 0.2f);
        Assert.True(p.transform.position.x > c.x + 0.2f);
        Assert.Equal(-1, (p.transform.position.y - c.y) / (p.transform.position.x - c.x), 2);
        Assert.True(Play.Until(() => p.CurrentState == PlayerControllerv1.MotorState.OnGround, 2));
        // After the slide the body rests on the ground at y 0.62.
        Assert.Equal(0.62f, p.transform.position.y, 2);
        Assert.False(p.IsInputFreeze());
        Assert.True(Lab.Posted("SlopeSlideEnd"));
        Assert.Empty(EngineLoop.errors);
    }

    // Down at the edge of a high flat step climbs down to hang from a box's edge; a capsule's is not climbed.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ClimbsDownOnlyTheEdgeOfABox(bool box)
    {
        PlayerControllerv1 p = Lab.NewGame();
        EngineLoop.Build(() =>
        {
            if (box) Lab.Solid("Step", 4, 1.5f, 4, 3);
            else
            {
                // The capsule lies along x, since direction 0 is the x axis. With height 4 and
                // radius 1.5 it spans roughly the box's extent but has a rounded edge.
                CapsuleCollider c = Scenes.Obj("Step", null, LayerHelper.StaticEnvironment).AddComponent<CapsuleCollider>();
                c.transform.position = new Vector3(4, 1.5f, 0);
                c.direction = 0;
                c.height = 4;
                c.radius = 1.5f;
            }
        });
        // The body starts above the step near its right end and has 0.5 s to land before Down is
        // pressed.
        p.transform.position = new Vector3(5.8f, 4, 0);
        Play.For(0.5f);
        Lab.Hold(KeyCode.DownArrow, 0.1f);
        Assert.Equal(box, p.IsOnLedge());
        Assert.Empty(EngineLoop.errors);
    }
}
