using UnityEngine;
using Xunit;

public class TimedPiecesTests
{
    // A chunk shakes about its place for 0.1 s and settles back; disabling it stops the shaking.
    [Fact]
    public void ChunkShakesAroundItsPlaceAndSettlesBack()
    {
        Play.Fresh();
        ChunkRandomMovement chunk = null;
        EngineLoop.Build(() =>
        {
            Scenes.Obj("TimeManager").AddComponent<TimeManager>();
            chunk = Scenes.Obj("Chunk").AddComponent<ChunkRandomMovement>();
            chunk.transform.position = new Vector3(2, 1, 0);
            chunk.randDistance = 0.5f;
        });
        Play.For(0.1f);
        chunk.StartRandomMove();
        float min = 2, max = 2;
        for (int i = 0; i < 6; i++)
        {
            Play.For(1f / 60);
            min = Mathf.Min(min, chunk.transform.position.x);
            max = Mathf.Max(max, chunk.transform.position.x);
        }
        Assert.True(max > min);
        Assert.InRange(min, 1.5f, 2);
        Assert.InRange(max, 2, 2.5f);
        Assert.Equal(1, chunk.transform.position.y);
        Play.For(0.1f);
        Assert.Equal(2, chunk.transform.position.x);

        chunk.StartRandomMove();
        Play.For(0.05f);
        chunk.gameObject.SetActive(false);
        float x = chunk.transform.position.x;
        Play.For(0.2f);
        Assert.Equal(x, chunk.transform.position.x);
        Assert.Empty(EngineLoop.errors);
    }

    int rung;

    // After a new game, a single trigger at x 3 that counts its rings, for the player's body.
    SingleTriggerEventHandler Bell()
    {
        Play.Fresh();
        Play.NewGame();
        SingleTriggerEventHandler bell = null;
        EngineLoop.Build(() =>
        {
            bell = Scenes.Box("Bell", null, 3, 1, 0.5f, 2, LayerHelper.IgnoreRaycast, true).gameObject.AddComponent<SingleTriggerEventHandler>();
            bell.gameObjects = new System.Collections.Generic.List<GameObject> { GameSceneManager.instance.playerController.gameObject };
            bell.m_event = Pieces.Listen(() => rung++);
        });
        return bell;
    }

    // A tagged single trigger can be called off before its delay, and fires again on the next
    // entry while it is not used up.
    [Fact]
    public void TaggedSingleTriggerIsCancelledByTagAndFiresAgain()
    {
        SingleTriggerEventHandler bell = Bell();
        TimeBridge bridge = bell.gameObject.AddComponent<TimeBridge>();
        bell.tag = "bell";
        bell.delay = 0.5f;
        Pieces.PlayerAt(3);
        Play.For(0.2f);
        bridge.CancelTimerWithTag("bell");
        Play.For(0.6f);
        Assert.Equal(0, rung);

        Pieces.PlayerAt(6);
        Play.For(0.2f);
        Pieces.PlayerAt(3);
        Play.For(0.4f);
        Assert.Equal(0, rung);
        Play.For(0.2f);
        Assert.Equal(1, rung);
        Assert.Empty(EngineLoop.errors);
    }

    // A used-up trigger fires once, whichever of its objects enters it.
    [Fact]
    public void UsedUpSingleTriggerFiresOnceForAnyOfItsObjects()
    {
        SingleTriggerEventHandler bell = Bell();
        bell.gameObjects.Insert(0, Scenes.Obj("Other"));
        bell.disableAfterUse = true;
        bell.tag = string.Empty;
        for (int i = 0; i < 2; i++)
        {
            Pieces.PlayerAt(3);
            Play.For(0.2f);
            Pieces.PlayerAt(6);
            Play.For(0.2f);
        }
        Assert.Equal(1, rung);
        Assert.Empty(EngineLoop.errors);
    }
}
