/*
 * Exercises the options overlay through the Play helpers. Each test opens it, sets its dropdowns,
 * and then checks QualitySettings, the dropdown labels, the subtitle text or a spider's
 * visibility. The tests either apply the choices or back out of them. The constructor and Dispose
 * restore the same two quality values, so every test begins and ends on them.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class OptionsTests : IDisposable
{
    /// <summary>
    /// Calling Dispose here resets the quality settings before the test as well as after it,
    /// whatever a test run before it left behind.
    /// </summary>
    public OptionsTests() { Dispose(); }

    // The quality settings outlive a fresh engine: each test starts and ends on the defaults.
    public void Dispose()
    {
        QualitySettings.vSyncCount = 1;
        QualitySettings.masterTextureLimit = 0;
    }

    static Dropdown Drop(string name) { return GameObject.Find(name).GetComponent<Dropdown>(); }

    [Fact]
    public void OptionsSetVsyncTextureAndTheSubtitleLanguage()
    {
        Play.Fresh();
        SceneManager.LoadScene(0);
        Play.Until(Ch1.MenuShown);
        Play.Click("Options");
        Play.For(0.1f);
        Assert.Equal("Vsync", Ch1.Selected.name);
        Assert.Equal(1, Drop("Vsync").value);
        Assert.Equal(new[] { "Off", "On" }, Drop("Vsync").options.Select(o => o.text));
        // Setting a dropdown's value takes effect at once, before Apply: vsync 0 gives vSyncCount
        // 0 and texture 2 gives masterTextureLimit 2.
        Drop("Vsync").value = 0;
        Drop("Texture Quality").value = 2;
        Drop("Subtitle Language").value = 2;
        Assert.Equal(0, QualitySettings.vSyncCount);
        Assert.Equal(2, QualitySettings.masterTextureLimit);
        // After subtitle language 2 is chosen, the texture labels are rebuilt in German and the
        // dropdown keeps its value 2.
        Assert.Equal(new[] { "Hoch", "Mittel", "Niedrig" }, Drop("Texture Quality").options.Select(o => o.text));
        Assert.Equal(2, Drop("Texture Quality").value);
        Drop("Texture Quality").value = 0;
        Assert.Equal(0, QualitySettings.masterTextureLimit);
        // Choices made before Apply must survive the later Back; the revert test checks the
        // opposite case.
        Play.Click("Apply");
        Play.Click("Options");
        Play.Click("Back");

        Ch1.Start("New Game");
        Input.PressKey(KeyCode.RightArrow);
        Play.Until(() => DialogueManager.instance.isDialogueActive);
        // The first dialogue line shows in the language chosen in the options, not in English.
        Assert.Equal("Wo bin ich?", Ch1.UI("GameCanvas/Subtitle").GetComponent<SubtitleHelper>().text.text);
        Assert.Equal(0, QualitySettings.vSyncCount);
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void BackingOutOfTheOptionsRevertsEveryChange()
    {
        Play.Fresh();
        Play.NewGame();
        Play.Tap(KeyCode.Escape);
        Play.Click("Options");
        Play.For(0.1f);
        Drop("Vsync").value = 0;
        Drop("Texture Quality").value = 1;
        Drop("Subtitle Language").value = 3;
        Play.Tap(KeyCode.Escape);
        Assert.Equal(1, QualitySettings.vSyncCount);
        Assert.Equal(0, QualitySettings.masterTextureLimit);
        Assert.Equal("Off", LanguageManager.instance.GetLocalizedText("options.vsync0"));
        Play.Click("Options");
        Assert.Equal(0, Drop("Subtitle Language").value);
        Assert.Equal(1, Drop("Vsync").value);
        Drop("Vsync").value = 0;
        Play.Click("Apply");
        Play.Click("Options");
        Play.Tap(KeyCode.Escape);
        Assert.Equal(0, QualitySettings.vSyncCount);
        Assert.Empty(EngineLoop.errors);
    }

    [Theory]
    [InlineData(0, true)]
    [InlineData(1, false)]
    public void SpidersShowOnlyWhenNotTurnedOff(int arachno, bool shown)
    {
        Play.Fresh();
        SceneManager.LoadScene(0);
        Play.Until(() => GameObject.Find("Options") != null);
        Play.Click("Options");
        // The InlineData pairs give the rule: dropdown value 0 leaves the spider shown and value 1
        // hides it.
        GameObject.Find("Spiders").GetComponent<Dropdown>().value = arachno;
        GameObject spider = null;
        // The spider and its SpiderHelper are added only after the dropdown is set, so the helper
        // reads the choice already made.
        EngineLoop.Build(() => spider = Scenes.Obj("Spider"));
        spider.AddComponent<SpiderHelper>();
        Play.For(0.1f);
        Assert.Equal(shown, spider.activeSelf);
    }
}
