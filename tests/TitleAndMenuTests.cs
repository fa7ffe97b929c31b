/*
 * Loads the title scene and checks the logo fade, the main menu with its default selection, the
 * splash fade-out, and that loading the scene again goes straight to the menu. Other tests go from
 * Chapter Select into chapter one through the loading scene, start a new game after reaching a
 * checkpoint, and quit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class TitleAndMenuTests
{
    [Fact]
    public void LogoFadesInAndOutThenTheMenuShowsAndAReturnSkipsTheLogo()
    {
        Play.Fresh();
        SceneManager.LoadScene(0);
        Play.For(1.5f);
        Image logo = GameObject.Find("Logo").GetComponent<Image>();
        GameObject menu = Ch1.UI("Canvas/MainMenu"), splash = GameObject.Find("SplashScreen");
        // Partway through the fade-in the logo is semi-transparent and the menu is still hidden.
        Assert.InRange(logo.color.a, 0.6f, 0.9f);
        Assert.False(menu.activeSelf);
        Play.For(1.45f);
        // At its peak the alpha is expected to rise above 1 before it fades back out.
        Assert.True(logo.color.a > 1);
        Play.For(0.75f);
        Assert.InRange(logo.color.a, 0.3f, 0.6f);
        Assert.True(Play.Until(() => menu.activeSelf));
        // The menu appears at about 4 s, after the logo has been hidden.
        Assert.InRange(Time.time, 4, 4.2f);
        Assert.False(logo.gameObject.activeSelf);
        Assert.Equal("New Game", Ch1.Selected.name);
        Play.For(1);
        Assert.InRange(splash.GetComponent<Image>().color.a, 0.3f, 0.7f);
        Assert.True(Play.Until(() => !splash.activeSelf));
        Assert.InRange(Time.time, 6, 6.2f);
        Play.For(0.6f);

        // On a second load of the title scene, the menu is active right away and the logo stays
        // inactive.
        SceneManager.LoadScene(0);
        Play.For(0.1f);
        Assert.True(Ch1.UI("Canvas/MainMenu").activeSelf);
        Assert.False(Ch1.UI("Canvas/SplashScreen/Logo").activeSelf);
        Assert.Equal("New Game", Ch1.Selected.name);
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void ChapterSelectFadesThroughTheLoadingSceneIntoChapterOne()
    {
        Play.Fresh();
        List<int> loaded = new List<int>();
        SceneManager.sceneLoaded += (scene, mode) => loaded.Add(scene.buildIndex);
        SceneManager.LoadScene(0);
        Play.Until(Ch1.MenuShown);
        Play.Click("Chapter Select");
        Assert.Equal("Chapter 1", Ch1.Selected.name);
        Play.Click("Chapter 1");
        Play.For(0.9f);
        Assert.InRange(iTween.cameraFadeAlpha, 0.4f, 0.5f);
        // While the camera fade is still under way, only scene 0 has loaded.
        Assert.Equal(new[] { 0 }, loaded);
        Play.Until(() => SceneManager.GetActiveScene().buildIndex == 7);
        Play.For(0.5f);
        // Scenes are expected to load in this order, with scene 2 recorded as the target while
        // scene 7 is active.
        Assert.Equal(new[] { 0, 1, 2, 7 }, loaded);
        Assert.Equal(2, GameManager.Instance.GetTargetScene());
        Assert.Equal(0, Ch1.Player.transform.position.x, 1);
        Assert.True(GameObject.Find("Room0") != null && GameObject.Find("Room0 Backdrop") != null);
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void NewGameForgetsTheCheckpointAndShowsTakenCollectiblesAgain()
    {
        Play.Fresh();
        Play.NewGame();
        Ch1.RunTo(16);
        // Collectible 0 was taken during the run. After New Game it is present again and still
        // counts as unlocked, and the player starts at x 0.
        Assert.False(CollectibleManager.instance.isVisible(0));
        Ch1.ToMenu();
        Ch1.Start("New Game");
        Assert.Equal(0, Ch1.Player.transform.position.x, 1);
        Assert.NotNull(GameObject.Find("Collectible"));
        Assert.True(CollectibleManager.instance.isUnlocked(0));
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        Play.Fresh();
        SceneManager.LoadScene(0);
        Play.Until(Ch1.MenuShown);
        Assert.False(EngineLoop.quitRequested);
        Play.Click("Quit");
        Assert.True(EngineLoop.quitRequested);
    }
}
