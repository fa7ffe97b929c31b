/*
 * Three scene tests for breakable platforms and a killing boulder, each started with Play.Fresh
 * and Play.NewGame, built through EngineLoop.Build or the Block helper, then run for set times.
 * Results are checked against positions, collider and particle state, layers and the AkSoundEngine
 * log.
 */
using UnityEngine;
using Xunit;

public class LevelPieceTests
{
    [Fact]
    public void LandingOnABreakablePlatformBreaksIt()
    {
        Play.Fresh();
        Play.NewGame();
        PlayerControllerv1 player = GameSceneManager.instance.playerController;
        BreakableParent bridge = null;
        EngineLoop.Build(() =>
        {
            bridge = Scenes.Obj("Bridge").AddComponent<BreakableParent>();
            Pieces.Fractured("Planks", bridge.transform, 3, 2, 2, 0.3f, LayerHelper.StaticEnvironment);
            Scenes.Obj("Dust", bridge.transform).AddComponent<ParticleSystem>().Play();
        });
        // The player is dropped onto planks centred at y 2, 0.3 high. They land at 2.6 to 2.9, and
        // within 1 s the bridge breaks and they fall below 0.7.
        Pieces.PlayerAt(3, 3.5f);
        Play.For(0.1f);
        Play.Until(() => player.IsOnGround(), 1);
        Assert.InRange(player.transform.position.y, 2.6f, 2.9f);
        Play.For(1);
        Assert.False(bridge.GetComponentInChildren<BoxCollider>().enabled);
        Assert.False(bridge.GetComponentInChildren<ParticleSystem>().isPlaying);
        Assert.Empty(bridge.GetComponentsInChildren<FracturedChunk>());
        Assert.Contains("PostEvent Break on Bridge", AkSoundEngine.log);
        Assert.True(player.IsOnGround());
        Assert.True(player.transform.position.y < 0.7f, player.transform.position.ToString());
        Assert.Empty(EngineLoop.errors);
    }

    /// <summary>
    /// A 0.8 cube on DynamicEnvironment with the given tag, a Model child on the same layer at
    /// index 0, and a Rigidbody.
    /// </summary>
    static Rigidbody Block(string name, float x, float y, string tag)
    {
        GameObject go = Scenes.Box(name, null, x, y, 0.8f, 0.8f, LayerHelper.DynamicEnvironment).gameObject;
        go.tag = tag;
        Scenes.Obj("Model", go.transform, LayerHelper.DynamicEnvironment);
        return go.AddComponent<Rigidbody>();
    }

    [Fact]
    public void BreakablePlatformBreaksOnlyUnderAFastBlock()
    {
        Play.Fresh();
        Play.NewGame();
        BreakableParent ledge = null;
        EngineLoop.Build(() =>
        {
            ledge = Scenes.Obj("Ledge").AddComponent<BreakableParent>();
            Scenes.Box("Floor", ledge.transform, -2, 1, 2, 0.3f, LayerHelper.StaticEnvironment);
            Scenes.Box("Top", ledge.transform, -2, 1.3f, 2, 0.6f, LayerHelper.Interactible, true).gameObject.AddComponent<BreakablePlatform>();
        });
        // Set just above the ledge's top, the slow block settles at about 1.56 without breaking
        // it. Only the block dropped from y 6 breaks it, after which the slow one falls to 0.41.
        Rigidbody slow = Block("Slow", -2.5f, 1.6f, TagHelper.PullPush0);
        Play.For(0.5f);
        Assert.Equal(1.56f, slow.position.y, 1);
        Block("Fast", -1.5f, 6, TagHelper.PullPush0);
        Play.For(1.5f);
        Assert.Contains("PostEvent Break on Ledge", AkSoundEngine.log);
        Assert.Equal(0.41f, slow.position.y, 1);
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void KillingBoulderIsOnTheKillingLayerOnlyWhileRolling()
    {
        Play.Fresh();
        Play.NewGame();
        Rigidbody boulder = Block("Boulder", -1, 0.41f, "Untagged");
        boulder.gameObject.AddComponent<KillingBoulder>();
        Play.For(0.1f);
        Assert.Equal(LayerMask.NameToLayer(LayerHelper.DynamicEnvironment), boulder.transform.GetChild(0).gameObject.layer);
        // While the boulder rolls, it and its Model child are on PlayerKiller. After it stops near
        // x -4.59, the child is back on DynamicEnvironment and the player is alive.
        boulder.velocity = new Vector3(-3, 0, 0);
        Play.For(0.2f);
        Assert.Equal(LayerMask.NameToLayer(LayerHelper.PlayerKiller), boulder.gameObject.layer);
        Assert.Equal(LayerMask.NameToLayer(LayerHelper.PlayerKiller), boulder.transform.GetChild(0).gameObject.layer);
        Play.For(1.5f);
        Assert.Equal(-4.59f, boulder.position.x, 1);
        Assert.Equal(LayerMask.NameToLayer(LayerHelper.DynamicEnvironment), boulder.transform.GetChild(0).gameObject.layer);
        Assert.False(GameSceneManager.instance.isPlayerDead);
        Assert.Empty(EngineLoop.errors);
    }
}
