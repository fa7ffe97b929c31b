/*
 * Tests of the magical form: pressing F on the ground hands control to Lab.Form while the body
 * stays frozen in place. Control returns to the body on a second F press, past the scene's maximum
 * distance, or when the form's energy runs out. Each test starts with Lab.NewGame and drives input
 * with Lab.Hold, Lab.HoldUntil or direct key presses. It then checks the active controller, the
 * input freeze, the animator's magicForced flag and posted sound events.
 */
using UnityEngine;
using Xunit;

public class MagicalFormTests
{
    [Fact]
    public void SendsTheFormOutAndTakesItBack()
    {
        PlayerControllerv1 body = Lab.NewGame(), form = Lab.Form;
        Vector3 at = body.transform.position;
        Lab.Hold(KeyCode.F, 0.1f);
        Assert.True(form.gameObject.activeSelf);
        Assert.Same(form, GameSceneManager.instance.GetActivePlayerController());
        Assert.True(body.IsInputFreeze());
        Assert.True(Lab.Posted("MagicFormEnter"));

        Lab.Hold(KeyCode.RightArrow, 0.4f);
        Assert.True(form.transform.position.x > at.x + 2);
        // The body stays exactly where the form left it.
        Assert.Equal(at, body.transform.position);
        Play.For(0.3f);

        Lab.Hold(KeyCode.F, 0.1f);
        Assert.False(form.gameObject.activeSelf);
        Assert.Same(body, GameSceneManager.instance.GetActivePlayerController());
        Assert.False(body.IsInputFreeze());
        // A manual return leaves magicForced false; a forced return sets it true.
        Assert.False(body.GetComponentInChildren<Animator>().GetBool("magicForced"));
        Assert.True(Lab.Posted("MagicFormExit"));
        Lab.Hold(KeyCode.RightArrow, 0.2f);
        Assert.True(body.transform.position.x > at.x + 1);

        // Only from the ground.
        Play.For(0.5f);
        // F pressed mid-jump must not bring out the form.
        Input.PressKey(KeyCode.Space);
        Play.Until(body.IsJumping, 0.3f);
        Lab.Hold(KeyCode.F, 0.1f);
        Input.ReleaseKey(KeyCode.Space);
        Assert.False(form.gameObject.activeSelf);
        Assert.Empty(EngineLoop.errors);
    }

    // The form goes back by force past the scene's maximum distance, or when its energy runs out.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void FormIsForcedBackPastMaxDistanceOrOutOfEnergy(bool run)
    {
        PlayerControllerv1 body = Lab.NewGame(), form = Lab.Form;
        MagicForm magic = body.GetComponent<MagicForm>();
        Lab.Hold(KeyCode.F, 0.1f);
        float start = Time.time;
        if (run) Input.PressKey(KeyCode.RightArrow);
        // Running hits the distance limit in under 2 s, with _distance at most 0.5 past the
        // maximum. Standing still lasts maxEnergy seconds, compared at zero decimal places.
        Assert.True(Play.Until(() => !form.gameObject.activeSelf, 12));
        Input.ReleaseKey(KeyCode.RightArrow);
        float max = GameSceneManager.instance.magicalFormMaxDistance;
        if (run) Assert.InRange(magic._distance, max, max + 0.5f);
        if (run) Assert.True(Time.time - start < 2);
        else Assert.Equal(magic.maxEnergy, Time.time - start, 0);
        Assert.True(body.GetComponentInChildren<Animator>().GetBool("magicForced"));
        Assert.Same(body, GameSceneManager.instance.GetActivePlayerController());
        Assert.False(body.IsInputFreeze());
    }

    // Bumping a passable wall, PassWall takes the form to its other side; a closed one stays shut.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void FormPassesOnlyPassableWalls(bool passable)
    {
        PlayerControllerv1 body = Lab.NewGame(), form = Lab.Form;
        PassableWall wall = null;
        EngineLoop.Build(() =>
        {
            wall = Lab.Solid("PassableWall", 3, 2, 0.5f, 4).gameObject.AddComponent<PassableWall>();
            // The form ends at x 4, which is the wall's x of 3 plus rightSide's 1.
            wall.leftSide = new Vector3(-1, body.transform.position.y - 2, 0);
            wall.rightSide = new Vector3(1, body.transform.position.y - 2, 0);
            wall.passable = passable;
        });
        Assert.True(Lab.HoldUntil(KeyCode.RightArrow, body.IsOnBump, 1));
        // The body pressing R at the wall stays on the near side.
        Lab.Hold(KeyCode.R, 0.1f);
        Assert.True(body.transform.position.x < 3);

        Lab.Hold(KeyCode.F, 0.1f);
        Assert.True(Lab.HoldUntil(KeyCode.RightArrow, form.IsOnBump, 1));
        Lab.Hold(KeyCode.R, 0.1f);
        Assert.Equal(passable, form.transform.position.x > 3);
        Assert.Equal(passable, Lab.Posted("MagicFormWallPass"));
        if (passable) Assert.Equal(4, form.transform.position.x, 3);
        Assert.Empty(EngineLoop.errors);
    }

    // An achievement only the form can reach, wired as the inspector does: the form's entry runs
    // GetAchievementWithMagicalForm.
    [Fact]
    public void TheFormTakesItsAchievement()
    {
        PlayerControllerv1 body = Lab.NewGame(), form = Lab.Form;
        Achievement prize = null;
        EngineLoop.Build(() =>
        {
            prize = Scenes.Box("Achievement", null, body.transform.position.x + 3, 1, 1, 2, LayerHelper.IgnoreRaycast, true).gameObject.AddComponent<Achievement>();
            prize.chapter = 1;
            prize.id = 4;
            TriggerEventHandler handler = prize.gameObject.AddComponent<TriggerEventHandler>();
            // Only the form triggers the handler, with no delay and disabled after one use.
            handler.gameObjects.Add(form.gameObject);
            handler.delays.Add(0);
            handler.disableAfterUse.Add(true);
            handler.events.Add(Pieces.Listen(prize.GetAchievementWithMagicalForm));
        });
        Lab.Hold(KeyCode.F, 0.1f);
        Lab.Hold(KeyCode.RightArrow, 0.6f);
        Play.For(0.1f);
        // Chapter 1 and id 4 yield ACHIEVEMENT_1_4, and the prize object is deactivated.
        Assert.Equal(new[] { "ACHIEVEMENT_1_4" }, SteamworksManager.instance.achievements);
        Assert.False(prize.gameObject.activeSelf);
        Assert.Empty(EngineLoop.errors);
    }
}
