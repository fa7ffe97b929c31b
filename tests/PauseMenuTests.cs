/*
 * Tests the in-game pause menu, starting from a new game with IntoDialogue walking the player into
 * the first dialogue. Escape stops time, hides the subtitle and posts PauseAll, and each further
 * Escape closes one level of overlay. Losing window focus also pauses the game. Main Menu returns
 * to scene 0 with time running again. The last test checks that the control hints and the controls
 * overlay follow whichever input device was used most recently.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PauseMenuTests
{
    /// <summary>
    /// The subtitle is looked up on each access, so it always comes from the current game canvas.
    /// </summary>
    static GameObject Subtitle { get { return Ch1.UI("GameCanvas/Subtitle"); } }

    // A new game, walked into the first dialogue.
    static void IntoDialogue()
    {
        Play.Fresh();
        Play.NewGame();
        // The 10-second cap keeps a walk that never reaches the dialogue from running forever; the
        // bool result is not checked here.
        Lab.HoldUntil(KeyCode.RightArrow, () => DialogueManager.instance.isDialogueActive, 10);
        Play.For(0.5f);
    }

    [Fact]
    public void PauseStopsTimeAndHidesTheDialogueThenBacksOutOneLevelAPress()
    {
        IntoDialogue();
        Play.Tap(KeyCode.Escape);
        Assert.Equal(0, Time.timeScale);
        Assert.True(GameSceneManager.instance.isGamePaused);
        Assert.Equal("Resume", Ch1.Selected.name);
        Assert.False(Subtitle.activeSelf);
        Assert.Contains("PostEvent PauseAll on GameSceneManager", AkSoundEngine.log);
        Vector3 at = Ch1.Player.transform.position;
        // For four paused seconds the player does not move and the subtitle still shows the first
        // line, so neither movement nor dialogue advances while paused.
        Play.For(4);
        Assert.Equal(at, Ch1.Player.transform.position);
        Assert.Equal("Where am I?", Subtitle.GetComponent<SubtitleHelper>().text.text);

        Play.Click("Options");
        Assert.Equal("Vsync", Ch1.Selected.name);
        // From Options, Escape closes only that overlay and leaves the in-game menu beneath it.
        Play.Tap(KeyCode.Escape);
        Assert.False(Ch1.UI("GameCanvas/OptionsOverlay").activeSelf);
        Play.Click("Controls");
        Play.Tap(KeyCode.Escape);
        Assert.False(Ch1.UI("GameCanvas/ControlsOverlay").activeSelf);
        Assert.True(Ch1.UI("GameCanvas/InGameMenu").activeSelf);
        Assert.Equal("Resume", Ch1.Selected.name);

        // The third Escape resumes play: timeScale returns to 1, the subtitle reappears and
        // nothing stays selected. Three seconds later the dialogue has moved on to its next line.
        Play.Tap(KeyCode.Escape);
        Assert.Equal(1, Time.timeScale);
        Assert.False(Ch1.UI("GameCanvas/InGameMenu").activeSelf);
        Assert.True(Subtitle.activeSelf);
        Assert.Null(Ch1.Selected);
        Play.For(3);
        Assert.Equal("The forest is so quiet.", Subtitle.GetComponent<SubtitleHelper>().text.text);
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void LosingFocusPausesAndReturnToMenuRestartsTime()
    {
        IntoDialogue();
        // Focus loss pauses the game without any key press; after the following Escape, the
        // in-game menu must be showing.
        EngineLoop.SetFocus(false);
        Play.For(0.1f);
        Assert.True(GameSceneManager.instance.isGamePaused);
        Play.Tap(KeyCode.Escape);
        Assert.True(Ch1.UI("GameCanvas/InGameMenu").activeSelf);
        EngineLoop.SetFocus(true);
        Play.Click("Main Menu");
        Play.For(0.1f);
        // Returning to scene 0 must also put timeScale back to 1 after the pause set it to 0.
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(1, Time.timeScale);
        Assert.True(Play.Until(Ch1.MenuShown, 5));
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void HintsFollowTheInputDevice()
    {
        Play.Fresh();
        Play.NewGame();
        Animator hint = GameObject.Find("JumpHint").GetComponent<Animator>();
        // BarricadeHint is built under the controls overlay, so its helper decides whether it
        // shows alongside the device-specific controls.
        EngineLoop.Build(() => Scenes.Obj("BarricadeHint", Ch1.UI("GameCanvas/ControlsOverlay").transform).AddComponent<BarricadeControlHelper>());
        // A 0.2-second stick push switches the hints to the controller. The axis is then zeroed so
        // that only the keys drive the input that follows.
        Input.SetJoystickAxis("X axis", 1);
        Play.For(0.2f);
        Input.SetJoystickAxis("X axis", 0);
        Assert.True(hint.GetBool("Controller"));
        Play.Tap(KeyCode.Escape);
        Play.Click("Controls");
        Assert.True(Ch1.UI("GameCanvas/ControlsOverlay/ControllerControls").activeSelf);
        Assert.False(Ch1.UI("GameCanvas/ControlsOverlay/KeyboardControls").activeSelf);
        // BarricadeHint shows here because barricadeActive is still set; once it is cleared
        // further down, the hint stays hidden.
        Assert.True(Ch1.UI("GameCanvas/ControlsOverlay/BarricadeHint").activeSelf);
        Play.Tap(KeyCode.Escape);
        Play.Tap(KeyCode.Escape);

        // A single arrow-key tap is enough to switch the hints back to the keyboard.
        Play.Tap(KeyCode.RightArrow);
        Assert.False(hint.GetBool("Controller"));
        // The stick's vertical shows the controller's hints; W, a key, does not.
        Input.SetJoystickAxis("Y axis", 1);
        Play.For(0.1f);
        Input.SetJoystickAxis("Y axis", 0);
        Assert.True(hint.GetBool("Controller"));
        Play.Tap(KeyCode.UpArrow);
        Play.Tap(KeyCode.W);
        Assert.False(hint.GetBool("Controller"));
        // Clearing barricadeActive is what hides BarricadeHint in the controls overlay opened
        // next.
        GameSceneManager.instance.barricadeActive = false;
        Play.Tap(KeyCode.Escape);
        Play.Click("Controls");
        Assert.True(Ch1.UI("GameCanvas/ControlsOverlay/KeyboardControls").activeSelf);
        Assert.False(Ch1.UI("GameCanvas/ControlsOverlay/ControllerControls").activeSelf);
        Assert.False(Ch1.UI("GameCanvas/ControlsOverlay/BarricadeHint").activeSelf);
        Assert.Empty(EngineLoop.errors);
    }
}
