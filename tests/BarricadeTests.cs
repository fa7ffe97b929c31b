/*
 * Drives a started game with key presses and checks barricade placement, breaking, the limit of
 * three standing barricades, and what a checkpoint restart restores. Each test presses keys, lets
 * play time pass, then asserts on the scene manager's active barricade list, posted sound events,
 * animator flags and input freeze. Several tests end by requiring that the engine recorded no
 * errors during the run.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class BarricadeTests
{
    /// <summary>
    /// Read through the singleton on every access rather than cached, so after the restart in the
    /// last test it reflects the new scene's list.
    /// </summary>
    static List<GameObject> Placed { get { return GameSceneManager.instance.activeBarricadeList; } }

    [Fact]
    public void PlacesABarricadeAheadAndInteractBreaksIt()
    {
        // The game starts with an extra breakable platform: an interactible box named Top under a
        // Planks parent at x -1.5, used later for the barricade set on planks.
        PlayerControllerv1 p = Lab.NewGame(() => Scenes.Box("Top", Scenes.Obj("Planks").AddComponent<BreakableParent>().transform, -1.5f, 0.3f, 2, 0.6f, LayerHelper.Interactible, true).gameObject.AddComponent<BreakablePlatform>());
        // Taken before the press: the barricade should stand 0.4 right of the body's upper check
        // point, compared to three decimals.
        float ahead = p.transform.Find("Model/UpperCheck").position.x + 0.4f;
        Lab.Hold(KeyCode.Q, 0.1f);
        GameObject b = Assert.Single(Placed);
        Assert.Equal("Barricade Big(Clone)", b.name);
        Assert.Equal(ahead, b.transform.position.x, 3);
        Assert.Equal(1, b.transform.position.y, 2);
        Assert.True(Lab.Posted("BarricadeForm2"));
        Assert.True(p.GetComponentInChildren<Animator>().GetBool("barricade"));
        // Placing freezes input while the barricade forms, and 1.5 s of play is enough for the
        // freeze to end.
        Assert.True(p.IsInputFreeze());
        Play.For(1.5f);
        Assert.False(p.IsInputFreeze());

        // Interacting next to the barricade takes it off the list at once. The object itself is
        // destroyed only after its break plays, so b is still alive here and gone 1.2 s later.
        Lab.Hold(KeyCode.E, 0.1f);
        Assert.Empty(Placed);
        Assert.True(Lab.Posted("BarricadeBreak2"));
        Assert.NotNull(b);
        Play.For(1.2f);
        // Unity's overloaded == is true for a destroyed object even though the C# reference is
        // still held.
        Assert.True(b == null);

        // One set on the planks behind breaks them, and itself with them.
        Lab.Hold(KeyCode.LeftArrow, 0.02f);
        Play.For(0.3f);
        Lab.Hold(KeyCode.Q, 0.1f);
        b = Assert.Single(Placed);
        Play.For(1);
        Assert.True(Lab.Posted("Break"));
        Assert.Empty(Placed);
        Assert.True(b == null);
        Assert.Empty(EngineLoop.errors);
    }

    // Placing needs a free spot, and flat ground of one layer close under both edges; the tallest
    // barricade that fits under what is above is chosen.
    [Theory]
    [InlineData("wall", null)]
    [InlineData("edge", null)]
    [InlineData("step", null)]
    [InlineData("roof", "Barricade Small(Clone)")]
    public void PlacedOnlyWhereTheSpotAllows(string spot, string placed)
    {
        PlayerControllerv1 p = Lab.NewGame();
        float x = p.transform.position.x;
        EngineLoop.Build(() =>
        {
            // A wall 1.2 ahead and 4 tall fills the spot itself.
            if (spot == "wall") Lab.Solid("Wall", x + 1.2f, 2, 0.5f, 4);
            // A roof 1.5 ahead at height 2 leaves too little room for the big barricade, so only
            // the small one fits.
            if (spot == "roof") Lab.Solid("Roof", x + 1.5f, 2, 1.5f, 1);
            // Floor spans x 99.2 to 100.8 with its top at 0, and the body is put at 100.4, near
            // its right end.
            if (spot == "edge" || spot == "step") Lab.Solid("Floor", 100, -0.5f, 1.6f, 1);
            // Low spans 100.8 to 103.2 with its top at -1, a metre below Floor's top, so the
            // ground under the two edges differs in height.
            if (spot == "step") Lab.Solid("Low", 102, -1.5f, 2.4f, 1);
        });
        if (spot == "edge" || spot == "step") Lab.Put(100.4f);
        Play.For(0.3f);
        Lab.Hold(KeyCode.Q, 0.1f);
        // SingleOrDefault gives null when nothing was placed, matching the null cases, and throws
        // if more than one stands.
        Assert.Equal(placed, Placed.Select(b => b.name).SingleOrDefault());
        // Only a refused placement sets the animator's interactFail flag.
        Assert.Equal(placed == null, p.GetComponentInChildren<Animator>().GetBool("interactFail"));
    }

    // A fourth barricade breaks the oldest one.
    [Fact]
    public void AtMostThreeStand()
    {
        PlayerControllerv1 p = Lab.NewGame();
        Lab.Put(7);
        GameObject first = null;
        // Each round places one barricade, waits out the freeze, walks left for 0.4 s and taps
        // right, so the next one goes at a new spot facing the same way.
        for (int i = 0; i < 4; i++)
        {
            Lab.Hold(KeyCode.Q, 0.1f);
            // Right after the first press this is the only barricade, kept to check that the
            // fourth press removed it.
            if (i == 0) first = Placed[0];
            Play.For(1.5f);
            Lab.Hold(KeyCode.LeftArrow, 0.4f);
            Play.For(0.3f);
            Lab.Hold(KeyCode.RightArrow, 0.02f);
            Play.For(0.3f);
        }
        Assert.Equal(3, Placed.Count);
        Assert.DoesNotContain(first, Placed);
        Assert.True(first == null);
        // Three Barricade components in the scene show that the oldest was destroyed, not just
        // taken off the list.
        Assert.Equal(3, Object.FindObjectsOfType<Barricade>().Length);
    }

    // The checkpoint keeps the barricades standing when it was reached, not those placed after it.
    [Fact]
    public void RestartBringsBackTheBarricadesOfTheCheckpoint()
    {
        PlayerControllerv1 p = Lab.NewGame();
        // Facing left, the first barricade goes down before the checkpoint.
        Lab.Hold(KeyCode.LeftArrow, 0.02f);
        Play.For(0.3f);
        Lab.Hold(KeyCode.Q, 0.1f);
        Vector3 kept = Placed[0].transform.position;
        Play.For(1.5f);
        Lab.Put(Lab.X("Checkpoint") - 2);
        // Put 2 before the checkpoint, the body walks right until it is 1 past it, so the
        // checkpoint is reached with one barricade standing.
        Lab.HoldUntil(KeyCode.RightArrow, () => p.transform.position.x > Lab.X("Checkpoint") + 1);
        Play.For(0.5f);
        Lab.Hold(KeyCode.Q, 0.1f);
        // The second barricade is placed after the checkpoint.
        Assert.Equal(2, Placed.Count);
        Play.For(1.5f);

        Lab.Hold(KeyCode.Backspace, 0.1f);
        // The restart is done once a new body replaces p, within 5 s.
        Assert.True(Play.Until(() => Lab.Body != p, 5));
        Play.For(0.2f);
        GameObject b = Assert.Single(Placed);
        Assert.Equal(kept, b.transform.position);
        // The restored barricade starts in its Loop state rather than forming again, and no second
        // Barricade component is left over.
        Assert.True(b.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Loop"));
        Assert.Single(Object.FindObjectsOfType<Barricade>());
        Assert.Empty(EngineLoop.errors);
    }
}
