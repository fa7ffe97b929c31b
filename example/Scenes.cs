// The scenes the scripts load by build index, built in code as Unity would load them from their
// files: objects, components, serialized fields, references, names, tags and layers.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds each scene in code for the engine loop: RegisterAll maps build indices to the builder
/// methods, and each builder creates objects through Obj and the helpers layered on it (Box, Panel,
/// Button, Dropdown, Choice, Anim, Point, Pushable, Save), then fills serialized fields and wires
/// UI callbacks as closures over the objects it just made. The panels list is the one piece of
/// shared state: Panel appends each panel it builds, and Chapter1Dynamic also adds its subtitle
/// object, so the host can report them shown and hidden. MainMenu makes the managers object and a
/// canvas of menu panels that Show switches between. Chapter1Static names index 7 as its dynamic
/// scene, and Chapter1Dynamic builds the managers, overlays, player, forms and two rooms of that
/// scene.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The panels built so far, which the host reports shown and hidden.
    /// </summary>
    public static List<GameObject> panels = new List<GameObject>();

    /// <summary>
    /// Indices 3 to 6 are left unregistered; index 7 must stay equal to the dynamicScene value that
    /// Chapter1Static sets, and index 2 to the id that the Chapter 1 button passes to
    /// NewGameWithSceneId.
    /// </summary>
    public static void RegisterAll()
    {
        EngineLoop.RegisterScene(0, "MainMenu", MainMenu);
        EngineLoop.RegisterScene(1, "Loading", Loading);
        EngineLoop.RegisterScene(2, "Chapter1", Chapter1Static);
        EngineLoop.RegisterScene(7, "Chapter1Dynamic", Chapter1Dynamic);
    }

    /// <summary>
    /// Every object built here passes through this helper; the layer is looked up by name, so each
    /// layer name given must exist in the project's layer list.
    /// </summary>
    public static GameObject Obj(string name, Transform parent = null, string layer = "Default", string tag = "Untagged")
    {
        GameObject go = new GameObject(name);
        // With worldPositionStays false, the new object keeps its zero local position under the
        // parent rather than keeping its world position.
        go.transform.SetParent(parent, false);
        go.layer = LayerMask.NameToLayer(layer);
        go.tag = tag;
        return go;
    }

    /// <summary>
    /// The x and y give the world centre and w and h the size, with depth 1 at z 0; for example,
    /// Ground0 at x 7.5 with width 25 spans x -5 to 20, and its top face is at y 0.
    /// </summary>
    public static BoxCollider Box(string name, Transform parent, float x, float y, float w, float h, string layer, bool trigger = false)
    {
        BoxCollider box = Obj(name, parent, layer).AddComponent<BoxCollider>();
        // Position is set after parenting and in world space, so a room parent does not offset it.
        box.transform.position = new Vector3(x, y, 0);
        box.size = new Vector3(w, h, 1);
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>
    /// Registering the panel in panels is what makes the host watch it; a panel starts active
    /// unless the caller passes false.
    /// </summary>
    public static GameObject Panel(string name, Transform parent, bool active = true)
    {
        GameObject go = Obj(name, parent, "UI");
        go.AddComponent<Image>();
        go.SetActive(active);
        panels.Add(go);
        return go;
    }

    /// <summary>
    /// A null click leaves onClick empty, so a caller can add its listener later, once the objects
    /// that the listener needs exist.
    /// </summary>
    public static Button Button(string name, Transform parent, UnityAction click)
    {
        GameObject go = Obj(name, parent, "UI");
        go.AddComponent<Image>();
        Button b = go.AddComponent<Button>();
        if (click != null) b.onClick.AddListener(click);
        return b;
    }

    // A dropdown whose onValueChanged calls its changer's ValueChanged.
    static GameObject Dropdown(string name, Transform parent, Type changer)
    {
        // No options are added here; the listener drops the new value and only sends ValueChanged,
        // which reaches the changer component added on the next line.
        GameObject go = Obj(name, parent, "UI");
        go.AddComponent<Dropdown>().onValueChanged.AddListener(v => go.SendMessage("ValueChanged"));
        go.AddComponent(changer);
        return go;
    }

    // A dropdown wired in the inspector straight to an option of OptionsManager.
    static Dropdown Choice(string name, Transform parent, UnityAction<int> change, params string[] labels)
    {
        // Options keep the order of labels, so the index is the label's position: with "Off",
        // "On", value 1 means On.
        Dropdown drop = Obj(name, parent, "UI").AddComponent<Dropdown>();
        drop.AddOptions(new List<string>(labels));
        drop.onValueChanged.AddListener(change);
        return drop;
    }

    // Hides one panel, shows another and gives focus to its default item.
    static UnityAction Show(GameObject from, GameObject to, UnityAction select)
    {
        // The target is made active before select runs, so the default item is chosen inside a
        // panel that is already showing.
        return () => { from.SetActive(false); to.SetActive(true); select(); };
    }

    // An animator whose first state is the default one; each state lasts half a second.
    public static Animator Anim(GameObject go, params string[] states)
    {
        // With states "Keyboard", "Controller", the animator starts in Keyboard.
        Animator a = go.AddComponent<Animator>();
        foreach (string s in states) a.AddState(s, 0.5f);
        return a;
    }

    // A 1x1 pushable block as the inspector sets one up: a body and its four corner points.
    public static T Pushable<T>(string name, Transform parent, float x, float y) where T : PullPushable
    {
        // The block takes the DynamicEnvironment layer and the PullPush1 tag; its body may move
        // only in the x-y plane and rotate only about z.
        T block = Box(name, parent, x, y, 1, 1, LayerHelper.DynamicEnvironment).gameObject.AddComponent<T>();
        block.tag = TagHelper.PullPush1;
        block.gameObject.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
        // Corners sit at half a unit from the centre to match the 1x1 box; the stone at (37, 0.5)
        // has its right-top point at (37.5, 1) and its bottom on Ground1's top at y 0.
        block._rightTopPoint = Point("RightTop", block.transform, 0.5f, 0.5f);
        block._rightBottomPoint = Point("RightBottom", block.transform, 0.5f, -0.5f);
        block._leftTopPoint = Point("LeftTop", block.transform, -0.5f, 0.5f);
        block._leftBottomPoint = Point("LeftBottom", block.transform, -0.5f, -0.5f);
        return block;
    }

    /// <summary>
    /// The point's layer is copied from the parent, overriding the Default layer that Obj sets, and
    /// its position is local, so it moves and turns with the parent.
    /// </summary>
    static Transform Point(string name, Transform parent, float x, float y, float z = 0)
    {
        Transform t = Obj(name, parent).transform;
        t.gameObject.layer = parent.gameObject.layer;
        t.localPosition = new Vector3(x, y, z);
        return t;
    }

    /// <summary>
    /// Each saved object gets a fresh data object and an id; Chapter1Dynamic uses 1 for the lever,
    /// 2 for the door and 3 for the stone.
    /// </summary>
    static DynamicSave Save(GameObject go, int id)
    {
        DynamicSave save = go.AddComponent<DynamicSave>();
        save.id = id;
        save.data = new DynamicSaveData();
        return save;
    }

    public static void MainMenu()
    {
        // The persistent managers share GameManager's object, kept across loads.
        GameObject managers = Obj("GameManager");
        managers.AddComponent<GameManager>();
        managers.AddComponent<TimeManager>();
        CollectibleManager collectibles = managers.AddComponent<CollectibleManager>();
        collectibles.lockedThumbnail = new Sprite();
        collectibles.collectibles = new List<CollectibleData>();
        // Builds 13 collectible entries with ids 0 to 12; those where i % 3 == 2 (2, 5, 8, 11) are
        // images.
        for (int i = 0; i < 13; i++)
        {
            collectibles.collectibles.Add(new CollectibleData { id = i, isImage = i % 3 == 2, image = new Sprite(), thumbnail = new Sprite() });
        }
        managers.AddComponent<OptionsManager>();
        managers.AddComponent<LanguageManager>();
        managers.AddComponent<SplashScreenManager>();
        managers.AddComponent<SteamworksManager>();
        // The menu's buttons and default selections need an EventSystem in the scene.
        Obj("EventSystem").AddComponent<EventSystem>();

        Transform canvas = Obj("Canvas", null, "UI").transform;
        GameManagerBridge game = canvas.gameObject.AddComponent<GameManagerBridge>();
        SelectDefaultUIElementBridge select = canvas.gameObject.AddComponent<SelectDefaultUIElementBridge>();
        CollectibleBridge collectible = canvas.gameObject.AddComponent<CollectibleBridge>();
        // All six menu panels start inactive; the splash panel built last covers the canvas
        // instead.
        GameObject menu = Panel("MainMenu", canvas, false), chapters = Panel("ChapterSelect", canvas, false);
        GameObject options = Panel("Options", canvas, false), extras = Panel("Extras", canvas, false);
        GameObject gallery = Panel("Collectibles", canvas, false), viewer = Panel("CollectibleViewer", canvas, false);

        Button("Continue", menu.transform, game.ContinueGame);
        // New Game is the main menu's default; the splash screen is handed this same object.
        select.mainMenuDefault = Button("New Game", menu.transform, game.NewGame).gameObject;
        // The button opening chapter select also carries a SelectSceneButton, whose
        // defaultSelected is the Chapter 1 button.
        SelectSceneButton chapterSelect = Button("Chapter Select", menu.transform, Show(menu, chapters, select.OnSceneSelection)).gameObject.AddComponent<SelectSceneButton>();
        // No listener is given yet: the one added further down refers to the Subtitles and Spiders
        // dropdowns, which are declared after this line.
        Button optionsButton = Button("Options", menu.transform, null);
        Button("Extras", menu.transform, Show(menu, extras, select.OnExtras));
        Button("Quit", menu.transform, game.ExitGame);

        // Both references point to the one Chapter 1 object; id 2 is the Chapter1 static scene's
        // build index.
        select.sceneSelectionDefault = chapterSelect.defaultSelected = Button("Chapter 1", chapters.transform, () => game.NewGameWithSceneId(2)).gameObject;
        Button("Back", chapters.transform, Show(chapters, menu, select.OnMainMenu));

        // The three Dropdown helper dropdowns get no options here, and Vsync becomes the options
        // panel's default.
        select.optionsDefault = Dropdown("Vsync", options.transform, typeof(VsyncChanger));
        Dropdown("Texture Quality", options.transform, typeof(TextureChanger));
        Dropdown("Subtitle Language", options.transform, typeof(SubtitleLanguageChanger));
        // OptionsManager.instance is read each time the value changes, not while the scene is
        // being built.
        Dropdown subtitles = Choice("Subtitles", options.transform, v => OptionsManager.instance.ChangeSubtitle(v), "Off", "On");
        Dropdown spiders = Choice("Spiders", options.transform, v => OptionsManager.instance.ChangeArachno(v), "Shown", "Hidden");
        optionsButton.onClick.AddListener(Show(menu, options, () =>
        {
            // These are set before selection so that the dropdowns show the stored settings; a
            // value that differs fires onValueChanged, which passes that same value back to the
            // manager.
            subtitles.value = OptionsManager.instance.GetSelectedSubtitle();
            spiders.value = OptionsManager.instance.GetSelectedArachno();
            select.OnOptions();
        }));
        // Apply and Back both return to the main menu; Apply commits pending option changes and
        // Back reverts them, each before reselecting the default.
        Button("Apply", options.transform, Show(options, menu, () => { OptionsManager.instance.ApplyChanges(); select.OnMainMenu(); }));
        Button("Back", options.transform, Show(options, menu, () => { OptionsManager.instance.RevertChanges(); select.OnMainMenu(); }));

        select.extrasDefault = Button("Collectibles", extras.transform, Show(extras, gallery, select.OnCollectibles)).gameObject;
        Button("Back", extras.transform, Show(extras, menu, select.OnMainMenu));

        // The gallery holds chapter 1's three collectibles; each opens the viewer.
        for (int i = 0; i < 3; i++)
        {
            // The copy is needed because a for loop shares one i across all its passes; a lambda
            // capturing i would see 3 after the loop, for every button.
            int id = i;
            // The id is set before the viewer opens, and Show's action is built and called right
            // away within the click.
            Button b = Button("Collectible " + i, gallery.transform, () => { collectible.SetSelectedCollectible(id); Show(gallery, viewer, select.OnCollectible)(); });
            CollectibleButtonHelper helper = b.gameObject.AddComponent<CollectibleButtonHelper>();
            helper.id = i;
            helper.button = b;
            helper.thumbnail = b.GetComponent<Image>();
            if (i == 0) select.collectiblesDefault = b.gameObject;
        }
        Button("Back", gallery.transform, Show(gallery, extras, select.OnExtras));

        CollectibleUIHelper ui = viewer.AddComponent<CollectibleUIHelper>();
        // The image panel is active, but it stays hidden while the viewer panel above it is
        // inactive.
        ui.image = Panel("Image", viewer.transform);
        ui.text = Obj("Text", viewer.transform, "UI");
        ui.text.AddComponent<Text>();
        ui.title = Obj("Title", viewer.transform, "UI").AddComponent<Text>();
        select.collectibleDefault = Button("Back", viewer.transform, Show(viewer, gallery, select.OnCollectibles)).gameObject;

        // The splash panel covers the menu; the logo fades in and out on it first.
        GameObject splash = Panel("SplashScreen", canvas);
        splash.GetComponent<Image>().color = Color.black;
        SplashScreen screen = splash.AddComponent<SplashScreen>();
        // With alpha 0, the host counts the logo panel as hidden until its alpha rises above 0.01.
        screen.img = Panel("Logo", splash.transform).GetComponent<Image>();
        screen.img.color = new Color(1, 1, 1, 0);
        // The splash screen is given the still inactive menu panel and the New Game object for the
        // default selection.
        screen.menu = menu;
        screen.mainMenuDefault = select.mainMenuDefault;
    }

    public static void Loading()
    {
        // Camera objects are placed on the Camera layer with the MainCamera tag, and the loading
        // screen is a black panel that starts active.
        Obj("SceneLoader").AddComponent<SceneLoader>();
        Obj("Main Camera", null, "Camera", "MainCamera").AddComponent<Camera>();
        Panel("LoadingScreen", Obj("Canvas", null, "UI").transform).GetComponent<Image>().color = Color.black;
    }

    public static void Chapter1Static()
    {
        StaticSceneManager manager = Obj("StaticSceneManager").AddComponent<StaticSceneManager>();
        // The manager holds 7 as the dynamic scene's build index, together with one backdrop for
        // each of that scene's two rooms.
        manager.dynamicScene = 7;
        manager.roomList = new List<GameObject> { Obj("Room0 Backdrop"), Obj("Room1 Backdrop") };
        manager.staticCamera = Obj("Static Camera", null, "Camera").AddComponent<Camera>();
        Transform canvas = Obj("StaticCanvas", null, "UI").transform;
        // The loading sprite starts hidden, while the black loading panel, with its StaticPanel,
        // starts shown.
        manager.loadingSprite = Panel("LoadingSprite", canvas, false);
        GameObject panel = Panel("LoadingPanel", canvas);
        panel.GetComponent<Image>().color = Color.black;
        manager.loadingPanel = panel.AddComponent<StaticPanel>();
    }

    public static void Chapter1Dynamic()
    {
        Obj("EventManager").AddComponent<EventManager>();
        Obj("TutorialManager").AddComponent<TutorialManager>();
        Obj("CameraManager").AddComponent<CameraManager>();
        Obj("EventSystem").AddComponent<EventSystem>();
        Obj("Main Camera", null, "Camera", "MainCamera").AddComponent<Camera>();

        GameSceneManager scene = Obj("GameSceneManager").AddComponent<GameSceneManager>();
        // The checkpoint's y of 0.62 is just over half the capsule's 1.22 height, so the body
        // starts resting on the ground top at y 0; the checkpoint's spawn point (1 - 0.38) gives
        // the same 0.62.
        scene.currentCheckpoint = new Vector3(0, 0.62f, 0);
        scene.magicalFormActive = true;
        scene.magicalFormMaxDistance = 8;
        scene.barricadeActive = true;
        scene.musicActive = true;
        scene.GroundSoundMaterial = "Grass";
        // Big is 2 units high and small is 1.
        scene.barricadePrefabs = new[] { Barricade("Barricade Big", 2), Barricade("Barricade Small", 1) };

        // Overlays: the pause menu and what it opens, the checkpoint's saving sprite, subtitles.
        Transform canvas = Obj("GameCanvas", null, "UI").transform;
        SelectDefaultUIElementBridge select = canvas.gameObject.AddComponent<SelectDefaultUIElementBridge>();
        // Each overlay is stored on the scene manager and kept in a local for wiring; all of them
        // start inactive.
        GameObject pause = scene.inGameOverlay = Panel("InGameMenu", canvas, false);
        GameObject options = scene.optionsOverlay = Panel("OptionsOverlay", canvas, false);
        GameObject controls = scene.controlsOverlay = Panel("ControlsOverlay", canvas, false);
        scene.popup = Panel("Popup", canvas, false);
        scene.loadingSprite = Panel("CheckpointSprite", canvas, false);
        // Resume is the pause menu's default, and the Options and Controls overlays return to it
        // directly through EventSystem.current, not through the bridge.
        scene.defaultMenuItem = Button("Resume", pause.transform, scene.InGameMenuClose).gameObject;
        Button("Options", pause.transform, Show(pause, options, select.OnOptions));
        Button("Controls", pause.transform, Show(pause, controls, select.OnControls));
        Button("Restart From Checkpoint", pause.transform, scene.RestartFromCheckpoint);
        Button("Main Menu", pause.transform, scene.ReturnToMenu);
        select.optionsDefault = Dropdown("Vsync", options.transform, typeof(VsyncChanger));
        Dropdown("Texture Quality", options.transform, typeof(TextureChanger));
        Dropdown("Subtitle Language", options.transform, typeof(SubtitleLanguageChanger));
        Button("Apply", options.transform, Show(options, pause, () => { OptionsManager.instance.ApplyChanges(); EventSystem.current.SetSelectedGameObject(scene.defaultMenuItem); }));
        Button("Back", options.transform, Show(options, pause, () => { OptionsManager.instance.RevertChanges(); EventSystem.current.SetSelectedGameObject(scene.defaultMenuItem); }));
        // The keyboard and controller hint panels both start active under the controls overlay.
        ControlsHelper hints = controls.AddComponent<ControlsHelper>();
        hints.keyboard = Panel("KeyboardControls", controls.transform);
        hints.controller = Panel("ControllerControls", controls.transform);
        select.controlsDefault = Button("Back", controls.transform, Show(controls, pause, () => EventSystem.current.SetSelectedGameObject(scene.defaultMenuItem))).gameObject;

        SubtitleHelper subtitle = Obj("Subtitle", canvas, "UI").AddComponent<SubtitleHelper>();
        // The subtitle object has no Image, so the host reports it shown whenever it is active in
        // the hierarchy.
        panels.Add(subtitle.gameObject);
        // The text lives inside the panel, which starts inactive.
        subtitle.panel = Panel("SubtitlePanel", subtitle.transform, false);
        subtitle.text = Obj("SubtitleText", subtitle.panel.transform, "UI").AddComponent<Text>();
        DialogueManager dialogue = Obj("DialogueManager").AddComponent<DialogueManager>();
        dialogue.subtitle = subtitle;
        dialogue.fileName = "Dialogues1";

        // The player's body, and the magical form that MagicForm brings out of it.
        PlayerControllerv1 body = scene.playerController = Player("Player", TagHelper.Player, LayerHelper.Player);
        body.gameObject.AddComponent<MagicForm>();
        PlayerControllerv1 form = scene.magicalController = Player("MagicalForm", TagHelper.MagicalForm, LayerHelper.MagicalForm);
        form.gameObject.AddComponent<MagicalProjection>();
        form.gameObject.SetActive(false);

        // Room 0: the start, a rock to jump, the first dialogue, a collectible and the checkpoint.
        // Room 1: a lever that opens a door, the second dialogue, a stone and spikes.
        Transform room0 = Obj("Room0").transform, room1 = Obj("Room1").transform;
        scene.roomList = new List<GameObject> { room0.gameObject, room1.gameObject };
        // Ground0 and Ground1 meet at x 20; the rock's top is at y 0.8.
        Box("Ground0", room0, 7.5f, -0.5f, 25, 1, LayerHelper.StaticEnvironment);
        Box("LeftWall", room0, -5.5f, 4, 1, 10, LayerHelper.StaticEnvironment);
        Box("Rock", room0, 9, 0.4f, 1, 0.8f, LayerHelper.StaticEnvironment);
        GameObject hint = Obj("JumpHint", room0);
        hint.transform.position = new Vector3(7, 2, 0);
        // The hint starts on Keyboard and switches back and forth as the bool "Controller" turns
        // true or false.
        Animator hintAnim = Anim(hint, "Keyboard", "Controller");
        hintAnim.AddTransition("Keyboard", "Controller", boolName: "Controller");
        hintAnim.AddTransition("Controller", "Keyboard", boolName: "Controller", boolValue: false);
        hint.AddComponent<TutorialSprite>();
        hint.AddComponent<SpriteRenderer>();
        DialogueTrigger("DialogueTrigger0", room0, 3, 0, body.gameObject);

        // The pickup is an Interactible trigger; its model plays PickUp on the "pickUp" trigger,
        // its particles start playing and its wind starts off.
        Collectible pickup = Box("Collectible", room0, 12, 0.5f, 0.6f, 0.6f, LayerHelper.Interactible, true).gameObject.AddComponent<Collectible>();
        GameObject gem = Obj("Model", pickup.transform);
        gem.AddComponent<Renderer>();
        Anim(gem, "Idle", "PickUp").AddTransition("Idle", "PickUp", "pickUp");
        pickup.particle = Obj("Particles", pickup.transform).AddComponent<ParticleSystem>();
        pickup.particle.Play();
        pickup.wind = Obj("Wind", pickup.transform).AddComponent<WindZone>();
        pickup.wind.gameObject.SetActive(false);

        Checkpoint checkpoint = Box("Checkpoint", room0, 15, 1, 1, 2, LayerHelper.IgnoreRaycast, true).gameObject.AddComponent<Checkpoint>();
        checkpoint.spawnPoint = Point("SpawnPoint", checkpoint.transform, 0, -0.38f);

        // The room handlers are placed under no room, so hiding a room does not disable them; they
        // stand at x 19 and 22, either side of the grounds' seam at x 20.
        RoomHandler toRoom0 = Box("RoomHandler0", null, 19, 1, 0.5f, 2, LayerHelper.IgnoreRaycast, true).gameObject.AddComponent<RoomHandler>();
        toRoom0.activeRooms = 3;
        RoomHandler toRoom1 = Box("RoomHandler1", null, 22, 1, 0.5f, 2, LayerHelper.IgnoreRaycast, true).gameObject.AddComponent<RoomHandler>();
        toRoom1.activeRooms = 2;
        toRoom0.sceneManager = toRoom1.sceneManager = scene;

        Box("Ground1", room1, 32.5f, -0.5f, 25, 1, LayerHelper.StaticEnvironment);
        Box("RightWall", room1, 45.5f, 4, 1, 10, LayerHelper.StaticEnvironment);

        // A trigger lever on the Interactible layer, with a three-state model, two construction
        // states, dialogue id 2 and save id 1.
        SFLever lever = Box("Lever", room1, 25, 1, 1.5f, 2, LayerHelper.Interactible, true).gameObject.AddComponent<SFLever>();
        Anim(Obj("LeverModel", lever.transform), "Left", "Middle", "Right");
        States(lever, 2);
        lever.gameObject.AddComponent<LeverDisableDialogue>().dialogueID = 2;
        Save(lever.gameObject, 1);

        // The door holds a thin solid collider and, on the same object, a wider trigger collider
        // 1.5 units across.
        BoxCollider doorway = Box("Door", room1, 30, 1.5f, 0.5f, 3, LayerHelper.StaticEnvironment);
        BoxCollider occupied = doorway.gameObject.AddComponent<BoxCollider>();
        occupied.isTrigger = true;
        occupied.size = new Vector3(1.5f, 3, 1);
        Animator doorAnim = Anim(doorway.gameObject, "Closed", "Open");
        doorAnim.AddTransition("Closed", "Open", boolName: "open");
        doorAnim.AddTransition("Open", "Closed", boolName: "open", boolValue: false);
        SFDoor door = doorway.gameObject.AddComponent<SFDoor>();
        States(door, 2);
        // Closed while the lever is left (state 1, mask bit 0), open while it is right (state 2).
        for (int i = 0; i < 2; i++)
        {
            // Each door state lists the lever once and needs one activator; the mask differs per
            // state.
            door.states[i].activators.Add(lever);
            door.states[i].activationStates.Add(1 << i);
            door.states[i].activatorCount = 1;
        }
        Save(door.gameObject, 2);
        DialogueTrigger("DialogueTrigger1", room1, 32, 1, body.gameObject);

        Save(Pushable<PullPushableStone>("Stone", room1, 37, 0.5f).gameObject, 3);

        // The spikes span x 40 to 42 and reach y 0.3.
        Box("Spikes", room1, 41, 0.15f, 2, 0.3f, LayerHelper.PlayerKiller, true);

        // The chapter's end, past the spikes, sets the next chapter's static scene as the furthest reached.
        SingleTriggerEventHandler end = Trigger("ChapterEnd", room1, 44, body.gameObject);
        GameManagerBridge game = end.gameObject.AddComponent<GameManagerBridge>();
        // The listener runs when the trigger fires, which is once, since the trigger is disabled
        // after use.
        end.m_event.AddListener(() => game.SetMaxScene(3));
    }

    // The construction's states, each with an empty callback, as the inspector builds them.
    static void States(SFConstruction c, int count)
    {
        // Empty lists are made first so that SetStateListLength has lists to size; states are
        // numbered from 1.
        c.defaultState = 1;
        c.states = new List<SFState>();
        c.stateCallbacks = new List<UnityEvent>();
        c.SetStateListLength(count);
    }

    // A trigger whose event is called, once, when the body walks in.
    static SingleTriggerEventHandler Trigger(string name, Transform room, float x, GameObject player)
    {
        // The trigger is a 0.5 by 2 box centred at y 1, reacting only to the listed player object
        // after a 0.2 second delay.
        SingleTriggerEventHandler trigger = Box(name, room, x, 1, 0.5f, 2, LayerHelper.IgnoreRaycast, true).gameObject.AddComponent<SingleTriggerEventHandler>();
        trigger.gameObjects = new List<GameObject> { player };
        trigger.disableAfterUse = true;
        trigger.tag = "";
        trigger.delay = 0.2f;
        // A fresh event is needed so that callers can add listeners to it.
        trigger.m_event = new UnityEvent();
        return trigger;
    }

    // A trigger that shows a chapter 1 dialogue.
    static void DialogueTrigger(string name, Transform room, float x, int dialogue, GameObject player)
    {
        // The dialogue number is captured by the listener and passed when the trigger fires.
        SingleTriggerEventHandler trigger = Trigger(name, room, x, player);
        DialogueBridge bridge = trigger.gameObject.AddComponent<DialogueBridge>();
        trigger.m_event.AddListener(() => bridge.StartDialogue(dialogue));
    }

    /// <summary>
    /// A player controller as PlayerControllerv1 and its neighbours expect: a capsule whose lower
    /// hemisphere's centre is CheckGroundOffset below its centre, as wide as the ledge moves
    /// need, and a model turned so that its local z is the facing, holding the probes and the
    /// animator.
    /// </summary>
    public static PlayerControllerv1 Player(string name, string tag, string layer)
    {
        GameObject go = Obj(name, null, layer, tag);
        CharacterController capsule = go.AddComponent<CharacterController>();
        // The lower hemisphere's centre is 1.22 / 2 - 0.36 = 0.25 below the capsule's centre.
        capsule.radius = 0.36f;
        capsule.height = 1.22f;
        PlayerControllerv1 controller = go.AddComponent<PlayerControllerv1>();
        controller.StaticEnvLayerMask = LayerMask.GetMask(LayerHelper.StaticEnvironment, LayerHelper.StaticEnvironment2, LayerHelper.StaticEnvironment3, LayerHelper.Wall);
        controller.DynamicEnvLayerMask = LayerMask.GetMask(LayerHelper.DynamicEnvironment);
        // The side probes, from the lower hemisphere's centre, reach a 45 degree slope under the
        // downhill side, so a steep slope starts the slide.
        controller.SlopeValues.slopeCheckDistance = 1;
        // A fall gathers speed for 0.41 s at most, so a hard landing needs a least fall time under that.
        controller.JumpValues.HardFallMinTime = 0.35f;
        // These components all sit on the same object as the controller, which is the object that
        // ClipEvents messages.
        go.AddComponent<PlayerInput>();
        go.AddComponent<PlayerAnimationHandler>();
        go.AddComponent<PlayerSounds>();
        go.AddComponent<BarricadeGenerator>();
        go.AddComponent<PlayerDeath>();

        Transform model = Obj("Model", go.transform, layer).transform;
        // Turning 90 degrees about y points the model's local z along world +x, so probes at z
        // 0.545 stick out past the 0.36 radius on the facing side.
        model.localRotation = Quaternion.Euler(0, 90, 0);
        controller.cameraFollowBone = model;
        // The probes reach into a wall being touched; LedgeSnap's offsets put the capsule against it.
        Point("UpperCheck", model, 0, 0.45f, 0.545f);
        Point("LowerCheck", model, 0, -0.35f, 0.545f);
        Point("LedgeCheck", model, 0, 0.75f, 0.545f);
        // MagicLocation is 0.3 ahead of the model's centre.
        Point("MagicLocation", model, 0, 0, 0.3f);
        // The landing and ledge clips' animation events release the freezes and move the body.
        Animator anim = model.gameObject.AddComponent<Animator>();
        // These plain states last 0.5 s each and have no clip events.
        foreach (string s in new[] { "Idle", "Jump", "Fall", "Bump", "Lever", "LedgeHold", "Death" }) anim.AddState(s, 0.5f);
        // Land lasts 0.2 s, and leaving it sends ResetAnimationFreezes.
        anim.AddState("Land", 0.2f, Clip(null, "ResetAnimationFreezes"));
        anim.AddState("LedgeUnable", 0.5f, Clip(null, "ResetAnimationFreezes"));
        anim.AddState("LedgeClimb", 0.5f, Clip(null, "DispatchLedgeClimbTeleport DispatchLedgeClimbEnd"));
        anim.AddState("LedgeDown", 0.5f, Clip("DispatchLedgeDownTeleport", "DispatchLedgeDownEnd"));
        // These three transitions can start from any state: two of them follow bools and Death
        // follows the "die" trigger.
        anim.AddTransition("Any State", "Jump", boolName: "isJumping");
        anim.AddTransition("Any State", "Fall", boolName: "isFalling");
        anim.AddTransition("Any State", "Death", "die");
        // A ledge is grabbed from any state, a rope's climb in Idle included, but a refused climb
        // plays out before the hold goes on.
        foreach (string from in new[] { "Idle", "Jump", "Fall", "Bump", "Lever", "Land" }) anim.AddTransition(from, "LedgeHold", boolName: "isOnLedgeHold");
        // A jump or fall lands on isOnGround, and Land returns to Idle when it ends.
        foreach (string from in new[] { "Jump", "Fall" }) anim.AddTransition(from, "Land", boolName: "isOnGround");
        anim.AddTransition("Land", "Idle", atEnd: true);
        // Hold goes to Climb on a bool and to Unable on a trigger; Unable, Climb and Down each
        // move on when their clip ends.
        anim.AddTransition("LedgeHold", "LedgeClimb", boolName: "isOnLedgeClimb");
        anim.AddTransition("LedgeHold", "LedgeUnable", "ledgeUnable");
        anim.AddTransition("LedgeUnable", "LedgeHold", atEnd: true);
        anim.AddTransition("LedgeClimb", "Idle", atEnd: true);
        anim.AddTransition("LedgeDown", "LedgeHold", atEnd: true);
        foreach (string from in new[] { "Idle", "Bump" }) anim.AddTransition(from, "LedgeDown", boolName: "isOnLedgeDown");
        anim.AddTransition("Idle", "Bump", boolName: "isOnBump");
        anim.AddTransition("Bump", "Idle", boolName: "isOnBump", boolValue: false);
        anim.AddTransition("Idle", "Lever", boolName: "isOnLever");
        anim.AddTransition("Lever", "Idle", boolName: "isOnLever", boolValue: false);
        // The frame event handler gets a wind zone placed under the model.
        model.gameObject.AddComponent<PlayerAnimationFrameEventHandler>().windZone = Obj("Wind", model).AddComponent<WindZone>();
        return controller;
    }

    // A clip's animation events, at its start and at its end: the player's controller receives them.
    class ClipEvents : StateMachineBehaviour
    {
        /// <summary>
        /// The start name may be null; end holds one or more message names separated by single
        /// spaces, and every Clip call here supplies one.
        /// </summary>
        public string start, end;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // The animator sits on the model, so the parent is the player object holding
            // PlayerControllerv1; SendMessage reaches each component on it.
            if (start != null) animator.transform.parent.SendMessage(start);
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // For example, "DispatchLedgeClimbTeleport DispatchLedgeClimbEnd" sends the teleport
            // message first, then the end message.
            foreach (string call in end.Split(' ')) animator.transform.parent.SendMessage(call);
        }
    }

    static StateMachineBehaviour Clip(string start, string end)
    {
        // Behaviours are ScriptableObjects, so they are made with CreateInstance rather than new.
        ClipEvents clip = ScriptableObject.CreateInstance<ClipEvents>();
        clip.start = start;
        clip.end = end;
        return clip;
    }

    /// <summary>
    /// A barricade prefab: its solid collider first, tagged so that planks it stands on break,
    /// then its model, then its dust particles. Its kinematic body lets a door's trigger meet it.
    /// </summary>
    public static GameObject Barricade(string name, float size)
    {
        // The root is on the DynamicEnvironment layer with the Barricade tag, and its body is
        // kinematic.
        GameObject go = Obj(name, null, LayerHelper.DynamicEnvironment, TagHelper.Barricade);
        go.AddComponent<Rigidbody>().isKinematic = true;
        Barricade barricade = go.AddComponent<Barricade>();
        barricade.size = size;
        barricade.EventDelays = new List<float>();
        BoxCollider trigger = go.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        // The trigger is 1.75 wide and size + 1 high, so the big barricade gets a 1.75 by 3
        // trigger around a 0.75 by 2 solid collider.
        trigger.size = new Vector3(1.75f, size + 1, 1);
        Obj("Collider", go.transform, LayerHelper.DynamicEnvironment, TagHelper.Barricade).AddComponent<BoxCollider>().size = new Vector3(0.75f, size, 1);
        Animator anim = Anim(Obj("Model", go.transform), "Form", "Loop", "Destroy");
        // The model plays Form and then Loop, and goes to Destroy from any state on the "destroy"
        // trigger.
        anim.AddTransition("Form", "Loop", atEnd: true);
        anim.AddTransition("Any State", "Destroy", "destroy");
        Obj("Dust", go.transform).AddComponent<ParticleSystem>();
        return EngineLoop.Prefab(go);
    }
}
