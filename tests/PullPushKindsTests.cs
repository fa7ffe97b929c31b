/*
 * Tests kinds of pull-push block built into chapter 1. A log posts log-specific sounds when it
 * lands and when it is pushed and released. A stone resting on the log has mass 2 and becomes
 * kinematic. A falling stone kills the player while a soft block does not. Something landing on a
 * held stone ends the grab only when it carries TestCollisionNormals.
 */
using UnityEngine;
using Xunit;

public class PullPushKindsTests
{
    [Fact]
    public void ALogSoundsAsALogAndAStoneOnItWeighsHalfAsMuch()
    {
        Lab.NewGame();
        PullPushableLog log = null;
        EngineLoop.Build(() =>
        {
            log = Scenes.Pushable<PullPushableLog>("Log", null, 4, 0.6f);
            // The log's mass is set to 4; the stone later dropped onto it is expected to have mass
            // 2, half of that.
            log.GetComponent<Rigidbody>().mass = 4;
        });
        Play.For(0.3f);
        Assert.True(Lab.Posted("LogOnFloor"));
        // The grab starts 2.5 units to the log's left, so holding right pushes it.
        PlayerControllerv1 p = Lab.Grab(log.transform.position.x, -2.5f);
        float x = log.transform.position.x;
        Lab.Hold(KeyCode.RightArrow, 0.5f);
        Assert.True(log.transform.position.x > x + 0.7f);
        Assert.True(Lab.Posted("PullPushStartLog"));
        // Letting go of Control ends the grab, and PullPushEndLog is posted on the Player.
        Input.ReleaseKey(KeyCode.LeftControl);
        Play.For(0.2f);
        Assert.Contains("PostEvent PullPushEndLog on Player", AkSoundEngine.log);

        PullPushableStone stone = null;
        // The stone is dropped at the log's x from y 1.7, so it settles on top of the log.
        EngineLoop.Build(() => stone = Scenes.Pushable<PullPushableStone>("Top", null, log.transform.position.x, 1.7f));
        Play.For(0.5f);
        Assert.Equal(2, stone.GetComponent<Rigidbody>().mass);
        Assert.True(stone.GetComponent<Rigidbody>().isKinematic);
        Assert.Empty(EngineLoop.errors);
    }

    // A block falling on the head kills above its kill speed; a soft one never does, and its
    // mushroom fall lets it pass through the player.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ASoftBlockFallingOnTheHeadDoesNotKill(bool soft)
    {
        PlayerControllerv1 p = Lab.NewGame();
        Vector3 at = p.transform.position;
        // The block starts 3 units above the top of the player's collider, directly over the
        // player.
        float y = p.GetComponent<Collider>().bounds.max.y + 3;
        PullPushable b = null;
        EngineLoop.Build(() => b = soft ? Scenes.Pushable<PullPushableSoft>("Mushroom", null, at.x, y) : Scenes.Pushable<PullPushableStone>("Rock", null, at.x, y));
        Play.For(1.2f);
        Assert.Equal(!soft, GameSceneManager.instance.isPlayerDead);
        if (!soft) return;
        ((PullPushableSoft)b).MushroomFallEvent();
        Assert.Equal(RigidbodyConstraints.None, b.GetComponent<Rigidbody>().constraints);
        Assert.Equal(LayerMask.NameToLayer(LayerHelper.DynamicEnvironment2), b._leftTopPoint.gameObject.layer);
        Play.For(0.5f);
        Assert.True(b.transform.position.y < p.transform.position.y);
        Assert.Empty(EngineLoop.errors);
    }

    // With TestCollisionNormals on the held stone, something landing on it ends the grab.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void SomethingLandingOnTheHeldBlockEndsTheGrab(bool normals)
    {
        // The component is added in the extra action, so the Stone already has it when the scene
        // loads, before the grab.
        Lab.NewGame(() => { if (normals) GameObject.Find("Stone").AddComponent<TestCollisionNormals>(); });
        Transform stone = GameObject.Find("Stone").transform, room = stone.parent;
        PlayerControllerv1 p = Lab.Grab(stone.position.x, -2.5f);
        Scenes.Box("Rock", null, stone.position.x, stone.position.y + 2, 0.6f, 0.6f, LayerHelper.DynamicEnvironment).gameObject.AddComponent<Rigidbody>();
        Play.For(1);
        Assert.Equal(!normals, p.IsOnPullPush());
        // While the stone is held it is parented to the player. Once the grab ends, it returns
        // under its room.
        Assert.Equal(normals ? room : p.transform, stone.parent);
        Input.ReleaseKey(KeyCode.LeftControl);
        Assert.Empty(EngineLoop.errors);
    }
}
