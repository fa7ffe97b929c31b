/*
 * Checks dialogue through the running game: voice lines are counted in AkSoundEngine.log, subtitle
 * text and visibility are read from the SubtitleHelper on the game canvas, and dialogue state from
 * DialogueManager.instance. Most tests start from Play.Fresh and Play.NewGame and reach the first
 * dialogue by walking right until its voice event appears in the log.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class DialogueTests
{
    /// <summary>
    /// Looked up on each use so it resolves in whatever scene is loaded at that moment.
    /// </summary>
    static SubtitleHelper Subtitle { get { return Ch1.UI("GameCanvas/Subtitle").GetComponent<SubtitleHelper>(); } }

    /// <summary>
    /// Exact string match, so a count of 1 means that event was posted exactly once.
    /// </summary>
    static int Posted(string line) { return AkSoundEngine.log.Count(l => l == line); }

    // Walks right from the start until the first dialogue's trigger has fired.
    static void IntoFirstDialogue()
    {
        // Times out after 10 s of walking if the voice event never appears.
        Lab.HoldUntil(KeyCode.RightArrow, () => Posted("PostEvent Play_c1d0 on Player") > 0, 10);
    }

    [Fact]
    public void ATriggerPlaysTheVoiceAndShowsTimedVerses()
    {
        Play.Fresh();
        Play.NewGame();
        IntoFirstDialogue();
        Assert.Equal(1, Posted("PostEvent Play_c1d0 on Player"));
        Assert.True(Subtitle.panel.activeInHierarchy);
        Assert.Equal("Where am I?", Subtitle.text.text);
        Assert.Equal(Color.white, Subtitle.text.color);
        // The first verse holds for between 2.9 and 3.1 s; 3 s after the second one the subtitle
        // object is off and the dialogue has ended.
        Play.For(2.9f);
        Assert.Equal("Where am I?", Subtitle.text.text);
        Play.For(0.2f);
        Assert.Equal("The forest is so quiet.", Subtitle.text.text);
        Play.For(3);
        Assert.False(Subtitle.gameObject.activeSelf);
        Assert.False(DialogueManager.instance.isDialogueActive);
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void VerseTimesReadTheSameOnASystemWithADecimalComma()
    {
        // The file named Dialogues9 is picked up by setting the manager's fileName during NewGame;
        // its first verse lasts 0.5 s.
        File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "XML", "en", "Dialogues9-en.xml"),
            "<Dialogues><Dialogue><Verse><Text>Quick</Text><Time>0.5</Time></Verse><Verse><Text>Then</Text><Time>1</Time></Verse></Dialogue></Dialogues>");
        CultureInfo system = CultureInfo.CurrentCulture;
        // de-DE writes decimals with a comma, so "0.5" must still be read as half a second: by 0.7
        // s the second verse has to be showing.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Lab.NewGame(() => GameObject.Find("DialogueManager").GetComponent<DialogueManager>().fileName = "Dialogues9");
            DialogueManager.instance.ShowDialogue(0);
            Play.For(0.7f);
            Assert.Equal("Then", Subtitle.text.text);
        }
        finally
        {
            // Restored in finally so later tests run under the culture they started with.
            CultureInfo.CurrentCulture = system;
        }
    }

    [Fact]
    public void WithSubtitlesOffOnlyTheVoicePlays()
    {
        Play.Fresh();
        SceneManager.LoadScene(0);
        Play.Until(() => GameObject.Find("Options") != null);
        Play.Click("Options");
        // Subtitles are switched off from the main menu's options before the game starts.
        GameObject.Find("Subtitles").GetComponent<Dropdown>().value = 0;
        Play.Click("Apply");
        Play.NewGame();
        IntoFirstDialogue();
        Play.For(0.5f);
        Assert.Equal(1, Posted("PostEvent Play_c1d0 on Player"));
        // The voice still posts once, but neither the panel nor an active dialogue follows.
        Assert.False(Subtitle.panel.activeInHierarchy);
        Assert.False(DialogueManager.instance.isDialogueActive);
    }

    [Fact]
    public void DeathHidesTheSubtitleAndEndsTheDialogue()
    {
        Play.Fresh();
        Play.NewGame();
        IntoFirstDialogue();
        // Setting the flag directly kills the player without any death animation.
        GameSceneManager.instance.isPlayerDead = true;
        Play.For(0.1f);
        Assert.False(Subtitle.gameObject.activeSelf);
        Play.For(3);
        Assert.False(Subtitle.gameObject.activeSelf);
        // The text stays on the first verse, so the dialogue does not advance after the death.
        Assert.Equal("Where am I?", Subtitle.text.text);
    }

    [Fact]
    public void ABarricadeInItsZoneShowsTheDialogueOnceAfterTheDelay()
    {
        Play.Fresh();
        Play.NewGame();
        EngineLoop.Build(() =>
        {
            GameObject zone = Scenes.Box("BarricadeZone", null, 2, 1, 2, 2, "Default", true).gameObject;
            zone.AddComponent<Rigidbody>().isKinematic = true;
            BaricadeDialogueTrigger trigger = zone.AddComponent<BaricadeDialogueTrigger>();
            trigger.dialogueID = 1;
            trigger.delay = 0.5f;
        });
        // Each Q tap posts a BarricadeForm event, two in all; only the first, inside the zone,
        // brings the dialogue.
        Play.Tap(KeyCode.Q);
        Play.For(0.3f);
        // Nothing at 0.3 s and the line shown by 0.7 s, bracketing the 0.5 s delay.
        Assert.Equal(0, Posted("PostEvent Play_c1d1 on Player"));
        Play.For(0.4f);
        Assert.Equal("Something is moving in the dark.", Subtitle.text.text);
        Play.For(1);
        Play.Tap(KeyCode.E);
        Play.For(1.5f);
        Play.Tap(KeyCode.Q);
        Play.For(1);
        Assert.Equal(2, AkSoundEngine.log.Count(l => l.StartsWith("PostEvent BarricadeForm")));
        Assert.Equal(1, Posted("PostEvent Play_c1d1 on Player"));
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void ADisabledLeverShowsItsDialogueOnce()
    {
        Play.Fresh();
        Play.NewGame();
        Ch1.RunTo(24.5f);
        // Waiting until the run's own dialogue is over keeps it from occupying the subtitle.
        Play.Until(() => !DialogueManager.instance.isDialogueActive);
        SFLever lever = GameObject.Find("Lever").GetComponent<SFLever>();
        lever.SFDisable();
        Input.PressKey(KeyCode.LeftControl);
        Play.For(0.3f);
        Play.Tap(KeyCode.RightArrow);
        Assert.Equal("It won't move.", Subtitle.text.text);
        // Two tries give one voice event, and the disabled lever keeps currentState at 1.
        Play.Tap(KeyCode.RightArrow);
        Input.ReleaseKey(KeyCode.LeftControl);
        Assert.Equal(1, Posted("PostEvent Play_c1d2 on Player"));
        Assert.Equal(1, lever.currentState);
        Assert.Empty(EngineLoop.errors);
    }
}
