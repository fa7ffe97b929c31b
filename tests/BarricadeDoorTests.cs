/*
 * Drives a new game through a door whose mechanism is an animator switched between Closed and Open
 * by its open bool. A lever pull opens the door. A barricade placed in the doorway then occupies
 * it, so the next pull is refused and the door stays open with its solid collider off. Once the
 * barricade leaves the doorway, a further pull closes the door and re-enables that collider.
 * MoveLever repeats the same key sequence for all three pulls.
 */
using UnityEngine;
using Xunit;

public class BarricadeDoorTests
{
    // Chapter 1: the body takes the lever, moves it one way and lets go.
    static void MoveLever(KeyCode way)
    {
        Pieces.PlayerAt(23.5f);
        Lab.Hold(KeyCode.RightArrow, 0.15f);
        Play.For(0.3f);
        Input.PressKey(KeyCode.LeftControl);
        Play.For(0.3f);
        Play.Tap(way);
        Play.For(0.5f);
        Input.ReleaseKey(KeyCode.LeftControl);
        Play.For(0.2f);
    }

    [Fact]
    public void ABarricadeInTheDoorwayHoldsTheDoorOpenUntilItBreaks()
    {
        Animator gear = null;
        PlayerControllerv1 p = Lab.NewGame(() =>
        {
            gear = Scenes.Anim(Scenes.Obj("Gear"), "Closed", "Open");
            gear.AddTransition("Closed", "Open", boolName: "open");
            gear.AddTransition("Open", "Closed", boolName: "open", boolValue: false);
            GameObject.Find("Door").GetComponent<SFDoor>().mecha1 = gear.gameObject.AddComponent<SFDoorMechanism>();
        });
        SFDoor door = GameObject.Find("Door").GetComponent<SFDoor>();
        int refused = 0;
        // The count must reach 1 at the blocked pull and stay 1 after the last pull, so only the
        // blocked pull may be refused.
        p.OnInteractUnable += () => refused++;
        MoveLever(KeyCode.RightArrow);
        Assert.Equal(2, door.currentState);
        Assert.True(gear.GetCurrentAnimatorStateInfo(0).IsName("Open"));

        Lab.Put(29.05f);
        Lab.Hold(KeyCode.Q, 0.1f);
        Barricade b = Assert.Single(GameSceneManager.instance.activeBarricadeList).GetComponent<Barricade>();
        Assert.Equal(30, b.transform.position.x, 1);
        Play.For(1.5f);
        Assert.Same(door, b.occupiedDoor);
        MoveLever(KeyCode.LeftArrow);
        Assert.Equal(1, refused);
        Assert.Equal(2, door.currentState);
        Assert.True(gear.GetCurrentAnimatorStateInfo(0).IsName("Open"));
        Assert.False(ColliderHelper.GetNonTriggerCollider(door.gameObject).enabled);

        Lab.Put(29.05f);
        Lab.Hold(KeyCode.E, 0.1f);
        Play.For(0.4f);
        Assert.True(door.isOccupiedByBarricade);
        Play.For(1.5f);
        Assert.False(door.isOccupiedByBarricade);
        MoveLever(KeyCode.LeftArrow);
        Assert.Equal(1, refused);
        Assert.Equal(1, door.currentState);
        Assert.True(gear.GetCurrentAnimatorStateInfo(0).IsName("Closed"));
        Assert.True(ColliderHelper.GetNonTriggerCollider(door.gameObject).enabled);
        Assert.Empty(EngineLoop.errors);
    }
}
