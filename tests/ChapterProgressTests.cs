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
        gm.SetMaxScene(3);
        Assert.Equal(4, gm.GetMaxScene());
    }
}
