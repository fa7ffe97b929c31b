using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ChapterProgressTests
{
    [Fact]
    public void MaxChapterOnlyRisesAndOutlivesTheGame()
    {
        EngineLoop.Reset();
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        GameManager gm = new GameObject("GameManager").AddComponent<GameManager>();
        gm.SetMaxScene(4);
        gm.SetMaxScene(3);
        Assert.Equal(4, gm.GetMaxScene());

        EngineLoop.Reset();
        GameManager again = new GameObject("GameManager").AddComponent<GameManager>();
        Assert.Equal(4, again.GetMaxScene());
    }
}
