/*
 * Covers the end of the game as scene changes: credits scroll into the end card registered as
 * build index 6, a key there leads to scene 7, and the demo's end trigger shows an image before
 * going through scene 7 back to scene 0. Playing compares the active scene's build index, and Rect
 * builds UI transforms for the credits layout. A cutscene test also checks the chapter 2 exit
 * behaviour hands the player back at its end.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

public class EndingTests
{
    /// <summary>
    /// Made on the UI layer at local y under the parent, without keeping world position.
    /// </summary>
    static RectTransform Rect(string name, Transform parent, float y)
    {
        RectTransform t = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
        t.SetParent(parent, false);
        t.gameObject.layer = LayerMask.NameToLayer(LayerHelper.UI);
        t.localPosition = new Vector3(0, y, 0);
        return t;
    }

    static bool Playing(int scene)
    {
        return SceneManager.GetActiveScene().buildIndex == scene;
    }

    [Fact]
    public void CreditsRollIntoTheEndCardWhereAnyKeyStartsANewGame()
    {
        Play.Fresh();
        // Build index 6 is given an event system and an EndCardManager, so the end card can take
        // keys.
        EngineLoop.RegisterScene(6, "EndGame", () =>
        {
            Scenes.Obj("EventSystem").AddComponent<EventSystem>();
            Scenes.Obj("EndCard", null, LayerHelper.UI).AddComponent<EndCardManager>();
        });
        Play.NewGame();
        CreditsHelper credits = null;
        EngineLoop.Build(() =>
        {
            Transform canvas = Scenes.Obj("CreditsCanvas", null, LayerHelper.UI).transform;
            credits = Rect("Credits", canvas, 0).gameObject.AddComponent<CreditsHelper>();
            // Traced from the asserts: the credits rise 0.6 in the first ten 60 fps frames, then
            // 3.0 in ten frames with Space held, five times as fast.
            credits.coeff = 3;
            credits.musicEnd = Rect("MusicEnd", credits.transform, -5);
            credits.creditsEnd = Rect("CreditsEnd", credits.transform, -8);
            credits.endPoint = Rect("EndPoint", canvas, 0);
        });
        Play.For(0.2f);
        Assert.Equal(0, credits.transform.position.y);
        credits.StartCredits();
        Play.For(10f / 60);
        Assert.Equal(0.6f, credits.transform.position.y, 3);
        Lab.Hold(KeyCode.Space, 10f / 60);
        Assert.Equal(3.6f, credits.transform.position.y, 3);
        // The final music is stopped only when the credits reach the end card, not before.
        Assert.DoesNotContain("PostEvent Stop_Chapter4Final on StaticSceneManager", AkSoundEngine.log);

        Assert.True(Play.Until(() => Playing(6), 5));
        Assert.Contains("PostEvent Stop_Chapter4Final on StaticSceneManager", AkSoundEngine.log);
        Play.For(0.5f);
        Play.Tap(KeyCode.Space);
        // Scene 7 must load and have a GameSceneManager within 10 s.
        Assert.True(Play.Until(() => Playing(7) && GameSceneManager.instance != null, 10));
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void CutsceneStateExitHandsThePlayerBackWhereTheCutsceneEnds()
    {
        Play.Fresh();
        Play.NewGame();
        PlayerControllerv1 player = GameSceneManager.instance.playerController;
        Animator anim = player.GetComponentInChildren<Animator>();
        // Gives the animator a one-second Chapter2Cutscene state whose exit runs the end
        // behaviour.
        anim.AddState("Chapter2Cutscene", 1f, ScriptableObject.CreateInstance<Chapter2CutsceneEndBehaviour>());
        anim.AddTransition("Any State", "Chapter2Cutscene", "chapter2CutsceneStart");
        anim.AddTransition("Chapter2Cutscene", "Idle", atEnd: true);
        Vector3 start = player.transform.position;

        player.Chapter2CutsceneStart();
        Input.PressKey(KeyCode.RightArrow);
        Play.For(0.9f);
        Assert.True(anim.GetCurrentAnimatorStateInfo(0).IsName("Chapter2Cutscene"));
        // At 0.9 s the body is still in the cutscene and has not moved despite the held key.
        Assert.Equal(start.x, player.transform.position.x, 2);
        Play.For(0.2f);
        Assert.False(player.IsInputFreeze());
        // At 1.1 s the body is released about 4.2 to the right of its start, and held right then
        // carries it past start + 5.
        Assert.Equal(start.x + 4.2f, player.transform.position.x, 1);
        Play.For(0.5f);
        Assert.True(player.transform.position.x > start.x + 5);
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void EndOfTheDemoShowsItsImageThenReturnsToTheMenu()
    {
        Play.Fresh();
        Play.NewGame();
        GameObject image = null;
        EngineLoop.Build(() =>
        {
            // A trigger box at x 3; putting the player at 2.6 enters it.
            EndDemoTransition end = Scenes.Box("EndDemo", null, 3, 1, 0.5f, 2, LayerHelper.IgnoreRaycast, true).gameObject.AddComponent<EndDemoTransition>();
            end.EndDemoImage = image = Scenes.Panel("EndDemoImage", Scenes.Obj("Canvas", null, LayerHelper.UI).transform, false);
        });
        Pieces.PlayerAt(2.6f);
        Play.For(0.1f);
        Assert.True(image.activeSelf);
        // At about 4.9 s scene 7 is active, and scene 0 follows within 3 s.
        Play.For(4.8f);
        Assert.True(Playing(7));
        Assert.True(Play.Until(() => Playing(0), 3));
        Assert.Empty(EngineLoop.errors);
    }
}
