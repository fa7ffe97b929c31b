/*
 * Checks three interaction points that share one setup: Point builds a trigger box on the
 * interactible layer with event delays of 0.5 and 2 s, and Record adds two events that append
 * "first" and "second" so their order and timing can be read. Each test checks who may use the
 * point, the animator trigger it sets, the object being removed and the input freeze that follows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class GnawRainAndWallTests
{
    static T Point<T>(string name, float x) where T : InteractableObject
    {
        T t = Scenes.Box(name, null, x, 1, 2, 2, LayerHelper.Interactible, true).gameObject.AddComponent<T>();
        t.EventDelays = new List<float> { 0.5f, 2 };
        return t;
    }

    static List<UnityEvent> Record(List<string> fired)
    {
        // Appending to the shared list makes both the order and the moment each event fires
        // visible.
        return new List<UnityEvent> { Pieces.Listen(() => fired.Add("first")), Pieces.Listen(() => fired.Add("second")) };
    }

    /// <summary>
    /// Reads an animator bool, used to see which interaction animation was started.
    /// </summary>
    static bool Set(PlayerControllerv1 p, string trigger) { return p.GetComponentInChildren<Animator>().GetBool(trigger); }

    // The last wall breaks only for the body facing it; the spell sounds and the events follow on
    // their delays while the 17 second animation holds the input.
    [Fact]
    public void LastWallBreaksForTheBodyFacingIt()
    {
        PlayerControllerv1 p = Lab.NewGame();
        List<string> fired = new List<string>();
        LastWall wall = null;
        EngineLoop.Build(() =>
        {
            wall = Point<LastWall>("LastWall", 4);
            wall.GetComponent<BoxCollider>().size = new Vector3(4, 2, 1);
            wall.soundDelay = 1;
            wall.OnBreakActions = Record(fired);
        });
        // At 5.5 the body faces right, away from the wall, so E does nothing and input stays free.
        Lab.Put(5.5f);
        Play.Tap(KeyCode.E);
        Assert.True(wall.gameObject.activeSelf);
        Assert.False(p.IsInputFreeze());

        // A 0.02 s tap of left only turns the body to face the wall.
        Lab.Hold(KeyCode.LeftArrow, 0.02f);
        Play.For(0.3f);
        Play.Tap(KeyCode.E);
        Assert.False(wall.gameObject.activeSelf);
        Assert.True(Set(p, "lastWallBreakStart"));
        Play.For(0.4f);
        // The first event, then the spell sound after soundDelay 1, then the second event arrive
        // in that order.
        Assert.Equal(new[] { "first" }, fired);
        Assert.False(Lab.Posted("FinalSpell"));
        Play.For(0.5f);
        Assert.Contains("PostEvent FinalSpell on LastWall", AkSoundEngine.log);
        Play.For(1);
        Assert.Equal(new[] { "first", "second" }, fired);
        // Input is still frozen after about 17.5 s and free 0.4 s later.
        Play.For(14.7f);
        Assert.True(p.IsInputFreeze());
        Play.For(0.4f);
        Assert.False(p.IsInputFreeze());
        Assert.Empty(EngineLoop.errors);
    }

    // Stopping the rain is for the body only: the magical form in reach is refused.
    [Fact]
    public void OnlyTheBodyStopsTheRain()
    {
        PlayerControllerv1 p = Lab.NewGame();
        List<string> fired = new List<string>();
        StopRain rain = null;
        EngineLoop.Build(() =>
        {
            rain = Point<StopRain>("StopRain", 3);
            rain.OnStopActions = Record(fired);
        });
        Play.For(0.2f);
        Lab.Hold(KeyCode.F, 0.1f);
        // The form gets in reach of the rain point, but E leaves it active.
        Assert.True(Lab.HoldUntil(KeyCode.RightArrow, () => Lab.Form.transform.position.x > 2.2f));
        Play.Tap(KeyCode.E);
        Assert.True(rain.gameObject.activeSelf);
        Lab.Hold(KeyCode.F, 0.1f);
        Play.For(0.3f);
        Assert.True(Lab.HoldUntil(KeyCode.RightArrow, () => p.transform.position.x > 2.2f));
        Play.For(0.3f);

        Play.Tap(KeyCode.E);
        Assert.False(rain.gameObject.activeSelf);
        Assert.True(Set(p, "stopRain"));
        Play.For(2.5f);
        Assert.Equal(new[] { "first", "second" }, fired);
        Play.For(12);
        // After about 14.5 s the body is still frozen by the rain animation.
        Assert.True(p.IsInputFreeze());
        Assert.Empty(EngineLoop.errors);
    }

    // Facing away, the body is turned to the rope and snapped on its right side.
    [Fact]
    public void GnawingFromTheRightTurnsTheBodyToTheRope()
    {
        PlayerControllerv1 p = Lab.NewGame();
        Gnawable rope = null;
        EngineLoop.Build(() =>
        {
            rope = Point<Gnawable>("Rope", 3);
            rope.OnGnaw = Record(new List<string>());
        });
        // At 3.8 the body is right of the rope's centre at 3 and faces right, away from it.
        Lab.Put(3.8f);
        Assert.False(p.FacingLeft);
        Play.Tap(KeyCode.E);
        Assert.False(rope.gameObject.activeSelf);
        Assert.True(p.FacingLeft);
        // After E it faces left and is snapped to 3.588, on the rope's right side.
        Assert.Equal(3.588f, p.transform.position.x, 2);
        Assert.True(Set(p, "gnawStart"));
        Assert.Contains("PostEvent Gnaw on Player", AkSoundEngine.log);
        Assert.Empty(EngineLoop.errors);
    }
}
