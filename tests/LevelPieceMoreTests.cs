/*
 * Scene tests for level pieces: each test builds a small scene inside EngineLoop.Build, either
 * through Scene or Lab.NewGame, then advances simulated time with Play.For or Play.Until. It
 * asserts on transforms, animator states, layers and the AkSoundEngine event log, and ends by
 * checking that EngineLoop.errors stayed empty. Scene resets play, adds a TimeManager and returns
 * what its builder made, so other scene objects a test needs are captured through locals assigned
 * inside the lambda. Most waits are timed against configured durations such as fill time, tween
 * time or delays, so changing one of those settings moves the expected values.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Water2DTool;
using Xunit;

public class LevelPieceMoreTests
{
    // Chapter 3's water room as the inspector holds it: three levers, lever B driving the middle
    // block, pools whose y is the surface, water marks y = amount + 0.1 (block state - 1), five traps.
    static Ch3R19Script Room19()
    {
        GameObject room = Scenes.Obj("Room19");
        Transform env = Scenes.Obj("Dynamic Environment", room.transform).transform;
        Transform levers = Scenes.Obj("Levers", env).transform, traps = Scenes.Obj("Traps", env).transform;
        // Only lever B is built with 3 as its second argument. Because the levers are parented in
        // the order A, B, C, lever B is child index 1, which the elevator follows below.
        foreach (string n in new[] { "A", "B", "C" }) Pieces.Lever("Lever " + n, n == "B" ? 3 : 2).transform.SetParent(levers, false);
        // Five traps named Trap Point 1 to 5, each built with 2; the poison string in the test
        // reads their states in this order.
        for (int i = 1; i < 6; i++) Pieces.Construct<SFPoison>(Scenes.Obj("Trap Point " + i, traps), 2);
        Transform marks = Scenes.Obj("WaterPositions", room.transform).transform;
        foreach (string side in new[] { "left", "right" })
        {
            Scenes.Obj(side + "Bottom", marks);
            for (int n = 1; n < 3; n++)
                for (int k = 1; k < 4; k++) Scenes.Obj(side + n + "pos" + k, marks).transform.position = new Vector3(0, n + 0.1f * (k - 1), 0);
        }
        // The middle block is a 1 by 1 box on the DynamicEnvironment layer with a
        // DynamicObjectTracker, driven by an SFElevator built with 3.
        GameObject block = Scenes.Box("MidBlock", room.transform, 0, 0, 1, 1, LayerHelper.DynamicEnvironment).gameObject;
        block.AddComponent<DynamicObjectTracker>();
        SFElevator elevator = Pieces.Construct<SFElevator>(block, 3);
        Pieces.Follow(elevator, levers.GetChild(1).GetComponent<SFLever>());

        Ch3R19Script s = room.AddComponent<Ch3R19Script>();
        s.midBlock = elevator;
        s.leftWater = Scenes.Obj("LeftWater", room.transform).AddComponent<WaterPool>();
        s.rightWater = Scenes.Obj("RightWater", room.transform).AddComponent<WaterPool>();
        s.leftDepthHandler = Scenes.Obj("LeftDepth", room.transform);
        s.rightDepthHandler = Scenes.Obj("RightDepth", room.transform);
        GameObject[] valves = Enumerable.Range(1, 3).Select(i => Scenes.Obj("Valve" + i + "Water", room.transform)).ToArray();
        s.Valve1Water = valves[0]; s.Valve2Water = valves[1]; s.Valve3Water = valves[2];
        // The indices 0, 1, 1, 2 put two streams under Valve2Water and one under each other valve.
        // The order of p must match the field assignments on the next line.
        ParticleSystem[] p = new[] { 0, 1, 1, 2 }.Select(i => Scenes.Obj("Stream", valves[i].transform).AddComponent<ParticleSystem>()).ToArray();
        s.ParticleValve1 = p[0]; s.ParticleValve2Left = p[1]; s.ParticleValve2Right = p[2]; s.ParticleValve3 = p[3];
        // A RippleSource is added on each stream's object in the same order as p, so Ripple2Left
        // and Ripple2Right also sit under Valve2Water.
        RippleSource[] rip = p.Select(x => x.gameObject.AddComponent<RippleSource>()).ToArray();
        s.Ripple1 = rip[0]; s.Ripple2Left = rip[1]; s.Ripple2Right = rip[2]; s.Ripple3 = rip[3];
        // The waits in the test follow these values. A 3.1 s wait covers one fill, a 1.1 s wait
        // covers the elevator move, and a 1 s wait is enough to drain at speed 3.
        s.fillTime = 3;
        s.drainSpeed = 3;
        s.elevatorTime = 1;
        return s;
    }

    [Fact]
    public void WaterRoomFillsByValveRoutesDrainsAndSwitchesThePoison()
    {
        Ch3R19Script r = Scene(Room19);
        // Components come back in hierarchy order, so l[0], l[1] and l[2] are levers A, B and C.
        SFLever[] l = r.GetComponentsInChildren<SFLever>();
        SFLever a = l[0], b = l[1], c = l[2];
        // Joins the five trap states in order. For example, "22121" means traps 3 and 5 are in
        // state 1 and the others in state 2.
        System.Func<string> poison = () => string.Concat(r.GetComponentsInChildren<SFPoison>().Select(t => t.currentState));
        float left() => r.leftWater.transform.position.y;
        float right() => r.rightWater.transform.position.y;
        Play.For(0.1f);
        Assert.Equal("22121", poison());
        // Raising lever A is expected to start valve 2's right stream and valve 3, lock lever B
        // and show the right depth handler.
        Assert.True(a.IncLever());
        Play.For(0.1f);
        Assert.False(b.sf_enabled);
        Assert.True(r.ParticleValve2Right.isPlaying && r.ParticleValve3.isPlaying && !r.ParticleValve1.isPlaying);
        Assert.True(r.rightDepthHandler.activeSelf);
        // After one fill time (3 s), the right surface is at 2 and the left one is untouched.
        // Lever B unlocks, C locks, valve 3 stops and its water is scaled to about a third in x.
        Play.For(3.1f);
        Assert.Equal(2, right(), 2);
        Assert.Equal(0, left(), 2);
        Assert.True(b.sf_enabled);
        Assert.False(c.sf_enabled);
        Assert.False(r.ParticleValve3.isPlaying);
        Assert.Equal(0.33f, r.Valve3Water.transform.localScale.x, 2);

        // Moving lever B sets every trap to 2 at once. Only after the elevator's 1 s does valve 1
        // run and traps 4 and 5 switch to 1.
        Assert.True(b.IncLever());
        Play.For(0.1f);
        Assert.False(a.sf_enabled);
        Assert.Equal("22222", poison());
        Play.For(1.1f);
        Assert.True(r.ParticleValve1.isPlaying);
        Assert.Equal("22211", poison());
        Play.For(3.1f);
        // 1.1 and 2.1 equal the left1pos2 and right2pos2 marks from Room19.
        Assert.Equal(1.1f, left(), 2);
        Assert.Equal(2.1f, right(), 2);
        Assert.True(a.sf_enabled);

        // Lowering A drains both sides to 0 within 1 s. The start and stop sound events are posted
        // on the leftBottom and rightBottom mark objects, and all traps return to 2.
        Assert.True(a.DecLever());
        Play.For(0.1f);
        Assert.Contains("PostEvent Room19WaterStart on leftBottom", AkSoundEngine.log);
        Assert.False(a.sf_enabled);
        Play.For(1);
        Assert.Equal(0, left(), 2);
        Assert.Equal(0, right(), 2);
        Assert.Contains("PostEvent Room19WaterStop on rightBottom", AkSoundEngine.log);
        Assert.True(a.sf_enabled && c.sf_enabled);
        Assert.Equal("22222", poison());
        Assert.Empty(EngineLoop.errors);
    }

    /// <summary>
    /// Resets play, then builds a TimeManager followed by the caller's objects in one
    /// EngineLoop.Build pass. The builder's result is handed back through the captured local made.
    /// </summary>
    static T Scene<T>(System.Func<T> build)
    {
        Play.Fresh();
        T made = default(T);
        EngineLoop.Build(() =>
        {
            Scenes.Obj("TimeManager").AddComponent<TimeManager>();
            made = build();
        });
        return made;
    }

    /// <summary>
    /// Returns the first given name that matches the current state of animator layer 0, or null if
    /// none does. A failed assert therefore shows which state was active.
    /// </summary>
    static string State(Animator a, params string[] names)
    {
        return names.FirstOrDefault(a.GetCurrentAnimatorStateInfo(0).IsName);
    }

    [Fact]
    public void PistonRidesTheElevatorAndFallsFastOnceOffIt()
    {
        SFLever lever = null;
        Chapter3Room12Piston piston = Scene(() =>
        {
            // The ground's top face is at y = -1.5 + 0.5 = -1.
            Scenes.Box("Ground", null, 0, -1.5f, 20, 1, LayerHelper.StaticEnvironment);
            lever = Pieces.Lever("Lever", 2);
            // Pulling the lever sends this elevator toward y 3 at speed 2; the test reads it back
            // by its object name, Elevator.
            Pieces.Elevator(lever, 0, 0, new Vector3(0, 3, 0)).speed = 2;
            GameObject go = Scenes.Box("Piston", null, 0, 0.76f, 1, 1, LayerHelper.DynamicEnvironment).gameObject;
            go.AddComponent<Rigidbody>();
            Chapter3Room12Piston p = go.AddComponent<Chapter3Room12Piston>();
            p.bottomCheck = Scenes.Obj("BottomCheck", go.transform).transform;
            // The bottom check sits 0.49 below the piston's centre, just inside its 1-unit-high
            // box.
            p.bottomCheck.localPosition = new Vector3(0, -0.49f, 0);
            return p;
        });
        Rigidbody rb = piston.GetComponent<Rigidbody>();
        Play.For(0.2f);
        // While resting on the elevator, the piston is expected to run without gravity.
        Assert.False(rb.useGravity);
        lever.IncLever();
        Play.For(1);
        // After 1 s, the piston keeps its 0.76 offset above the moving elevator. After 2 s the
        // elevator has reached 3, so the piston is at 3.76 and does not kill the player.
        Assert.Equal(GameObject.Find("Elevator").transform.position.y + 0.76f, piston.transform.position.y, 2);
        Play.For(1);
        Assert.Equal(3.76f, piston.transform.position.y, 2);
        Assert.False(piston.isPlayerKiller);

        // Moving the piston to x 2 takes it off the elevator. Within 1 s it must turn deadly and
        // use gravity.
        piston.transform.position = new Vector3(2, 3.76f, 0);
        Assert.True(Play.Until(() => piston.isPlayerKiller, 1));
        Assert.True(rb.useGravity);
        Play.For(1);
        // The piston rests at -0.5: the ground top at -1 plus half of its 1-unit height. Once
        // landed, it no longer kills.
        Assert.Equal(-0.5f, piston.transform.position.y, 1);
        Assert.False(piston.isPlayerKiller);
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void BatsFlyOffWithinAMomentEachOnItsOwnOffsetAndTheBigWallBreaks()
    {
        List<Animator> bats = new List<Animator>();
        Animator wall = null, moss = null;
        BatParent flock = Scene(() =>
        {
            BatParent parent = Scenes.Obj("Bats").AddComponent<BatParent>();
            for (int i = 0; i < 3; i++)
            {
                Animator a = Scenes.Anim(Scenes.Obj("Bat" + i, parent.transform), "Hang", "Fly");
                // Each bat moves from Hang to Fly only through the startFly trigger.
                a.AddTransition("Hang", "Fly", "startFly");
                a.gameObject.AddComponent<BatAnimationController>();
                bats.Add(a);
            }
            wall = Scenes.Anim(Scenes.Obj("BigWall"), "Idle", "Break");
            wall.AddTransition("Idle", "Break", "breakWall");
            wall.gameObject.AddComponent<BigWallAnimationController>();
            moss = Scenes.Anim(Scenes.Obj("Moss"), "Sway");
            moss.gameObject.AddComponent<AnimationOffsetHandler>().range = 0.3f;
            return parent;
        });
        Play.For(0.1f);
        // Every bat gets its own offset in [0, 1], and all three differ. The moss offset lies in
        // (0, 0.3] because its range is 0.3.
        Assert.All(bats, b => Assert.InRange(b.GetFloat("offset"), 0, 1));
        Assert.Equal(3, bats.Select(b => b.GetFloat("offset")).Distinct().Count());
        Assert.InRange(moss.GetFloat("offset"), 0, 0.3f);
        Assert.NotEqual(0, moss.GetFloat("offset"));

        flock.StartFly();
        // 0.02 s after StartFly every bat still hangs, and by 0.47 s all fly. Each bat's start
        // delay therefore falls inside that window.
        Play.For(0.02f);
        Assert.All(bats, b => Assert.Equal("Hang", State(b, "Hang", "Fly")));
        Play.For(0.45f);
        Assert.All(bats, b => Assert.Equal("Fly", State(b, "Hang", "Fly")));

        wall.GetComponent<BigWallAnimationController>().Break();
        Play.For(0.05f);
        Assert.Equal("Break", State(wall, "Idle", "Break"));
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void TurtleSetFreeSinksIntoItsSwimAndComesBackUp()
    {
        Animator turtle = Scene(() =>
        {
            // The turtle starts on StaticEnvironment; its Dive and Surface states each carry a
            // swim behaviour with a 0.3 s adjust delay.
            Animator a = Scenes.Anim(Scenes.Obj("Turtle", null, LayerHelper.StaticEnvironment), "Idle");
            a.AddState("Dive", 0.5f, Swim(true));
            a.AddState("Swim", 0.5f);
            a.AddState("Surface", 0.5f, Swim(false));
            a.AddTransition("Idle", "Dive", "swim");
            // Dive and Surface leave on their own when the clip ends; Swim needs the surface
            // trigger.
            a.AddTransition("Dive", "Swim", atEnd: true);
            a.AddTransition("Swim", "Surface", "surface");
            a.AddTransition("Surface", "Idle", atEnd: true);
            a.gameObject.AddComponent<TurtleStartHelper>();
            GameObject shell = Scenes.Obj("Shell", a.transform, LayerHelper.StaticEnvironment);
            shell.transform.position = new Vector3(1, 0, 0);
            shell.AddComponent<TurtleSwimPositionAdjuster>().adjustVector = new Vector3(0, -0.4f, 0);
            return a;
        });
        Transform shell = turtle.transform.GetChild(0);
        Play.For(0.1f);
        turtle.GetComponent<TurtleStartHelper>().SetTurtleFree();
        // SetTurtleFree is expected to move the shell straight to the PlayerOnly layer.
        Assert.Equal(LayerMask.NameToLayer(LayerHelper.PlayerOnly), shell.gameObject.layer);
        turtle.SetTrigger("swim");
        // At 0.2 s into Dive, before the 0.3 s adjust delay, the shell has not moved. By 0.4 s it
        // is shifted by adjustVector from (1, 0, 0) to (1, -0.4, 0).
        Play.For(0.2f);
        Assert.Equal(0, shell.position.y);
        Play.For(0.2f);
        Assert.Equal(new Vector3(1, -0.4f, 0), shell.position);
        turtle.SetTrigger("surface");
        // Surfacing undoes the shift within the 0.5 s Surface clip.
        Play.For(0.5f);
        Assert.Equal(0, shell.position.y, 4);
        Assert.Equal("Surface", State(turtle, "Swim", "Surface"));
        Assert.Empty(EngineLoop.errors);
    }

    static TurtleSwimBehaviour Swim(bool enter)
    {
        TurtleSwimBehaviour b = ScriptableObject.CreateInstance<TurtleSwimBehaviour>();
        b.isSwimEnter = enter;
        b.adjustDelay = 0.3f;
        return b;
    }

    [Fact]
    public void CrystalGlowsUpAndDownMossSlidesAndWispWeavesToItsTarget()
    {
        Transform from = null, to = null, wisp = null;
        Renderer moss = null;
        CrystalEmission crystal = Scene(() =>
        {
            CrystalEmission c = Scenes.Obj("Crystal").AddComponent<CrystalEmission>();
            c.gameObject.AddComponent<Renderer>();
            c.minEmission = 0.1f;
            c.maxEmission = new Vector2(2, 3);
            // Equal min and max times fix the glow cycle length at 8.
            c.minTime = c.maxTime = 8;
            c.maxLight = 1;
            c.light = Scenes.Obj("Glow", c.transform).AddComponent<Light>();
            moss = Scenes.Obj("Moss").AddComponent<Renderer>();
            MaterialHelper slide = moss.gameObject.AddComponent<MaterialHelper>();
            slide.offsetSlide = true;
            slide.offsetSpeedX = 1.5f;
            slide.offsetSpeedY = -0.25f;
            Scenes.Obj("Particles").AddComponent<ParticleHelper>();
            Scenes.Obj("Particles2").AddComponent<ParticleHelper>();
            from = Scenes.Obj("From").transform;
            to = Scenes.Obj("To").transform;
            to.position = new Vector3(4, 0, 0);
            wisp = Scenes.Obj("Wisp").transform;
            wisp.gameObject.AddComponent<ParticleSystem>();
            wisp.gameObject.SetActive(false);
            return c;
        });
        Material glow = crystal.GetComponent<Renderer>().material;
        Play.For(1);
        // After 1 s the emission is between min and max. The light is then expected to reach
        // maxLight 1 within 1.5 s more, with emission inside the maxEmission pair's 2 to 3 range,
        // and to fall back to exactly minEmission 0.1 within 2.5 s.
        Assert.InRange(glow.GetFloat("_EmissionColor"), 0.11f, 2);
        Assert.Equal(0.216f, crystal.light.intensity, 2);
        Assert.Equal(new Vector2(0.8f, -0.3f), moss.material.GetTextureOffset("_MainTex"));
        Assert.True(Play.Until(() => crystal.light.intensity >= 0.999f, 1.5f));
        Assert.InRange(glow.GetFloat("_EmissionColor"), 2, 3);
        Assert.True(Play.Until(() => glow.GetFloat("_EmissionColor") == 0.1f, 2.5f));

        // Two ParticleHelper objects were built, but only the first remains after play starts; the
        // test uses ParticleHelper.instance.
        Assert.Null(GameObject.Find("Particles2"));
        // With the same transform as both ends, the wisp is left inactive.
        ParticleHelper.instance.StartSineLerp(wisp, from, from);
        Assert.False(wisp.gameObject.activeSelf);
        ParticleHelper.instance.StartSineLerp(wisp, to, from, 1, 1, 6);
        Assert.True(wisp.GetComponent<ParticleSystem>().isPlaying);
        float weave = 0;
        Play.Until(() =>
        {
            weave = Mathf.Max(weave, Mathf.Abs(wisp.position.y));
            return !wisp.GetComponent<ParticleSystem>().isPlaying;
        }, 1);
        // The sideways weave peaks between 0.5 and 1 in |y|. The wisp ends within 0.2 of To at x 4
        // and stays active after its particle system stops.
        Assert.InRange(weave, 0.5f, 1);
        Assert.InRange(wisp.position.x, 3.8f, 4);
        Assert.True(wisp.gameObject.activeSelf);
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void ObjectMovesByEventBetweenItsPosesAndCallsItsEvents()
    {
        int started = 0, completed = 0;
        ObjectMovementByEvent gate = null;
        ObjectMovementByEvent fan = Scene(() =>
        {
            gate = Scenes.Obj("Gate").AddComponent<ObjectMovementByEvent>();
            gate.transform.localPosition = new Vector3(5, 5, 0);
            // With WaitTime 0.2 and a linear TweenTime of 0.5, the gate has not moved or fired
            // onStart by 0.15 s. By 0.45 s onStart has fired once and y is between 0.8 and 1.2. By
            // 0.75 s it sits at (0, 2, 0) with y rotation 90 and onComplete has fired once.
            gate.WaitTime = 0.2f;
            gate.TweenTime = 0.5f;
            gate.EaseType = iTween.EaseType.linear;
            gate.Position = gate.Rotation = true;
            gate.positionTo = new Vector3(0, 2, 0);
            gate.rotateTo = new Vector3(0, 90, 0);
            gate.onStart.AddListener(() => started++);
            gate.onComplete.AddListener(() => completed++);
            ObjectMovementByEvent f = Scenes.Obj("Fan").AddComponent<ObjectMovementByEvent>();
            // AutoPlay makes the fan start rotating without any TweenPlay call.
            f.AutoPlay = f.Rotation = true;
            f.TweenTime = 1;
            f.rotateTo = new Vector3(0, 0, 180);
            return f;
        });
        Play.For(0.1f);
        Assert.NotEqual(0, fan.transform.localEulerAngles.z);
        gate.TweenPlay();
        Play.For(0.15f);
        Assert.Equal(new Vector3(5, 5, 0), gate.transform.localPosition);
        Assert.Equal(0, started);
        Play.For(0.3f);
        Assert.Equal(1, started);
        Assert.InRange(gate.transform.localPosition.y, 0.8f, 1.2f);
        Assert.Equal(0, completed);
        Play.For(0.3f);
        Assert.Equal(new Vector3(0, 2, 0), gate.transform.localPosition);
        Assert.Equal(90, gate.transform.localEulerAngles.y, 2);
        Assert.Equal(1, completed);
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void RopeDropsAllButItsSupportChunkSilentlyAndABridgeBreaksForGood()
    {
        BreakableParent bridge = null;
        SupportChunkEnabler support = null;
        GnawableRope rope = Scene(() =>
        {
            GnawableRope r = Pieces.Fractured("Rope", null, 0, 3, 0.2f, 2, LayerHelper.StaticEnvironment).gameObject.AddComponent<GnawableRope>();
            // The rope's first chunk is the one marked as the support.
            support = r.transform.GetChild(0).gameObject.AddComponent<SupportChunkEnabler>();
            bridge = Scenes.Obj("Bridge").AddComponent<BreakableParent>();
            bridge.forceBreakVector = new Vector3(0, -3, 0);
            bridge.explosionForce = 100;
            bridge.gameObject.AddComponent<DynamicSave>().id = 5;
            Pieces.Fractured("Planks", bridge.transform, 0, 0, 3, 0.3f, LayerHelper.StaticEnvironment);
            Scenes.Obj("Dust", bridge.transform).AddComponent<ParticleSystem>().Play();
            return r;
        });
        Play.For(0.1f);
        support.SetSupportChunk(true);
        // The rope's collider is still on at 0.25 s and off by 0.35 s, so the break waits about
        // the 0.3 given. Afterwards only the support chunk remains under the rope.
        rope.Break(0.3f);
        Play.For(0.25f);
        Assert.True(rope.GetComponent<BoxCollider>().enabled);
        Play.For(0.1f);
        Assert.False(rope.GetComponent<BoxCollider>().enabled);
        FracturedChunk[] left = rope.GetComponentsInChildren<FracturedChunk>();
        Assert.Equal(new[] { support.GetComponent<FracturedChunk>() }, left);
        Play.For(0.5f);
        // A dropped chunk falls from the rope's height of 3 below 2.5, with no sound posted.
        Assert.True(GameObject.Find("Chunk1").transform.position.y < 2.5f);
        Assert.Empty(AkSoundEngine.log);

        bridge.ForceBreak();
        // ForceBreak detaches every plank chunk. Loose chunks below y 1 leave with an upward
        // velocity of exactly 2, the dust stops, and the saved state records the bridge as
        // disabled while its object stays active. Exactly one Break event is posted.
        Assert.Empty(bridge.GetComponentsInChildren<FracturedChunk>());
        Assert.All(Object.FindObjectsOfType<FracturedChunk>().Where(c => c.transform.parent == null && c.transform.position.y < 1),
            c => Assert.Equal(2, c.GetComponent<Rigidbody>().velocity.y, 3));
        Assert.False(bridge.GetComponentInChildren<BoxCollider>().enabled);
        Assert.False(bridge.GetComponentInChildren<ParticleSystem>().isPlaying);
        Assert.False(bridge.GetComponent<DynamicSave>().GetSaveData().savedEnabled);
        Assert.True(bridge.gameObject.activeSelf);
        Assert.Equal(new[] { "PostEvent Break on Bridge" }, AkSoundEngine.log);
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void FieldFreezesThePlayerWhileInsideAndASmallBoulderStepsAsideFromThem()
    {
        Ch1R4Script field = null;
        Rigidbody boulder = null;
        PlayerControllerv1 player = Lab.NewGame(() =>
        {
            // The field is a 2 by 2 trigger centred at x 4 on IgnoreRaycast; the boulder starts
            // far off at x 12.
            field = Scenes.Box("Field", null, 4, 1, 2, 2, LayerHelper.IgnoreRaycast, true).gameObject.AddComponent<Ch1R4Script>();
            boulder = Scenes.Box("Boulder", null, 12, 0.5f, 0.8f, 1, LayerHelper.DynamicEnvironment).gameObject.AddComponent<Rigidbody>();
            boulder.gameObject.AddComponent<SmallBoulder>();
        });
        Input.PressKey(KeyCode.RightArrow);
        // Walking right into the field freezes the player. Their x then stays fixed, and placing
        // them at x 7, outside the field, frees them.
        Assert.True(Play.Until(() => player.FreezeInput, 2));
        Play.For(0.1f);
        float at = player.transform.position.x;
        Play.For(0.5f);
        Assert.Equal(at, player.transform.position.x);
        Pieces.PlayerAt(7);
        Play.For(0.1f);
        Assert.False(player.FreezeInput);
        Input.ReleaseKey(KeyCode.RightArrow);
        Play.For(0.2f);

        float x = player.transform.position.x;
        // A boulder 0.2 right of the player ends 0.7 to 0.76 to their right. A boulder at their
        // exact x ends that far to their left. With checkPlayerInterception off, the boulder stays
        // where it is put.
        boulder.transform.position = new Vector3(x + 0.2f, 0.5f, 0);
        Play.For(0.3f);
        Assert.InRange(boulder.position.x - x, 0.7f, 0.76f);
        boulder.transform.position = new Vector3(x, 0.5f, 0);
        Play.For(0.3f);
        Assert.InRange(x - boulder.position.x, 0.7f, 0.76f);
        boulder.GetComponent<SmallBoulder>().checkPlayerInterception = false;
        boulder.transform.position = new Vector3(x, 0.5f, 0);
        Play.For(0.3f);
        Assert.Equal(x, boulder.position.x);
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void OnlyThePlayerInTheFieldIsFrozenAndLeavingFreesThemWhateverStaysInside()
    {
        PlayerControllerv1 player = Lab.NewGame(() =>
        {
            Scenes.Box("Field", null, 4, 1, 2, 2, LayerHelper.IgnoreRaycast, true).gameObject.AddComponent<Ch1R4Script>();
            // A kinematic crate stays inside the field, yet leaving it must still unfreeze the
            // player.
            Scenes.Box("Crate", null, 4, 1.8f, 0.4f, 0.4f, LayerHelper.DynamicEnvironment).gameObject.AddComponent<Rigidbody>().isKinematic = true;
        });
        Play.For(0.2f);
        Assert.Empty(EngineLoop.errors);
        Assert.True(Lab.HoldUntil(KeyCode.RightArrow, () => player.FreezeInput, 2));
        Pieces.PlayerAt(7);
        Play.For(0.2f);
        Assert.False(player.FreezeInput);
        Assert.Empty(EngineLoop.errors);
    }

    // The landing clip's events: dust at both feet as it starts, the freezes released as it ends.
    class LandClip : StateMachineBehaviour
    {
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            animator.SendMessage("InstantiateRunDust", 0);
            animator.SendMessage("InstantiateRunDust", 1);
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Sent to the model's parent, which is the player object.
            animator.transform.parent.SendMessage("ResetAnimationFreezes");
        }
    }

    [Fact]
    public void LandingOnTheRunRaisesDustAtTheFeetFacingTheRunThatGoesAway()
    {
        PlayerControllerv1 player = Lab.NewGame();
        EngineLoop.Build(() =>
        {
            Transform model = player.transform.Find("Model");
            PlayerSprites sprites = model.gameObject.AddComponent<PlayerSprites>();
            sprites.rightFoot = Scenes.Obj("RightFoot", model).transform;
            // The asserted dust x positions use the feet's z offsets of ±0.15, not their x offsets
            // of ±0.1. The y offset of -0.6 is kept.
            sprites.rightFoot.localPosition = new Vector3(0.1f, -0.6f, 0.15f);
            sprites.leftFoot = Scenes.Obj("LeftFoot", model).transform;
            sprites.leftFoot.localPosition = new Vector3(-0.1f, -0.6f, -0.15f);
            GameObject dust = Scenes.Obj("Dust");
            dust.AddComponent<ParticleSystem>();
            // Dust clones are named Dust(Clone), which is how the test finds them.
            sprites.dustAnim = EngineLoop.Prefab(dust);
            // The Land state lasts 0.2 s and runs LandClip's enter and exit messages.
            model.GetComponent<Animator>().AddState("Land", 0.2f, ScriptableObject.CreateInstance<LandClip>());
        });
        foreach (KeyCode run in new[] { KeyCode.RightArrow, KeyCode.LeftArrow })
        {
            Input.PressKey(run);
            Play.For(0.4f);
            Lab.Hold(KeyCode.Space, 0.1f);
            Assert.True(Play.Until(() => Lab.AnimState(player) == "Land", 2));
            Input.ReleaseKey(run);
            Vector3 at = player.transform.position;
            // Sorted by x, so dust[0] is the clone on the lower-x side.
            Transform[] dust = Object.FindObjectsOfType<Transform>().Where(t => t.name == "Dust(Clone)").OrderBy(t => t.position.x).ToArray();
            Assert.Equal(2, dust.Length);
            float side = run == KeyCode.RightArrow ? 1 : -1;
            Assert.Equal(at.x - 0.15f, dust[0].position.x, 1);
            Assert.Equal(at.x + 0.15f, dust[1].position.x, 1);
            Assert.Equal(at.y - 0.6f, dust[0].position.y, 1);
            // The x scale is 8/7 ≈ 1.14, signed by the run direction: negative when running left.
            // The y scale is always positive. Both clones are gone within 2.1 s.
            Assert.Equal(side * 8 / 7f, dust[0].localScale.x, 2);
            Assert.Equal(8 / 7f, dust[0].localScale.y, 2);
            Play.For(2.1f);
            Assert.DoesNotContain(Object.FindObjectsOfType<Transform>(), t => t.name == "Dust(Clone)");
        }
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void AFallingStoneBreaksOnlyTheRedPlatform()
    {
        Lab.NewGame(() =>
        {
            foreach (string tag in new[] { TagHelper.RedPlatform, "Untagged" })
            {
                // The red platform is at x -3 and the untagged one at 3. A PullPush1 stone drops
                // on each from y 6, and only the red one may post Break.
                float x = tag == "Untagged" ? 3 : -3;
                Transform ledge = Scenes.Obj(tag).AddComponent<BreakableParent>().transform;
                Scenes.Box("Floor", ledge, x, 1, 2, 0.3f, LayerHelper.StaticEnvironment);
                Scenes.Box("Top", ledge, x, 1.3f, 2, 0.6f, LayerHelper.Interactible, true).gameObject.AddComponent<BreakablePlatform>().tag = tag;
                GameObject stone = Scenes.Box("Stone", null, x, 6, 0.8f, 0.8f, LayerHelper.DynamicEnvironment).gameObject;
                stone.tag = TagHelper.PullPush1;
                stone.AddComponent<Rigidbody>();
            }
        });
        Play.For(1);
        Assert.Equal(new[] { "PostEvent Break on RedPlatform" }, AkSoundEngine.log.Where(e => e.StartsWith("PostEvent Break")));
        Assert.Empty(EngineLoop.errors);
    }
}
