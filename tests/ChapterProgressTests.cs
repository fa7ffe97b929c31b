/*
 * Checks the highest reached scene kept by GameManager. Reaching chapter 1's end raises it to 3, a
 * restart on the same saves keeps it, and a later lower value never lowers it. With saves
 * disabled, the value set is still kept in play.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ChapterProgressTests
{
    [Fact]
    public void MaxChapterOnlyRisesAndOutlivesTheGame()
    {
        // Chapter 1's end, past its spikes, reaches chapter 2's static scene.
        string saves = Play.Fresh();
        Play.NewGame();
        Lab.Put(44);
        Play.For(0.5f);
        Assert.Equal(3, GameManager.Instance.GetMaxScene());

        Ch1.Restart(saves);
        GameManager gm = GameManager.Instance;
        Assert.Equal(3, gm.GetMaxScene());
        gm.SetMaxScene(4);
        // Setting 3 after 4 leaves 4.
        gm.SetMaxScene(3);
        Assert.Equal(4, gm.GetMaxScene());
    }

    [Fact]
    public void WithSavesOffTheReachedChapterIsKeptInPlay()
    {
        Play.Fresh();
        // The menu scene is registered again so its GameManager has saves disabled before the
        // scene loads.
        EngineLoop.RegisterScene(0, "MainMenu", () => { Scenes.MainMenu(); GameObject.Find("GameManager").GetComponent<GameManager>().gameSavesEnabled = false; });
        SceneManager.LoadScene(0);
        Play.For(0.1f);
        GameManager.Instance.SetMaxScene(3);
        Assert.Equal(3, GameManager.Instance.GetMaxScene());
    }
}
