/*
 * Checks interactions inside a running new game: a dig point that breaks a fractured wall after
 * its delays, the cases where E does nothing or is refused, and an achievement trigger and a
 * siphoned crystal that report to SteamworksManager. Each test builds its objects with
 * EngineLoop.Build, places or walks the player, taps E and follows the outcome through object
 * activity, animator state, AkSoundEngine.log and input freeze over time.
 */
using UnityEngine;
using Xunit;

public class InteractionTests
{
    [Fact]
    public void InteractDigsThroughAWallAfterTheAnimation()
    {
        Play.Fresh();
        Play.NewGame();
        PlayerControllerv1 player = GameSceneManager.instance.playerController;
        Diggable dig = null;
        DiggableWall wall = null;
        EngineLoop.Build(() =>
        {
            dig = Scenes.Box("DigPoint", null, 4, 1, 1, 2, LayerHelper.Interactible, true).gameObject.AddComponent<Diggable>();
            wall = Pieces.Fractured("Wall", null, 5, 1.5f, 0.5f, 3, LayerHelper.StaticEnvironment).gameObject.AddComponent<DiggableWall>();
            dig.EventDelays.Add(0.5f);
            // The dig event breaks the wall 0.5 s after the tap, passing 0.2 to Break.
            dig.OnDigActions.Add(Pieces.Listen(() => wall.Break(0.2f)));
        });
        // At 3.2 the player faces the dig point at 4 and is in reach.
        Pieces.PlayerAt(3.2f);
        Play.For(0.3f);
        Play.Tap(KeyCode.E);
        Assert.False(dig.gameObject.activeSelf);
        Assert.True(player.IsInputFreeze());
        Assert.True(player.GetComponentInChildren<Animator>().GetBool("digStart"));
        Assert.Contains("PostEvent Dig on Player", AkSoundEngine.log);
        Play.For(0.5f);
        Assert.True(wall.GetComponent<BoxCollider>().enabled);
        Play.For(0.3f);
        // The wall's collider is still on at 0.5 s and off by 0.8 s, once the 0.5 s delay and the
        // break have both run, with every chunk gone.
        Assert.False(wall.GetComponent<BoxCollider>().enabled);
        Assert.Empty(wall.GetComponentsInChildren<FracturedChunk>());
        Assert.Contains("PostEvent Break on Wall", AkSoundEngine.log);

        Play.For(1f);
        Assert.False(player.IsInputFreeze());
        Input.PressKey(KeyCode.RightArrow);
        Play.For(1f);
        // Once input returns, the body walks through where the wall stood to beyond x 6.
        Assert.True(player.transform.position.x > 6);
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void InteractIsRefusedOutOfRangeFacingAwayOrWithTheSnapSpotTaken()
    {
        Play.Fresh();
        Play.NewGame();
        PlayerControllerv1 player = GameSceneManager.instance.playerController;
        int refused = 0, gnawed = 0;
        player.OnInteractUnable += () => refused++;
        Diggable dig = null;
        Gnawable gnaw = null;
        GameObject post = null;
        EngineLoop.Build(() =>
        {
            dig = Scenes.Box("DigPoint", null, 4, 1, 1, 2, LayerHelper.Interactible, true).gameObject.AddComponent<Diggable>();
            gnaw = Scenes.Box("Rope", null, 8, 1, 2, 2, LayerHelper.Interactible, true).gameObject.AddComponent<Gnawable>();
            gnaw.EventDelays.Add(0.5f);
            gnaw.OnGnaw.Add(Pieces.Listen(() => gnawed++));
            post = Scenes.Box("Post", null, 7.47f, 1, 0.1f, 2, LayerHelper.Default).gameObject;
        });
        // The first tap, at the start position, is out of range and is not counted as refused.
        Play.For(0.2f);
        Play.Tap(KeyCode.E);
        Pieces.PlayerAt(4.6f);
        Play.For(0.2f);
        // At 4.6 facing right the dig point at 4 is behind the body; nothing happens and refused
        // stays 0, so only the blocked snap spot raises OnInteractUnable.
        Play.Tap(KeyCode.E);
        Assert.True(dig.gameObject.activeSelf);
        Assert.DoesNotContain("PostEvent Dig on Player", AkSoundEngine.log);
        Assert.Equal(0, refused);

        Pieces.PlayerAt(7);
        Play.For(0.2f);
        // The thin post at 7.47 occupies the spot the body would snap to for the rope at 8, so the
        // gnaw is refused once and input stays free.
        Play.Tap(KeyCode.E);
        Assert.True(gnaw.gameObject.activeSelf);
        Assert.Equal(1, refused);
        Assert.False(player.IsInputFreeze());

        Object.Destroy(post);
        Play.For(0.2f);
        Play.Tap(KeyCode.E);
        Assert.False(gnaw.gameObject.activeSelf);
        // With the post gone the body snaps to about 7.469, and the gnaw event waits its 0.5 s
        // delay.
        Assert.Equal(7.469f, player.transform.position.x, 2);
        Assert.Equal(0, gnawed);
        Play.For(0.5f);
        Assert.Equal(1, gnawed);
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void AchievementTriggerAndSiphonedCrystalReportToSteam()
    {
        Play.Fresh();
        Play.NewGame();
        Achievement achievement = null;
        Crystal crystal = null;
        EngineLoop.Build(() =>
        {
            achievement = Scenes.Box("Achievement", null, 2, 1, 0.5f, 2, LayerHelper.IgnoreRaycast, true).gameObject.AddComponent<Achievement>();
            achievement.chapter = 1;
            achievement.id = 3;
            crystal = Scenes.Box("Crystal", null, 6, 1, 1, 2, LayerHelper.Interactible, true).gameObject.AddComponent<Crystal>();
            crystal.id = 2;
            crystal.rotationSpeed = 1;
            crystal.crystal = Pieces.Fractured("Shards", crystal.transform, 6.5f, 1, 0.5f, 1, LayerHelper.Default);
            Scenes.Anim(crystal.crystal.gameObject, "Idle", "Shatter").AddTransition("Idle", "Shatter", "shatter");
            crystal.crystalCollider = Scenes.Box("CrystalCollider", crystal.transform, 6.5f, 1, 0.5f, 2, LayerHelper.StaticEnvironment).gameObject;
            crystal.particle = Scenes.Obj("Siphon", crystal.transform).AddComponent<ParticleSystem>();
            crystal.particle.Play();
        });
        Lab.HoldUntil(KeyCode.RightArrow, () => GameSceneManager.instance.playerController.transform.position.x > 5.4f, 3);
        // Walking through the trigger reports the id built from chapter 1 and id 3, then the
        // trigger switches off.
        Assert.Equal(new[] { "ACHIEVEMENT_1_3" }, SteamworksManager.instance.achievements);
        Assert.False(achievement.gameObject.activeSelf);

        Play.For(0.3f);
        Play.Tap(KeyCode.E);
        Assert.True(crystal.crystal.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Shatter"));
        Assert.Contains("PostEvent CrystalBreak on Crystal", AkSoundEngine.log);
        // A non-zero y rotation shows the shards started turning at rotationSpeed 1.
        Assert.NotEqual(0, crystal.crystal.transform.eulerAngles.y);
        Play.For(4.2f);
        Assert.Empty(SteamworksManager.instance.crystals);
        Play.For(0.3f);
        // The crystal id is reported only between 4.5 and 4.8 s after the tap, together with the
        // collider off, the siphon stopped and the chunks removed.
        Assert.Equal(new[] { 2 }, SteamworksManager.instance.crystals);
        Assert.False(crystal.crystalCollider.activeSelf);
        Assert.False(crystal.particle.isPlaying);
        Assert.Empty(crystal.crystal.GetComponentsInChildren<FracturedChunk>());
        Play.For(5.5f);
        // The siphon's object is switched off by 10.3 s after the tap.
        Assert.False(crystal.particle.gameObject.activeSelf);
        Assert.Empty(EngineLoop.errors);
    }
}
