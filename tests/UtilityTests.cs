/*
 * Checks assorted helpers. These cover the debug overlay and its held speed test, the log filter,
 * the wind field next to a curve edge, math and mesh-index helpers, null-tolerant delegate calls,
 * and how collider, layer and type lookups pick their results. Most checks call helpers directly,
 * while the overlay and wind checks run frames with Play.For and read the results afterwards.
 */
using System;
using System.Collections.Generic;
using Scripts.Core.Tools.Curves;
using Scripts.Core.Tools.Physics;
using Scripts.Core.Tools.Render;
using Scripts.Core.Utils;
using Scripts.Deformations;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UtilityTests
{
    [Fact]
    public void DebugOverlayShowsTheMotorAndTimesAHeldRun()
    {
        Play.Fresh();
        Play.NewGame();
        Text text = null;
        EngineLoop.Build(() => text = Scenes.Obj("DebugText", null, LayerHelper.UI).AddComponent<Text>());
        text.gameObject.AddComponent<DebugUI>().text = text;
        Play.For(0.1f);
        Assert.StartsWith("Speed X: 0\nSpeed Y: 0\n", text.text);
        Assert.Contains("Motor State: OnGround\n", text.text);
        Assert.DoesNotContain("Speed Test", text.text);

        // While P is held with the right arrow, the overlay times the run, and releasing P prints
        // the result.
        Input.PressKey(KeyCode.P);
        Input.PressKey(KeyCode.RightArrow);
        Play.For(1);
        Assert.Contains("Speed X: 8\n", text.text);
        Input.ReleaseKey(KeyCode.P);
        Play.For(0.1f);
        Assert.Contains("Speed Test Result: (", text.text);
        // After the one-second run the result line ends with two zero components and the elapsed
        // time in whole seconds.
        Assert.EndsWith(", 0.00, 0.00) in 1 secs \n", text.text);

        List<string> lines = new List<string>();
        Action<string> output = Debug.output;
        // Debug output is sent to a local list and restored in finally, so a failing log call
        // cannot leave later code writing to this list.
        Debug.output = lines.Add;
        try
        {
            Logger.Log(LogPriority.HIGH, "high");
            Logger.Log(LogPriority.TEST, "test");
            Logger.Log(LogPriority.EDITOR, "editor");
        }
        finally { Debug.output = output; }
        // HIGH priority messages are filtered out, while TEST and EDITOR messages pass.
        Assert.Equal(new[] { "test", "editor" }, lines);
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void CurveEdgeStaysPutInPlayWhileTheWindSways()
    {
        Play.Fresh();
        CurveEdge edge = null;
        WindField wind = null;
        EngineLoop.Build(() =>
        {
            GameObject ground = Scenes.Obj("Grass");
            ground.AddComponent<EdgeCollider2D>().points = new[] { Vector2.zero };
            edge = ground.AddComponent<CurveEdge>();
            edge.Curve = ground.AddComponent<PointCurve>();
            wind = Scenes.Obj("Wind").AddComponent<WindField>();
            edge.gameObject.ToForlder("Props");
            wind.gameObject.ToForlder("Props");
        });
        float before = wind.ByPoint(Vector3.one).x;
        Play.For(0.5f);
        float after = wind.ByPoint(Vector3.one).x;
        // Over 0.5 s the wind's x changes but stays within -1 to 1, and y stays 0.
        Assert.NotEqual(before, after);
        Assert.InRange(after, -1, 1);
        Assert.Equal(0, wind.ByPoint(Vector3.one).y);
        // In play the edge collider keeps its single point, and the curve's first point is
        // expected at (-1, 0, 0).
        Assert.Equal(new[] { Vector2.zero }, edge.GetComponent<EdgeCollider2D>().points);
        Assert.Equal(new Vector3(-1, 0, 0), edge.Curve.GetCurve()[0]);
        // Both calls to ToForlder put their object under the same "Props" object, so it has two
        // children.
        Assert.Equal(2, GameObject.Find("Props").transform.childCount);
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void MathHelpersWrapSnapAndTurnAsDocumented()
    {
        Play.Fresh();
        // The result stays in the range 0 to m even for negative input, where C#'s % would give -1
        // for -1 % 3.
        Assert.Equal(2, MathUtils.Mod(-1, 3));
        Assert.Equal(0, MathUtils.Mod(3, 3));
        Assert.Equal(359.5f, MathUtils.Mod(-0.5f, 360f));
        // -400 is lifted by 720 to 320, but 400 is left as it is, so only negative angles are
        // changed.
        Assert.Equal(320, MathUtils.AnglePositifier(-400));
        Assert.Equal(400, MathUtils.AnglePositifier(400));
        // A tiny negative angle snaps to 0, while 0.002 is kept.
        Assert.Equal(0, MathUtils.FixEulerAngle(-0.0005f));
        Assert.Equal(0.002f, MathUtils.FixEulerAngle(0.002f));

        Vector3[] line = { Vector3.zero, Vector3.right, new Vector3(2, 1, 0) };
        // At each end the expected normal is that segment turned a quarter left. The middle normal
        // (-1, 2) is the span (2, 1) from the first to the third point, turned a quarter left.
        Assert.Equal(new Vector3(0, 1, 0), Math2Utils.GetNormal(line, 0));
        Assert.Equal(new Vector3(-1, 2, 0).normalized, Math2Utils.GetNormal(line, 1));
        Assert.Equal(new Vector3(-1, 1, 0).normalized, Math2Utils.GetNormal(line, 2));
        // Radius 2 at 90 degrees from (1, 1) lands at (1, 3).
        Vector2 top = Math2Utils.ToCartesian(Vector2.one, Mathf.PI / 2, 2);
        Assert.Equal(1, top.x, 5);
        Assert.Equal(3, top.y, 5);

        // In the fan, each triangle shares vertex 0. In the strip, each triangle starts at the
        // next vertex, with the winding alternating.
        Assert.Equal(new[] { 0, 2, 1, 0, 3, 2 }, ShapeTopology.TringleFan(2));
        Assert.Equal(new[] { 0, 1, 2, 1, 3, 2, 2, 3, 4 }, ShapeTopology.TringleStrip(3));

        int sum = 0;
        Action none = null;
        // Calling through a null Action is expected not to throw.
        none.Call();
        ((Action<int, int>)((a, b) => sum = a + b)).Call(2, 3);
        Assert.Equal(5, sum);
    }

    [Fact]
    public void HelpersFindCollidersLayersAndTypesWhereTheGameLooks()
    {
        Play.Fresh();
        GameObject door = Scenes.Obj("Door");
        BoxCollider first = door.AddComponent<BoxCollider>(), last = door.AddComponent<BoxCollider>();
        BoxCollider trigger = door.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        GameObject frame = Scenes.Obj("Frame", door.transform);
        BoxCollider hinge = Scenes.Obj("Hinge", frame.transform).AddComponent<BoxCollider>();
        // The door holds two solid colliders and a trigger, and the later solid collider is the
        // one returned.
        Assert.Same(last, ColliderHelper.GetNonTriggerCollider(door));
        Assert.Same(trigger, ColliderHelper.GetTrigger(door));
        Assert.Null(ColliderHelper.GetNonTriggerCollider(frame));
        // Frame has no collider of its own. With true, the search reaches its child Hinge.
        Assert.Same(hinge, ColliderHelper.GetNonTriggerCollider(frame, true));
        // From Knob, a child of Hinge, the expected match is the door's last collider rather than
        // Hinge.
        Assert.Same(last, ColliderHelper.GetNonTriggerCollider(Scenes.Obj("Knob", hinge.transform), true));

        // An unknown layer name leaves the layers unchanged, so Hinge stays on layer 0.
        LayerHelper.SetLayerRecursively(door, "No Such Layer");
        Assert.Equal(0, hinge.gameObject.layer);
        hinge.gameObject.AddComponent<TurtleStartHelper>().SetTurtleFree();
        Assert.Equal(LayerMask.NameToLayer(LayerHelper.PlayerOnly), hinge.gameObject.layer);
        LayerHelper.SetLayerRecursively(door, LayerHelper.Wall);
        // The recursive call reaches the grandchild Hinge.
        Assert.Equal(LayerMask.NameToLayer(LayerHelper.Wall), hinge.gameObject.layer);

        Assert.True(Utils.IsInLayer(8, 3));
        Assert.False(Utils.IsInLayer(8, 2));
        Type[] activators = Utils.GetChildrenTypesOf<SFActivator>();
        Assert.Contains(typeof(SFLever), activators);
        Assert.Contains(typeof(SFPressurePlate), activators);
        // The list holds subclasses of SFActivator but not SFActivator itself.
        Assert.DoesNotContain(typeof(SFActivator), activators);
    }
}
