/*
 * Tests checkpoint saves and Continue, using the temporary folder Play.Fresh returns as the save
 * location. A run past a checkpoint writes the save files. Ch1.Restart then restarts on that
 * folder, and Continue must bring back the position, facing, lever and door states, active rooms,
 * form and camera offset. The Save helper writes a checkpoint from the menu directly, to test
 * which saves are restored and which scene Continue targets.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SaveAndContinueTests
{
    [Fact]
    public void ACheckpointSavesAndContinueRestoresItAfterARestart()
    {
        string saves = Play.Fresh();
        Play.NewGame();
        // The body is run to the lever and the lever is pulled right while Control is held; the
        // door following the lever ends in state 2.
        Ch1.RunTo(24.5f);
        Input.PressKey(KeyCode.LeftControl);
        Play.For(0.3f);
        Play.Tap(KeyCode.RightArrow);
        Play.For(0.5f);
        Input.ReleaseKey(KeyCode.LeftControl);
        Play.For(0.5f);
        Assert.Equal(2, GameObject.Find("Door").GetComponent<SFDoor>().currentState);

        EngineLoop.Build(() =>
        {
            // The second checkpoint's spawn point is its own transform at x 27, facing left; both
            // are checked after Continue.
            Checkpoint late = Scenes.Box("Checkpoint2", null, 27, 0.56f, 1, 2, LayerHelper.IgnoreRaycast, true).gameObject.AddComponent<Checkpoint>();
            late.spawnPoint = late.transform;
            late.facingLeft = true;
        });
        // Form and camera offset are changed before the checkpoint is reached, so the save must
        // carry these values.
        GameSceneManager.instance.magicalFormActive = false;
        CameraManager.instance.playerOffsetY = 3;
        // Deleting cpd first means its existence afterwards proves the new checkpoint wrote it.
        File.Delete(Path.Combine(saves, "cpd.macrotis"));
        Ch1.RunTo(27.5f);
        Assert.NotNull(GameObject.Find("CheckpointSprite"));
        Assert.True(File.Exists(Path.Combine(saves, "cpd.macrotis")) && File.Exists(Path.Combine(saves, "dosd.macrotis")));

        Ch1.Restart(saves);
        Ch1.Start("Continue");
        Assert.Equal(27, Ch1.Player.transform.position.x, 1);
        Assert.InRange(Ch1.Player.transform.position.y, 0.5f, 0.7f);
        Assert.True(Ch1.Player.FacingLeft);
        Assert.Equal(2, GameObject.Find("Lever").GetComponent<SFLever>().currentState);
        Assert.Equal(2, GameObject.Find("Door").GetComponent<SFDoor>().currentState);
        Assert.Equal(2, GameSceneManager.instance.activeRooms);
        Assert.Null(GameObject.Find("Room0"));
        Assert.Null(GameObject.Find("Room0 Backdrop"));
        Assert.False(GameSceneManager.instance.magicalFormActive);
        // The camera sits 3 above the player, the offset in force when the save was made.
        Assert.Equal(Ch1.Player.transform.position.y + 3, Camera.main.transform.position.y, 2);
        Assert.Empty(EngineLoop.errors);
    }

    // Saves a checkpoint at x 15 from the menu, as SetCurrentCheckpoint would have written it.
    static void Save(ulong user, int scene)
    {
        CheckpointData cp = new CheckpointData(new Vector3(15, 0.56f, 0), false);
        cp.userID = user;
        cp.currentScene = scene;
        cp.activeRooms = 3;
        cp.firstPrefabIndex = cp.secondPrefabIndex = cp.thirdPrefabIndex = -1;
        GameManager.Instance.SaveCheckpointData(cp, new List<DynamicSaveData>());
    }

    /// <summary>
    /// From the cases: with steam available, user 1's save is restored at x 15 and user 2's is not.
    /// Without steam, user 2's save is restored. A save from scene 3 is not restored in chapter 1.
    /// </summary>
    [Theory]
    [InlineData(1, true, 7, 15)]
    [InlineData(2, true, 7, 0)]
    [InlineData(2, false, 7, 15)]
    [InlineData(1, true, 3, 0)]
    public void OnlyTheSameUsersCheckpointOfThisSceneIsRestored(int user, bool steam, int scene, float x)
    {
        string saves = Play.Fresh();
        SceneManager.LoadScene(0);
        Play.Until(Ch1.MenuShown);
        Save((ulong)user, scene);
        Ch1.Restart(saves);
        GameManager.Instance.steamAvailable = steam;
        Ch1.Start("Continue");
        Assert.Equal(x, Ch1.Player.transform.position.x, 1);
        Assert.Empty(EngineLoop.errors);
    }

    /// <summary>
    /// Saved scenes 7 to 10 lead to target scenes 2 to 5, and scene 3 leads to 2.
    /// </summary>
    [Theory]
    [InlineData(7, 2)]
    [InlineData(8, 3)]
    [InlineData(9, 4)]
    [InlineData(10, 5)]
    [InlineData(3, 2)]
    public void ContinueStartsTheChapterOfTheSavedScene(int saved, int chapter)
    {
        Play.Fresh();
        SceneManager.LoadScene(0);
        Play.Until(Ch1.MenuShown);
        Save(1, saved);
        Play.Click("Continue");
        Assert.Equal(chapter, GameManager.Instance.GetTargetScene());
    }
}
