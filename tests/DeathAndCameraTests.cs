/*
 * Plays the game in simulated time through the Lab, Play and Input helpers and checks death,
 * restart and camera behaviour. Each test starts a new game, moves or acts the player, advances
 * time, then asserts on GameSceneManager flags, the loading panel's alpha, the camera position and
 * counted scene loads and death events. Count hooks both counters through EventManager.instance,
 * so it must run after Lab.NewGame and before the action being measured. Several tests finish by
 * requiring EngineLoop.errors to be empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class DeathAndCameraTests
{
    /// <summary>
    /// Shared by every test in the class; Count zeroes them, and the handlers it adds keep
    /// incrementing them for each scene load and death-state start.
    /// </summary>
    static int reloads, deaths;

    /// <summary>
    /// Zeroing before subscribing means only loads and deaths after this call are counted.
    /// </summary>
    static void Count()
    {
        reloads = deaths = 0;
        SceneManager.sceneLoaded += (s, m) => reloads++;
        EventManager.instance.OnDieStateStart += e => deaths++;
    }

    /// <summary>
    /// Alpha of the loading panel's Image: 0 while the screen is clear, above 0.9 once it has faded
    /// out for a reload.
    /// </summary>
    static float Panel { get { return StaticSceneManager.instance.loadingPanel.GetComponent<Image>().color.a; } }

    /// <summary>
    /// Timeline traced by the asserts: death within 1 s of walking right from 2.5 units short of
    /// the spikes, about 1.9 s frozen in place with the panel still clear, the panel opaque within
    /// 0.7 s more, and only then one reload, after which the panel clears within 0.6 s.
    /// </summary>
    [Fact]
    public void SpikesKillAndTheChapterRestartsBehindAFade()
    {
        PlayerControllerv1 p = Lab.NewGame();
        Count();
        Lab.Put(Lab.X("Spikes") - 2.5f);
        Input.PressKey(KeyCode.RightArrow);
        Assert.True(Play.Until(() => GameSceneManager.instance.isPlayerDead, 1));
        // The short wait lets the animator reach the Death state after isPlayerDead turns true.
        Play.For(0.1f);
        Assert.Equal("Death", Lab.AnimState(p));
        Assert.True(p.IsInputFreeze());
        float x = p.transform.position.x;
        // Right arrow is still held here, so an unchanged x shows input is ignored during the
        // death.
        Play.For(1.8f);
        Assert.Equal(x, p.transform.position.x);
        Assert.Equal(0, Panel);
        Assert.True(Play.Until(() => Panel > 0.9f, 0.7f));
        // No reload yet: the scene is only reloaded once the panel hides it.
        Assert.Equal(0, reloads);
        Input.ReleaseKey(KeyCode.RightArrow);

        Assert.True(Play.Until(() => reloads == 1, 1));
        Play.For(0.6f);
        Assert.Equal(0, Panel);
        Assert.False(GameSceneManager.instance.isPlayerDead);
        // Lab.Body is read again rather than p, because after a reload the body is a new object; x
        // must match the checkpoint to 2 decimals.
        Assert.Equal(GameSceneManager.instance.GetCurrentCheckpoint().x, Lab.Body.transform.position.x, 2);
        Assert.False(Lab.Body.IsInputFreeze());
        Assert.Equal(1, deaths);
        Assert.Empty(EngineLoop.errors);
    }

    // The form dying takes it back into the body, which stays still; the death counts once.
    [Fact]
    public void DyingAsTheFormEndsItAndRestartsOnce()
    {
        PlayerControllerv1 body = Lab.NewGame(), form = Lab.Form;
        Count();
        Lab.Put(Lab.X("Spikes") - 2.5f);
        // Holding F for 0.1 s switches control to the form, so the form is what walks onto the
        // spikes.
        Lab.Hold(KeyCode.F, 0.1f);
        Input.PressKey(KeyCode.RightArrow);
        Assert.True(Play.Until(() => !form.gameObject.activeSelf, 1));
        Assert.True(GameSceneManager.instance.isPlayerDead);
        Assert.Same(body, GameSceneManager.instance.GetActivePlayerController());
        // After 2 s the body, now the active controller again, is still frozen even with right
        // held.
        Play.For(2);
        Assert.True(body.IsInputFreeze());
        Input.ReleaseKey(KeyCode.RightArrow);
        Play.For(1);
        // Over three seconds after the form's death, only one reload and one death event have been
        // counted.
        Assert.Equal(1, reloads);
        Assert.Equal(1, deaths);
    }

    // A killing boulder kills as soon as it rolls into the body; a small one falling on the head
    // only above its kill speed of 5.
    [Theory]
    [InlineData(true, 0, true)]
    [InlineData(false, 0.5f, false)]
    [InlineData(false, 2.5f, true)]
    public void BouldersKillAboveTheirSpeed(bool killing, float drop, bool dies)
    {
        PlayerControllerv1 p = Lab.NewGame();
        Vector3 at = p.transform.position;
        float top = p.GetComponent<Collider>().bounds.max.y + 0.5f;
        Rigidbody rb = null;
        EngineLoop.Build(() =>
        {
            // Drop 0 places the boulder 3 units right of the player at 0.5; a positive drop places
            // it over the player, drop units above the point 0.5 over the collider's top.
            GameObject b = Scenes.Box("Boulder", null, drop > 0 ? at.x : at.x + 3, drop > 0 ? top + drop : 0.5f, 0.8f, 1, LayerHelper.DynamicEnvironment).gameObject;
            rb = b.AddComponent<Rigidbody>();
            if (killing) b.AddComponent<KillingBoulder>();
            else b.AddComponent<SmallBoulder>();
        });
        Play.For(0.1f);
        // After settling for 0.1 s the ground case is pushed left at 3 units/s into the player.
        if (drop == 0) rb.velocity = new Vector3(-3, 0, 0);
        Play.For(1);
        Assert.Equal(dies, GameSceneManager.instance.isPlayerDead);
    }

    // The restart key works standing, not in the air.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void RestartKeyOnlyOnTheGround(bool inAir)
    {
        // In the air case Space is held through the Backspace press, so the restart is attempted
        // while airborne.
        PlayerControllerv1 p = Lab.NewGame();
        Count();
        if (inAir) Input.PressKey(KeyCode.Space);
        Play.For(0.1f);
        Lab.Hold(KeyCode.Backspace, 0.1f);
        Input.ReleaseKey(KeyCode.Space);
        // The animator's restart flag is set only on the ground, and 2.5 s later that gives one
        // reload standing and none in the air.
        Assert.Equal(!inAir, p.GetComponentInChildren<Animator>().GetBool("restart"));
        Play.For(2.5f);
        Assert.Equal(inAir ? 0 : 1, reloads);
    }

    [Fact]
    public void CameraFollowsTheActivePlayerAndFadesInAfterARestart()
    {
        PlayerControllerv1 p = Lab.NewGame();
        CameraManager cam = CameraManager.instance;
        // A head bone one unit above the body makes the expected camera y differ from the body's
        // own, so the check shows the bone is what is followed.
        p.cameraFollowBone = Scenes.Obj("Head", p.transform).transform;
        p.cameraFollowBone.localPosition = Vector3.up;
        Lab.Hold(KeyCode.RightArrow, 0.3f);
        Vector3 at = p.cameraFollowBone.position;
        // Expected camera: the bone's x, its y plus playerOffsetY, and z fixed at playerZ.
        Assert.Equal(new Vector3(at.x, at.y + cam.playerOffsetY, cam.playerZ), Camera.main.transform.position);
        Lab.Hold(KeyCode.F, 0.1f);
        Lab.Hold(KeyCode.LeftArrow, 0.3f);
        Assert.Equal(Lab.Form.transform.position.x, Camera.main.transform.position.x);
        // Comparing with the earlier body x proves the camera moved with the form rather than
        // staying on the body.
        Assert.NotEqual(at.x, Camera.main.transform.position.x);
        Lab.Hold(KeyCode.F, 0.1f);
        Play.For(1);

        Lab.Hold(KeyCode.Backspace, 0.1f);
        Assert.True(Play.Until(() => Panel > 0.9f, 2));
        // The restart is done when Lab.Body is a new object; one 60 fps frame later the iTween
        // camera fade must still be above 0.8, and it must be under 0.01 a second after that.
        Assert.True(Play.Until(() => Lab.Body != p, 1));
        Play.For(1f / 60);
        Assert.True(iTween.cameraFadeAlpha > 0.8f);
        Play.For(1);
        Assert.True(iTween.cameraFadeAlpha < 0.01f);
        Assert.Equal(0, Panel);
        Assert.Equal(Lab.Body.transform.position.x, Camera.main.transform.position.x);
        Assert.Empty(EngineLoop.errors);
    }

    // A camera spline and offset in use at the checkpoint are in use again after a restart.
    [Fact]
    public void CheckpointKeepsTheCameraSplineAndOffset()
    {
        PlayerControllerv1 p = Lab.NewGame(() =>
        {
            CameraSpline s = Scenes.Obj("CameraSpline").AddComponent<CameraSpline>();
            s.id = 4;
            s.points = new List<ControlPoint> { new ControlPoint(new Vector3(0, 6, -15), ControlPointMode.Free), new ControlPoint(new Vector3(30, 9, -15), ControlPointMode.Free) };
        });
        CameraSpline spline = Object.FindObjectOfType<CameraSpline>();
        // Arguments as read back after the restart: offset y 3, z -20, follow spline on, and this
        // spline, whose id is 4.
        CameraManager.instance.LoadPlayerData(3, -20, true, spline);
        Lab.Put(Lab.X("Checkpoint") - 2);
        Lab.HoldUntil(KeyCode.RightArrow, () => p.transform.position.x > Lab.X("Checkpoint") + 0.5f);
        Play.For(0.5f);
        // Past the checkpoint the camera sits exactly on the spline point at the player's x.
        Assert.Equal(spline.GetPoint(p.transform.position.x), Camera.main.transform.position);
        // Switching to other settings after the checkpoint shows the restart restores the saved
        // ones, not those in use at death.
        CameraManager.instance.LoadPlayerData(5, -17, false, null);

        Lab.Hold(KeyCode.Backspace, 0.1f);
        Assert.True(Play.Until(() => Lab.Body != p, 5));
        Play.For(0.2f);
        CameraManager cam = CameraManager.instance;
        Assert.True(cam.GetPlayerFollowSpline());
        Assert.Equal(4, cam.GetPlayerSplineId());
        Assert.Equal(3, cam.GetPlayerOffsetY());
        Assert.Equal(-20, cam.GetPlayerZ());
        Assert.Equal(cam.playerSpline.GetPoint(Lab.Body.transform.position.x), Camera.main.transform.position);
        Assert.Empty(EngineLoop.errors);
    }

    // Chapter 2's panel: fading in clears it and hides it after a second; fading out darkens it.
    [Fact]
    public void Chapter2PanelFades()
    {
        Lab.NewGame();
        Chapter2Panel panel = null;
        EngineLoop.Build(() => panel = Scenes.Panel("Chapter2Panel", null).AddComponent<Chapter2Panel>());
        Image image = panel.GetComponent<Image>();
        Play.For(0.1f);
        panel.StartFadeIn();
        Play.For(0.5f);
        // Fading in lowers the alpha: 0.5 s in it lies between 0.1 and 0.5, and by 1.1 s the
        // object has deactivated itself.
        Assert.InRange(image.color.a, 0.1f, 0.5f);
        Play.For(0.6f);
        Assert.False(panel.gameObject.activeSelf);
        // Reactivated so the fade out starts from the alpha left by the fade in.
        panel.gameObject.SetActive(true);
        float a = image.color.a;
        panel.StartFadeOut();
        Play.For(3.1f);
        // Within 3.1 s the alpha must rise by at least a whole unit from that starting value.
        Assert.True(image.color.a >= a + 1);
    }
}
