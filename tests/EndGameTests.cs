/*
 * Checks end-of-game pieces in isolation. The theory gives the body's animator a one-second
 * cutscene state holding the matching exit behaviour, starts it through the PlayerControllerv1
 * method for that trigger, and checks the body is frozen in place and then released at set
 * coordinates. The fact builds the lights and particle helpers, starts all three sequences
 * together and samples their values at points in time.
 */
using UnityEngine;
using Xunit;

public class EndGameTests
{
    // Each cutscene freezes the body where it starts; leaving its animator state hands the body
    // back, set where the cutscene ends.
    [Theory]
    [InlineData("chapter3CutsceneStart", -518.75f, 0.56f, -516.8f, -317.12f)]
    [InlineData("endGameFall", 597.75f, 57.56f, 598.62f, 55.9422f)]
    [InlineData("endGameStart", 608.685f, 58.82f, 608.685f, 58.82f)]
    public void CutsceneStateExitHandsTheBodyBack(string trigger, float x, float y, float endX, float endY)
    {
        // The stage top sits 1.12 below y so the body can stand at the cutscene's start height.
        PlayerControllerv1 p = Lab.NewGame(() => Lab.Solid("Stage", x, y - 1.12f, 4, 1));
        Animator anim = p.GetComponentInChildren<Animator>();
        // Picks the exit behaviour for the trigger; any name other than the two chapter 4 ones
        // gets the chapter 3 behaviour.
        StateMachineBehaviour end = trigger == "endGameFall" ? ScriptableObject.CreateInstance<Chapter4FallEndBehaviour>()
            : trigger == "endGameStart" ? ScriptableObject.CreateInstance<Chapter4ClimbEndBehaviour>()
            : (StateMachineBehaviour)ScriptableObject.CreateInstance<Chapter3CutsceneEndBehaviour>();
        anim.AddState("Cutscene", 1f, end);
        anim.AddTransition("Any State", "Cutscene", trigger);
        // The state runs for 1 s and leaves for Idle at its end, which runs the behaviour's state
        // exit.
        anim.AddTransition("Cutscene", "Idle", atEnd: true);
        p.transform.position = new Vector3(x, y, 0);
        Play.For(0.2f);

        if (trigger == "endGameFall") p.Chapter4FallStart();
        else if (trigger == "endGameStart") p.Chapter4ClimbStart();
        else p.Chapter3CutsceneStart();
        // Right is held through the cutscene so a body that stays put shows input is frozen.
        Input.PressKey(KeyCode.RightArrow);
        Play.For(0.5f);
        Assert.True(anim.GetCurrentAnimatorStateInfo(0).IsName("Cutscene"));
        Assert.True(p.IsInputFreeze());
        Assert.Equal(x, p.transform.position.x, 2);
        Assert.True(Play.Until(() => !p.IsInputFreeze(), 1));
        // For endGameStart the end point equals the start, so the body is handed back where it
        // stood.
        Assert.Equal(new Vector2(endX, endY), (Vector2)p.transform.position);
        Input.ReleaseKey(KeyCode.RightArrow);
        Assert.Empty(EngineLoop.errors);
    }

    static Light Lamp(string name)
    {
        return Scenes.Obj(name).AddComponent<Light>();
    }

    /// <summary>
    /// Compares only r, g and b, each to 2 decimals; alpha is ignored.
    /// </summary>
    static void Near(Color expected, Light light)
    {
        Assert.Equal(expected.r, light.color.r, 2);
        Assert.Equal(expected.g, light.color.g, 2);
        Assert.Equal(expected.b, light.color.b, 2);
    }

    // At the end the lights warm over 5 s, the rain thins out over 5 s and the spell rises in 1 s.
    [Fact]
    public void LightsWarmRainStopsAndTheSpellRises()
    {
        Play.Fresh();
        EndGameLightsHandler lights = null;
        EndGameParticleHelper rain = null, spell = null;
        EngineLoop.Build(() =>
        {
            Scenes.Obj("TimeManager").AddComponent<TimeManager>();
            lights = Scenes.Obj("Lights").AddComponent<EndGameLightsHandler>();
            lights.top = Lamp("Top");
            lights.leftSpot = Lamp("LeftSpot");
            lights.rightSpot = Lamp("RightSpot");
            lights.leftPoint = Lamp("LeftPoint");
            lights.rightPoint = Lamp("RightPoint");
            rain = Scenes.Obj("Rain").AddComponent<EndGameParticleHelper>();
            rain.gameObject.AddComponent<ParticleSystem>();
            spell = Scenes.Obj("Spell").AddComponent<EndGameParticleHelper>();
            spell.gameObject.AddComponent<ParticleSystem>();
        });
        Play.For(0.1f);
        ParticleSystem drops = rain.GetComponent<ParticleSystem>(), magic = spell.GetComponent<ParticleSystem>();
        lights.StartLightChangingSequence();
        rain.StopRain();
        spell.CastSpell();
        Play.For(0.5f);
        // Half a second into the spell its y velocity multiplier is between 7 and 8; by 1.1 s its
        // emission is off.
        Assert.InRange(magic.velocityOverLifetime.yMultiplier, 7, 8);
        Play.For(0.6f);
        Assert.False(magic.emission.enabled);
        Assert.True(drops.emission.enabled);
        // At 1.1 s the rain still emits 1500 to 1600 particles per second and stops by 5.1 s, when
        // the lights have reached their warm colours.
        Assert.InRange(drops.emission.rateOverTime, 1500, 1600);
        Assert.NotEqual(Color.white, lights.top.color);
        Play.For(4);
        Assert.False(drops.emission.enabled);
        Near(new Color(1f, 178f / 255f, 128f / 255f), lights.top);
        Near(new Color(1f, 184f / 255f, 120f / 255f), lights.rightSpot);
        Near(new Color(219f / 255f, 160f / 255f, 160f / 255f), lights.leftPoint);
        Assert.Empty(EngineLoop.errors);
    }
}
