using UnityEngine;
using Xunit;

public class LogOnWaterTests
{
    // The water stand-in has no buoyancy: the log pushed off a ledge falls through the pool's
    // trigger, its top corners passing within 0.9 over the surface on the way down, and lands on
    // the pool's floor with its corners under the surface.
    [Fact]
    public void ALogPushedOverWaterFloatsWithItsRotationFrozenUntilItStandsOnSomething()
    {
        PlayerControllerv1 p = Lab.NewGame();
        PullPushableLog log = null;
        EngineLoop.Build(() =>
        {
            Lab.Solid("Ledge", 3, 2.5f, 8, 1);
            Scenes.Box("Pool", null, 9, 1.5f, 5, 3, LayerHelper.Water, true);
            log = Scenes.Pushable<PullPushableLog>("Log", null, 5, 3.6f);
        });
        Pieces.PlayerAt(2, 3.62f);
        Play.For(0.3f);
        Rigidbody rb = log.GetComponent<Rigidbody>();
        Assert.True(Lab.HoldUntil(KeyCode.RightArrow, p.IsOnBump, 2));
        Play.For(0.3f);
        Input.PressKey(KeyCode.LeftControl);
        Play.For(0.2f);
        Assert.True(p.IsOnPullPush());
        Input.PressKey(KeyCode.RightArrow);
        Assert.True(Play.Until(() => log.transform.position.x > 6, 2));
        Assert.False(log.isFloatingOnWater);
        Assert.True(Play.Until(() => log.isFloatingOnWater, 3));
        Assert.Equal(RigidbodyConstraints.FreezeRotationZ, rb.constraints & RigidbodyConstraints.FreezeRotationZ);
        Input.ReleaseKey(KeyCode.RightArrow);
        Input.ReleaseKey(KeyCode.LeftControl);
        Play.For(1);
        Assert.True(log.transform.position.y < 1);
        Assert.False(log.isFloatingOnWater);
        Assert.Equal(RigidbodyConstraints.None, rb.constraints & RigidbodyConstraints.FreezeRotationZ);
        Assert.Empty(EngineLoop.errors);
    }
}
