/*
 * Drives a freshly started game through room changes, form switches, trigger handlers and timers,
 * and checks the visible state after each step. The room tests compare the rooms shown in
 * GameSceneManager with the backdrops shown in StaticSceneManager, so the two lists must stay in
 * step. The trigger test sets up enter and exit handlers on one box, and the exit handler cancels
 * a tagged timer through a TimeBridge. The timer test checks delays, update windows, and
 * cancelling by tag or by scene.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class TimeAndRoomTests
{
    /// <summary>
    /// Keeps only entries that are non-null and active, in list order, joined by commas; a list
    /// with nothing shown gives an empty string.
    /// </summary>
    static string Shown(List<GameObject> rooms)
    {
        return string.Join(",", rooms.Where(r => r != null && r.activeSelf).Select(r => r.name));
    }

    [Fact]
    public void WalkingBetweenRoomsShowsOnlyTheirRoomsInBothScenes()
    {
        Play.Fresh();
        Play.NewGame();
        GameSceneManager scene = GameSceneManager.instance;
        Transform player = scene.playerController.transform;
        Pieces.PlayerAt(17);
        Lab.HoldUntil(KeyCode.RightArrow, () => player.position.x > 23, 3);
        Play.For(0.3f);
        Assert.Equal(2, scene.activeRooms);
        Assert.Equal("Room1", Shown(scene.roomList));
        // The backdrop list is expected to mirror the room list, with one "Backdrop" for each room
        // shown.
        Assert.Equal("Room1 Backdrop", Shown(StaticSceneManager.instance.roomList));

        Lab.HoldUntil(KeyCode.LeftArrow, () => player.position.x < 18, 3);
        Play.For(0.3f);
        Assert.Equal(3, scene.activeRooms);
        Assert.Equal("Room0,Room1", Shown(scene.roomList));
        Assert.Equal("Room0 Backdrop,Room1 Backdrop", Shown(StaticSceneManager.instance.roomList));
        Assert.Equal(0.56f, player.position.y, 1);
        Assert.Equal(new[] { "Room0", "Room1" }, scene.GetNameString());
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void MagicalPreviewOnlyAddsRoomsAndExitRestoresThePlayersRooms()
    {
        Play.Fresh();
        Play.NewGame();
        GameSceneManager scene = GameSceneManager.instance;
        // The null entry checks that room switching and Shown cope with a missing room; at 65 it
        // still appears in GetNameString, as an empty name.
        scene.roomList.Add(null);
        Pieces.PlayerAt(20.5f);
        Lab.HoldUntil(KeyCode.RightArrow, () => scene.activeRooms == 2, 2);
        Play.For(0.5f);
        // Holding F changes the active controller from the body to the form named "MagicalForm";
        // holding F again at 60 switches back to "Player".
        Lab.Hold(KeyCode.F, 0.2f);
        Transform form = scene.GetActivePlayerController().transform;
        Assert.Equal("MagicalForm", form.name);
        Lab.HoldUntil(KeyCode.LeftArrow, () => form.position.x < 18.5f, 3);
        Play.For(0.2f);
        Assert.Equal(3, scene.activeRooms);
        // While the form is out, walking left adds Room0 to the rooms shown, just as the body's
        // walk does in the first test.
        Assert.Equal("Room0,Room1", Shown(scene.roomList));
        Assert.Equal("Room0 Backdrop,Room1 Backdrop", Shown(StaticSceneManager.instance.roomList));
        // Back into room 1's handler: the body's mask again, with room 0 still previewed.
        Assert.True(Lab.HoldUntil(KeyCode.RightArrow, () => scene.activeRooms == 2, 3));
        Assert.Equal("Room0,Room1", Shown(scene.roomList));

        Lab.Hold(KeyCode.F, 0.2f);
        Assert.Equal("Player", scene.GetActivePlayerController().name);
        Assert.Equal(2, scene.activeRooms);
        // Leaving the form drops the previewed Room0 and keeps only the room the body stands in,
        // in both scenes.
        Assert.Equal("Room1", Shown(scene.roomList));
        Assert.Equal("Room1 Backdrop", Shown(StaticSceneManager.instance.roomList));
        Assert.Equal(new[] { "Room0", "Room1", "" }, scene.GetNameString());
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void TriggerEventsWaitTheirDelayAndLeavingCancelsTheTaggedOne()
    {
        Play.Fresh();
        Play.NewGame();
        GameObject body = GameSceneManager.instance.playerController.gameObject;
        List<string> fired = new List<string>();
        EngineLoop.Build(() =>
        {
            GameObject go = Scenes.Box("Bell", null, 5, 1, 0.5f, 2, LayerHelper.IgnoreRaycast, true).gameObject;
            TimeBridge bridge = go.AddComponent<TimeBridge>();
            TriggerEventHandler enter = go.AddComponent<TriggerEventHandler>();
            // There are two entries for the same body. Entry 0 fires "door" after 0.5 s under tag
            // "door". Entry 1 fires "bell" at once and is disabled after use.
            enter.gameObjects.AddRange(new[] { body, body });
            enter.delays.AddRange(new[] { 0.5f, 0 });
            enter.disableAfterUse.AddRange(new[] { false, true });
            enter.tags.AddRange(new[] { "door", "" });
            enter.events.Add(Pieces.Listen(() => fired.Add("door")));
            enter.events.Add(Pieces.Listen(() => fired.Add("bell")));
            TriggerExitEventHandler exit = go.AddComponent<TriggerExitEventHandler>();
            exit.gameObjects.Add(body);
            exit.delays.Add(0);
            exit.disableAfterUse.Add(false);
            // When the body leaves the box, this cancels any "door" timer still waiting.
            exit.events.Add(Pieces.Listen(() => bridge.CancelTimerWithTag("door")));
        });
        Pieces.PlayerAt(4);
        Lab.Hold(KeyCode.RightArrow, 0.4f);
        Assert.True(body.transform.position.x > 5.6f);
        Play.For(1);
        // The walk carries the body out of the box before 0.5 s pass, so the exit cancels "door"
        // and only "bell" has fired.
        Assert.Equal(new[] { "bell" }, fired);

        Pieces.PlayerAt(5);
        Play.For(0.4f);
        // On the second entry "bell" is used up, and "door" fires between 0.4 s and 0.6 s,
        // matching its 0.5 s delay.
        Assert.Equal(new[] { "bell" }, fired);
        Play.For(0.2f);
        Assert.Equal(new[] { "bell", "door" }, fired);
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void TimersRunOnPhysicsStepsAndCancelByTagOrScene()
    {
        Play.Fresh();
        TimeManager time = null;
        List<string> done = new List<string>();
        EngineLoop.Build(() => time = Scenes.Obj("TimeManager").AddComponent<TimeManager>());
        // As another object's Awake does, before this one's Start.
        TimeManager.instance.StartTimer(0.01f, () => done.Add("early"));
        Play.For(0.05f);
        Assert.Equal(new[] { "early" }, done);
        Assert.Equal(3, TimeManager.GetFrameCount(0.05f));
        Assert.Equal(5, TimeManager.GetFrameCount(0.1f));
        Assert.Equal(1, TimeManager.GetProjectFrameCount(0.02f));

        int updates = 0;
        done.Clear();
        // The timer waits 0.1 s, then calls the update for 0.1 s, then calls done. Traced: after
        // 0.08 s there are no updates, after 0.18 s there are 3 to 6 and done has not run, and
        // after 0.28 s done has run.
        time.StartTimer(0.1f, 0.1f, () => updates++, () => done.Add("delayed"));
        Play.For(0.08f);
        Assert.Equal(0, updates);
        Play.For(0.1f);
        Assert.InRange(updates, 3, 6);
        Assert.Empty(done);
        Play.For(0.1f);
        Assert.Equal(new[] { "delayed" }, done);

        done.Clear();
        time.StartTimer(0.1f, () => done.Add("scene a"), "a");
        time.StartTimer(0.1f, () => done.Add("global a"), "a", true);
        time.StartTimer(0.1f, () => done.Add("scene b"), "b");
        time.StartTimer(0.1f, () => done.Add("global b"), "b", true);
        time.StartTimer(0.1f, () => done.Add("scene"));
        // Cancelling tag "a" removes both the scene timer and the global timer tagged "a". The
        // untagged timer and the "b" timers still fire, in the order asserted below.
        time.CancelTimerWithTag("a");
        Play.For(0.2f);
        Assert.Equal(new[] { "scene", "scene b", "global b" }, done);

        done.Clear();
        time.StartTimer(0.1f, () => done.Add("scene"));
        time.StartTimer(0.1f, () => done.Add("global"), true);
        // Only timers started without the global flag are dropped.
        time.CancelSceneTimers();
        Play.For(0.2f);
        Assert.Equal(new[] { "global" }, done);
    }
}
