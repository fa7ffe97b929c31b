// The start: does the host's part that Unity does, loading the scenes and playing frames, with
// input from a plain text script, and prints what a player would see and hear, one line each.
//
//   dotnet run --project example -- example/scripts/new-game.txt [save folder]
//
// Script lines, run in order (# starts a comment): "wait <seconds>" plays frames of 1/60 s;
// "press <KeyCode>" and "release <KeyCode>" hold and let go of a key; "axis <joystick axis> <value>"
// sets a joystick axis; "click <GameObject name>" clicks that active UI button; "select <GameObject
// name> <index>" chooses that item of that active dropdown; "focus lost" and "focus gained" are the
// window's focus; "end" stops.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    static readonly Dictionary<object, string> seen = new Dictionary<object, string>();
    static readonly Dictionary<string, string> soundStates = new Dictionary<string, string>();
    static float lastFade;

    static void Say(string line)
    {
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[{0,7:F2}] {1}", Time.realtimeSinceStartup, line));
    }

    // Says the line when the value watched under key changes; first is the value taken as before.
    static void Watch(object key, string value, string line, string first = null)
    {
        string old;
        if (!seen.TryGetValue(key, out old)) old = first;
        seen[key] = value;
        if (old != value && line != null) Say(line);
    }

    public static int Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.WriteLine("usage: Example <input script> [save folder]");
            return 2;
        }
        if (args.Length > 1) Application.persistentDataPath = Path.GetFullPath(args[1]);
        Scenes.RegisterAll();
        Debug.output = s => Say("log: " + s);
        // Each sound event as posted; a state group as it stands at the end of a frame.
        AkSoundEngine.onLog = s =>
        {
            if (s.StartsWith("SetState")) soundStates[s.Split(' ')[1]] = s;
            else Say("sound: " + s);
        };
        SceneManager.sceneLoaded += (scene, mode) => Say("scene loaded: " + scene.buildIndex + " " + scene.name + (mode == LoadSceneMode.Additive ? " (additive)" : ""));
        foreach (string file in Directory.GetFiles(Application.persistentDataPath)) Save(file, true);
        Say("saves in " + Application.persistentDataPath);

        SceneManager.LoadScene(0);
        foreach (string raw in File.ReadAllLines(args[0]))
        {
            string line = raw.Split('#')[0].Trim();
            if (line == "" || EngineLoop.quitRequested) continue;
            string command = line.Split(' ')[0], arg = line.Substring(command.Length).Trim();
            if (command == "wait")
            {
                Play(float.Parse(arg, CultureInfo.InvariantCulture));
                continue;
            }
            Say("input: " + line);
            if (command == "end") break;
            else if (command == "press") Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg));
            else if (command == "release") Input.ReleaseKey((KeyCode)Enum.Parse(typeof(KeyCode), arg));
            else if (command == "axis") Input.SetJoystickAxis(arg.Substring(0, arg.LastIndexOf(' ')), float.Parse(arg.Substring(arg.LastIndexOf(' ')), CultureInfo.InvariantCulture));
            else if (command == "click") Click(arg);
            else if (command == "select") Select(arg.Substring(0, arg.LastIndexOf(' ')), int.Parse(arg.Substring(arg.LastIndexOf(' '))));
            else if (command == "focus") EngineLoop.SetFocus(arg == "gained");
            else throw new ArgumentException("unknown command: " + line);
        }
        Say(EngineLoop.quitRequested ? "the game quit" : "the script ended");
        Say("script errors: " + EngineLoop.errors.Count);
        return EngineLoop.errors.Count == 0 ? 0 : 1;
    }

    // Clicks the active button of that name, as the pointer or the submit key would.
    static void Click(string name)
    {
        Use<Button>(name, "no button to click: ", button => button.onClick.Invoke());
    }

    // Chooses that item of the active dropdown of that name as a player would: onValueChanged runs.
    static void Select(string name, int index)
    {
        Use<Dropdown>(name, "no dropdown to choose from: ", drop => drop.value = index);
    }

    // Does use on the active control of that name, or says none and that name; an error thrown is a
    // script error.
    static void Use<T>(string name, string none, Action<T> use) where T : Selectable
    {
        GameObject go = GameObject.Find(name);
        T control = go == null ? null : go.GetComponent<T>();
        if (control == null || !control.interactable)
        {
            Say(none + name);
            return;
        }
        try { use(control); }
        catch (Exception e) { EngineLoop.errors.Add(e); Say("log: Error: " + e); }
    }

    static void Play(float seconds)
    {
        for (int i = (int)Math.Round(seconds * 60); i > 0 && !EngineLoop.quitRequested; i--)
        {
            EngineLoop.Frame(1f / 60);
            Observe();
        }
    }

    static void Save(string file, bool quiet)
    {
        FileInfo info = new FileInfo(file);
        Watch(file, info.LastWriteTimeUtc.Ticks + " " + info.Length, quiet ? null : "save written: " + info.Name + " (" + info.Length + " bytes)");
    }

    // What changed on screen, in the saves and for the player this frame.
    static void Observe()
    {
        foreach (GameObject panel in Scenes.panels.ToList())
        {
            if (panel == null)
            {
                // Gone with its scene.
                string was;
                if (seen.TryGetValue(panel, out was) && was == true.ToString()) Say("panel hidden: " + panel.name);
                seen.Remove(panel);
                Scenes.panels.Remove(panel);
                continue;
            }
            Image image = panel.GetComponent<Image>();
            bool shown = panel.activeInHierarchy && (image == null || image.color.a > 0.01f);
            Watch(panel, shown.ToString(), (shown ? "panel shown: " : "panel hidden: ") + panel.name, false.ToString());
        }

        GameObject selected = EventSystem.current == null ? null : EventSystem.current.currentSelectedGameObject;
        Watch("selected", selected == null ? "" : selected.name + selected.GetInstanceID(), selected == null ? null : "selected: " + selected.name, "");

        foreach (Dropdown drop in UnityEngine.Object.FindObjectsOfType<Dropdown>())
        {
            string shown = drop.value < drop.options.Count ? drop.options[drop.value].text : "";
            Watch(drop, shown, drop.name + " shows: " + shown);
        }

        foreach (SubtitleHelper subtitle in UnityEngine.Object.FindObjectsOfType<SubtitleHelper>())
        {
            string text = subtitle.text.text;
            Watch(subtitle.text, text, string.IsNullOrEmpty(text) ? null : "subtitle: \"" + text + "\"");
        }

        foreach (KeyValuePair<string, string> state in soundStates) Watch(state.Key, state.Value, "sound: " + state.Value);

        float fade = iTween.cameraFadeAlpha;
        if (fade == lastFade) Watch("fade", fade.ToString("F2", CultureInfo.InvariantCulture), "screen fade: " + fade.ToString("F2", CultureInfo.InvariantCulture) + " black", "0.00");
        lastFade = fade;

        foreach (string file in Directory.GetFiles(Application.persistentDataPath)) Save(file, false);

        GameSceneManager scene = GameSceneManager.instance;
        if (scene == null) return;
        Watch("rooms", scene.activeRooms.ToString(), "rooms shown: " + string.Join(", ", scene.roomList.Where(r => r.activeSelf).Select(r => r.name)));
        Watch("dead", scene.isPlayerDead.ToString(), scene.isPlayerDead ? "the player dies" : null, false.ToString());
        foreach (SFConstruction construction in UnityEngine.Object.FindObjectsOfType<SFConstruction>())
        {
            string state = construction.currentState.ToString();
            if (construction.currentState > 0) Watch(construction, state, construction.name + " goes to state " + state, state);
        }
        PlayerControllerv1 player = scene.GetActivePlayerController();
        if (player != null)
        {
            Watch("player", player.GetInstanceID() + " " + player.CurrentState, player.name + " " + player.CurrentState + " at " + player.transform.position);
        }
    }
}
